/*
 * Inspector-set description of one tutorial trigger: the object watched, the event type, its goal,
 * an optional method name to call, and whether it completes the step.
 */
using UnityEngine;

[System.Serializable]
public class TutorialEvent {
    public TutorialEventGoal eventGoal;
    public GameObject eventTarget;
    public TutorialEventType eventType;
    public string additionalCall;
    public bool isCompleteEvent;

    public Component component { get; private set; }

    /// <summary>
    /// Activation-type events resolve to the target's LevelObject and every other type to its
    /// InputListener.
    /// </summary>
    public void Init() {
        if (eventType == TutorialEventType.ACTIVATION_COMPLETE
            || eventType == TutorialEventType.ACTIVATION_START
            || eventType == TutorialEventType.DEACTIVATION_START) {

            component = eventTarget.GetComponent<LevelObject>();
        }
        else {
            component = eventTarget.GetComponent<InputListener>();
        }
    }
}
