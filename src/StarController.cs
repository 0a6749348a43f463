/*
 * A star that lights up while something stays in its trigger and goes dark when contact ends,
 * reporting each change to StarsManager.
 */
using UnityEngine;

public class StarController : LevelObject {

    public AnimationProxy animModel;
    
    protected bool _isActive; //"just has been triggered" - status
    protected bool _thisFrameActive; //follows the signal.onTrigger()
    protected bool _prevFrameActive; //delays _thisFrameActive by 1 frame

    public ParticleSystem actParticles;
    public ParticleSystem flyingParticles;
    public ParticleSystem placeParticles;

    public override LevelObjectTypes objectType {
        get {
            return LevelObjectTypes.STAR;
        }
    }

    /// <summary>
    /// Runs only while StarsManager.canSet; otherwise the flags are left as they are. The star
    /// lights on the first step with contact after a step without it, and goes dark on the first
    /// step without contact. For example, steps with contact true, true, false light it on the
    /// first step and darken it on the third.
    /// </summary>
    void FixedUpdate ()
    {
        if (StarsManager.canSet) {
            if (!_thisFrameActive && _isActive && _prevFrameActive) {
                _isActive = false;
                actParticles.Stop();
                animModel.playClip("idle");
                SoundManager.StopSound(this, "StarAct", true);

                BreakActivation();

                StarsManager.DecrementStarsCount(this);
            }else if (_thisFrameActive && !_isActive && !_prevFrameActive) {
                _isActive = true;
                actParticles.Play();
                animModel.playClip("active");
                SoundManager.PlaySound(this, "StarAct", false);

                StartActivation();

                StarsManager.IncrementStarsCount(this);
            }

            _prevFrameActive = _thisFrameActive;
            // Cleared every step, so only a fresh OnTriggerStay keeps the star lit.
            _thisFrameActive = false;
        }
    }

    void OnTriggerStay(Collider some) {
        _thisFrameActive = true;
    }

    #region Particles
    public void PlayTracerParticles(bool state) {
        if (state) {
            flyingParticles.Play();
        } else {
            flyingParticles.Stop();
        }
    }
    #endregion

    #region Sounds
      public void PlayFlySound() {
           SoundManager.PlaySound(this, "StarFly", false);
       }

       public void PlayInstSound() {
           SoundManager.PlaySound(this, "StarIns", false);
       }
    #endregion

}
