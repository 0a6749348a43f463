/*
 * Drives the player character. On wake it starts ambient music, adds a halo and builds an initial
 * beam that stays inactive. When its control proxy reports activation, the player glows, plays its
 * wake-up clip, enables the beam and starts the level count. After that, touch-ends from the input
 * manager and new-beam notifications from the level holder both re-run the beam's Act over three
 * frames. Touches on the activated player play a random reaction clip with matching particles.
 */
using UnityEngine;
using System.Collections;

public class Player : SingleScript<Player>, IControlable {

    /// <summary>
    /// Clip names parallel to animPaticles: PlayClip uses one index into both arrays, so they must
    /// line up and animPaticles needs at least three entries.
    /// </summary>
    string[] _animations = new string[] { "pulse", "sneeze", "color" };

    ControlProxy _control;
    HaloProxy _haloProxy;
    bool _notSleeping;

    public BeamObject pureBeam;

    public SelectionProxy selectorPrefab;

    public AnimationProxy playerAnimation;

    public ParticleSystem beamActParticles;

    public TextureMover UVMover;

    public Transform defaultDirection;

    public ParticleSystem[] animPaticles;

    BeamObject _initialBeam;

    public event System.Action beamEnableEvent;
    
    void Awake() {
        InitialiseInstance();
        SoundManager.PlayMusic("Embient", true);
        // Fetched before CreateBeam runs, because CreateBeam assigns the beam as this proxy's
        // rotate target.
        _control = GetComponent<ControlProxy>();
        HaloProxyParams hparams = new HaloProxyParams { activationTime = 0.5f, activeSize = 150, fullSize = 300 };
        _haloProxy = gameObject.AddComponent<HaloProxy>();
        _haloProxy.Setup(hparams);
        _haloProxy.SetSize(150);
        CreateBeam();
        GameManager.instance.LevelComplete_Event += EndLevelHandler;
    }

    void Start() {
        _control.activateByParent();
        _control.ActivateControl_Event += ActivateHandler;
        _control.TouchEndedOnActivated_Event += TouchHandlerOnActivated;
        _control.TouchMoved_Event += MovedHandler;
    }

    public void MovedHandler(iPhoneTouch t) {
        _haloProxy.UpdatePosition(transform.position);
    }

    /// <summary>
    /// Stopping every coroutine first makes a new touch end restart the three-frame sequence
    /// instead of stacking another; Recast below does not stop running ones, so its sequences can
    /// overlap.
    /// </summary>
    void UpHandler(iPhoneTouch t) {
        StopAllCoroutines();
        StartCoroutine(DefferedAct(3));
    }

    private void Recast() {
        StartCoroutine(DefferedAct(3));
    }

    /// <summary>
    /// Yields before each Act, so with times 3 the beam acts once on each of the next three frames
    /// and never in the calling frame.
    /// </summary>
    IEnumerator DefferedAct(int times) {
        for (int i = 0; i < times; i++) {
            yield return null;
            _initialBeam.Act();
        }
    }

    /// <summary>
    /// Reacts only from idle, so a reaction or the wake-up clip is not cut short; OnAnimEnded
    /// switches back to idle afterwards.
    /// </summary>
    private void TouchHandlerOnActivated() {
        if (playerAnimation.isPlayingNow("idle")) {
            // Random.Range with int bounds excludes the upper bound, giving 0 to 2 for the three
            // clips.
            PlayClip(Random.Range(0, _animations.Length));
        }
    }
    public void PlayClip(int index) {
        playerAnimation.playClip(_animations[index]);
        animPaticles[index].Play();

    }

    


    /// <summary>
    /// //BEAM_AREA
    /// </summary>
    private void CreateBeam() {
        // Points at defaultDirection when it is assigned, otherwise along the player's local +X
        // axis in world space; the particles, the beam and the UV mover all share this direction.
        Vector3 beamDir = defaultDirection ? defaultDirection.position - transform.position : transform.TransformDirection(new Vector3(1,0,0));
        beamActParticles.transform.rotation = Quaternion.LookRotation(beamDir);
        _initialBeam = BeamObject.CreateBeam(BeamIntensity.NORMAL, BeamColor.NORMAL, this);
        // Stays hidden until BeamEnable runs after activation.
        _initialBeam.gameObject.SetActive(false);
        Vector3 beamPos = transform.position;
        beamPos.y = BeamObject.HEIGHT_POSITION;
        _initialBeam.transform.position = beamPos;
        _initialBeam.SetOrigin(Vector3.zero);
        _initialBeam.SetDirection(beamDir);
        _control.rotateTarget = _initialBeam.transform;
        UVMover.transform.rotation = Quaternion.LookRotation(beamDir);
    }

    private void BeamEnable() {
        _initialBeam.gameObject.SetActive(true);
        beamActParticles.enableEmission = true;
        beamActParticles.Play();
        UVMover.Move();
        SingleScript<InputManager>.instance.SetEnable(true);
        _initialBeam.Act();
        _notSleeping = true;
    }

    public void ActivateHandler(ControlType t) { 
        _haloProxy.GlowUp();
        playerAnimation.playClip("wakeUP");
        SoundManager.PlaySound("WakeUp", false);
        // Unsubscribes itself so activation runs once; the two subscriptions added next make later
        // touch ends and new beams recast.
        _control.ActivateControl_Event -= ActivateHandler;
        SingleScript<LevelDummyHolder>.instance.NewBeam_Event += Recast;
        SingleScript<InputManager>.instance.TouchEnded_Event += UpHandler;
        // Input is switched off here and back on inside BeamEnable, so the final state depends on
        // this order.
        SingleScript<InputManager>.instance.SetEnable(false);
        BeamEnable();
        if (beamEnableEvent != null) {
            beamEnableEvent();
        }
        GameManager.instance.StartCount();
    }

    public ControlProxy controlProxy {
        get { return _control; }
    }

    public void OnAnimEnded(){
        playerAnimation.playClip("idle");
    }

    public LevelObjectTypes objectType{ get { return LevelObjectTypes.PLAYER; } }
    
    public bool notSleeping { get { return _notSleeping; } }

    /// <summary>
    /// Projects the world X and Z onto a 2D point, dropping height.
    /// </summary>
    public Vector2 position2D { get { return new Vector2(transform.position.x, transform.position.z); } }

    private void EndLevelHandler() {
        SoundManager.PlaySound("Glad", false);
    }

    public BeamObject initialBeam { get { return _initialBeam; } }
}
