/*
 * Base for objects that receive touch callbacks. Unity's Awake, Start and OnDestroy forward to the
 * overridable Init, LateInit and CleanOnDestroy, and Start also registers the listener with
 * InputManager. Each public OnTouch method runs its matching protected handler unless touches are
 * ignored, then raises its event.
 */
using UnityEngine;

public class InputListener : CustomBehaviour {

    void Awake() {
        Init();
    }

    void Start() {
        // Registration happens in Start rather than Awake, so InputManager.instance must exist by
        // then; LateInit runs after registration.
        InputManager.instance.RegisterListener(this);
        LateInit();
    }

    void OnDestroy() {
        CleanOnDestroy();
    }

    protected virtual void Init() { }
    protected virtual void LateInit() { }
    protected virtual void CleanOnDestroy() { }

    #region IGNORE INPUT
    protected bool _isIgnoreTouches = false;
    /// <summary>
    /// Only the protected handlers are skipped; the public events still fire while touches are
    /// ignored.
    /// </summary>
    public void IgnoreTouches(bool value) {
        _isIgnoreTouches = value;
    }
    #endregion

    public void OnTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) {
        if(!_isIgnoreTouches)
            onTouchBegan(t, hitInfo, isReallyTouched);

        // At most one began event fires per call: TouchBeganThis_Event when isReallyTouched is
        // true, TouchBegan_Event otherwise, and each only when it has subscribers.
        if (isReallyTouched && TouchBeganThis_Event != null) {
            TouchBeganThis_Event(t);
        } else if (!isReallyTouched && TouchBegan_Event != null) {
            TouchBegan_Event(t);
        }
    }

    public void OnTouchMoved(iPhoneTouch t, bool isSameTouch) {
        if(!_isIgnoreTouches)
            onTouchMoved(t, isSameTouch);

        if (TouchMoved_Event != null) {
            TouchMoved_Event(t);
        }
    }

    public void OnTouchStationary(iPhoneTouch t) {
        if(!_isIgnoreTouches)
            onTouchStationary(t);

        if (TouchStationary_Event != null) {
            TouchStationary_Event(t);
        }
    }

    public void OnTouchEnded(iPhoneTouch t) {
        if(!_isIgnoreTouches)
            onTouchEnded(t);

        if (TouchEnded_Event != null) {
            TouchEnded_Event(t);
        }
    }

    public virtual void Deactivate() { }

    protected virtual void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) { }
    protected virtual void onTouchMoved(iPhoneTouch t, bool isSameTouchAsSelection = false) { }
    protected virtual void onTouchStationary(iPhoneTouch t) { }
    protected virtual void onTouchEnded(iPhoneTouch t) { }

    public event System.Action<iPhoneTouch> TouchBegan_Event;
    public event System.Action<iPhoneTouch> TouchBeganThis_Event;
    public event System.Action<iPhoneTouch> TouchMoved_Event;
    public event System.Action<iPhoneTouch> TouchStationary_Event;
    public event System.Action<iPhoneTouch> TouchEnded_Event;
}
