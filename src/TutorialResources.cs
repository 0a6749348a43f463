/*
 * Visual parts of a tutorial step, a model and a text bubble, shown or hidden together, plus the
 * delays read by the step logic.
 */
using UnityEngine;

[System.Serializable]
public class TutorialResources {
    public GameObject modelObject;
    public BubbleHelper textHelper;
    public float showDelay;
    public float hideDelay;
    public string tipKey = "#EMPTY#";

    public void SetVisible(bool visible) {
        if (modelObject != null) {
            modelObject.SetActive(visible);
        }

        if (textHelper != null) {
            textHelper.gameObject.SetActive(visible);
            // The bubble is sized only on the first call, since BubbleHelper ignores later setups,
            // and hiding also makes this call.
            textHelper.SetupBubble(LocaleManager.GetText(tipKey));
        }
    }
}
