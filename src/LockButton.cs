/*
 * A press-and-release button. A touch beginning on it shows the pressed state. The next touch end
 * reported by InputManager, wherever it happens, restores the idle state; if the press was real,
 * it also plays a sound and sends the invoke message to target.
 */
using UnityEngine;

public class LockButton : InputListener {
    public GameObject target;
    public string invoke;
    public GameObject buttonOn;
    public GameObject buttonOff;
    
    private bool _isTouched = false;

    void Awake() {
        SingleScript<InputManager>.instance.TouchEnded_Event += TouchEndedHandler;
    }
    void OnDestroy() {
        // InputManager may already be gone during teardown, so the unsubscribe is skipped then.
        if (!SingleScript<InputManager>.isNull) {
            SingleScript<InputManager>.instance.TouchEnded_Event -= TouchEndedHandler;
        }
    }

    protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) {
        _isTouched = isReallyTouched;
        SwitchButtonOn(true);
    }

    private void TouchEndedHandler(iPhoneTouch t) {
        SwitchButtonOn(false);
        if (_isTouched) {
            SoundManager.PlaySound("Button", false);
            if(!string.IsNullOrEmpty(invoke) && target != null) {
                target.SendMessage(invoke, SendMessageOptions.DontRequireReceiver);
            }
        }
        _isTouched = false;
    }

    /// <summary>
    /// Leaving the collider cancels the press, so the next touch end sends nothing.
    /// </summary>
    void OnMouseExit() {
        SwitchButtonOn(false);
        _isTouched = false;
    }

    private void SwitchButtonOn(bool on) {
        if (buttonOn != null) {
            buttonOn.SetActive(on);
        }
        if (buttonOff != null) {
            buttonOff.SetActive(!on);
        }
    }
}
