/*
 * A level object that, once first activated, fires a beam from outputPimple. It re-aims the beam
 * whenever a touch moves or the object teleports, and re-runs it when a new beam appears in the
 * level. Its beam type picks the object type, the opening sound and, for ice and dark, an
 * achievement. While it animates, the renderer is taken out of the batcher, and it is pushed back
 * when the animation ends, control is deactivated or the level completes.
 */
using UnityEngine;

public class SpotlightObject : BeamReciever {

    public enum BeamWidth {
        THIN, WIDE
    }

    public Transform outputPimple;

    public AnimationProxy animModel;
    public AnimationProxy animStatic;
    public TextureMover uvMover;

    public GameObject[] indicators;
    public ParticleSystem controlTutor;

    public BeamType beamType;
    public BeamColor beamColor;
    public BeamIntensity beamFatness;

    /// <summary>
    /// ICE and DARK have their own types; every other beam type, NORMAL included, is an ordinary
    /// spotlight.
    /// </summary>
    public override LevelObjectTypes objectType {
        get {
            switch (beamType) {
                case BeamType.ICE:
                    return LevelObjectTypes.SPOTLIGHT_ICE;
                case BeamType.DARK:
                    return LevelObjectTypes.SPOTLIGHT_DARK;
                default:
                    return LevelObjectTypes.SPOTLIGHT_ORD;
            }
        }
    }

    private BeamObject _outputBeam;
    private string _soundName;

    protected override void PostConstructObject() {
        // Only static controls quake when a touch ends on the activated object.
        if (_controlProxy.controlCaps == ControlType.STATIC) {
            _controlProxy.TouchEndedOnActivated_Event += Quake;
        }

        // The base deactivation handler is replaced by one that returns the renderer to the
        // batcher only when no model animation is running.
        _controlProxy.DeactivateControl_Event -= DeactivateControlHandler;
        _controlProxy.DeactivateControl_Event += delegate(ControlType t) {
            if (useBatching && !animModel.isPlaying) {
                _renderProxy.PushToBatcher();
            }
        };

        // Beam types outside these three leave _soundName null.
        switch (beamType) {
            case BeamType.NORMAL:
                _soundName = "HoardOpen";
                break;
            case BeamType.ICE:
                _soundName = "IceSPOpen";
                break;
            case BeamType.DARK:
                _soundName = "DarkSPOpen";
                break;
        }

        // Any new beam in the level makes this spotlight re-run its own output beam.
        LevelDummyHolder.instance.NewBeam_Event += Recast;
    }

    public override void OnActivateFirst() {
        // Shoot runs after the control is activated. The touch and teleport hooks are added only
        // after it, because UpdateReflection uses the beam that Shoot creates.
        _controlProxy.activateByParent();
        Shoot();
        InputManager.instance.TouchMoved_Event += MoveHandler;
        controlProxy.Teleportation_Event += UpdateReflection;

        if (controlTutor) {
            if (_controlProxy.controlCaps == ControlType.MOVING) {
                // For moving controls, the tutorial particles are turned to face the control axis.
                controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
            }
            controlTutor.Play();
        }

        // The achievement name is Ach plus the enum name, e.g. an ice spotlight updates
        // AchSPOTLIGHT_ICE.
        if (objectType != LevelObjectTypes.SPOTLIGHT_ORD) {
            AchManager.instance.UpdateAchievement("Ach" + objectType);
        }
    }

	protected override void OnStartActivation() {
        AnimPlay();
        PlaySound();
	}

    protected override void OnBreakActivation() {
        AnimReversePlay();
        StopSound();
    }

    public override void OnLevelCompleteCallback() {
        animModel.stopPlaying();
        if (useBatching) {
            _renderProxy.PushToBatcher();
        }
    }

    public void OnStopAnimation() {
        if (useBatching) {
            // Returns to the batcher only if there is no control or the control is inactive; an
            // active control keeps the renderer separate.
            if (!_controlProxy || !_controlProxy.isControlActive) {
                _renderProxy.PushToBatcher();
            }
        }
    }

    /// <summary>
    /// Leaves the batcher for the quake clip; OnStaticAnimEnded puts it back.
    /// </summary>
    public void Quake() {
        if (useBatching) {
            _renderProxy.RemoveFromBatcher();
        }
        animStatic.playClip("StaticQuake");
    }

    private void Recast() {
        if (_outputBeam) {
            _outputBeam.Act();
        }
    }

    public void OnStaticAnimEnded() {
        if (useBatching) {
            _renderProxy.PushToBatcher();
        }
    }

    #region PrivateRegion
    private void Shoot() {
        uvMover.Move();
        SoundManager.PlaySound(this, "ChargeStart", false);
        // Normal beams take fatness and colour; ice and dark beams are made from their type alone.
        if (beamType == BeamType.NORMAL) {
            _outputBeam = BeamObject.CreateBeam(beamFatness, beamColor, this);
        }else {
            _outputBeam = BeamObject.CreateBeam(beamType, this);
        }
        UpdateReflection();
    }

    private void UpdateReflection() {
        // The origin keeps the pimple's x and z at a fixed height of 30. The direction runs from
        // the object's centre to the pimple, flattened to the ground plane, so turning the object
        // turns the beam.
        _outputBeam.SetOrigin(new Vector3(outputPimple.position.x, 30.0f, outputPimple.position.z));
        Vector3 direction = outputPimple.position - transform.position;
        direction.y = 0.0f;
        _outputBeam.SetDirection(direction);
        _outputBeam.Act();
    }

    private void MoveHandler(iPhoneTouch t) {
        UpdateReflection();
    }

    private void SwitchIndicator(BeamColor color) {
        foreach (GameObject m in indicators) {
            m.SetActive(false);
        }
        // Indexed by the colour's numeric value, so indicators needs one entry per colour, in enum
        // order.
        indicators[(int)color].SetActive(true);
    }
    #endregion

    #region Activation
    /// <summary>
    /// Animation and sound run only in the ACTIVATED state; other states skip them silently.
    /// </summary>
    private void AnimPlay() {
        if (_objectState == LevelObjectState.ACTIVATED) {
            if (useBatching) {
                _renderProxy.RemoveFromBatcher();
            }
            animModel.playClip("activation");
        }
    }

    private void AnimReversePlay() {
        if (_objectState == LevelObjectState.ACTIVATED) {
            if (useBatching) {
                _renderProxy.RemoveFromBatcher();
            }
            animModel.playClip("activation", AnimPlayMode.REVERSE);
        }
    }

    private void PlaySound() {
        if (_objectState == LevelObjectState.ACTIVATED) {
            SoundManager.PlaySound(this, "ObjLightUp", false);
            SoundManager.PlaySound(this, _soundName, false);
        }
    }

    private void StopSound() {
        if (_objectState == LevelObjectState.ACTIVATED) {
            SoundManager.StopSound(this, "ObjLightUp", true);
            SoundManager.StopSound(this, _soundName, true);
        }
    }
    #endregion
    
}
