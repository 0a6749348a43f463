/*
 * Resizes a speech-bubble mesh to fit the text placed in a TextMesh, and does this only once per
 * component. SetupBubble writes the text, measures the rendered bounds of the text and the bubble,
 * and scales the bubble so it covers the text plus padding.
 */
using UnityEngine;

public class BubbleHelper : MonoBehaviour {
    public enum BubbleType {
        LeftTop,
        LeftBottom,
        RightTop,
        RightBottom
    }

    public TextMesh textMesh;
    public Transform bubble;
    public BubbleType bubbleType;
    public const float TEXT_OFFSET_X = 20f;
    public const float TEXT_OFFSET_Y = 10f;
    public const float CORNER_SIZE_X = 5f;
    public const float CORNER_SIZE_Y = 10f;
    private bool _isSet;

    public void SetupBubble(string text) {
        if (!_isSet) {
            textMesh.text = text;
            var textBounds = textMesh.GetComponent<Renderer>().bounds;
            var bubbleBounds = bubble.GetComponent<Renderer>().bounds;

            // Example: text 100 wide and bubble 85 wide gives (100 + 20) / (85 - 5) = 1.5. The z
            // extents of both bounds drive the bubble's local y scale, and its local z scale is
            // kept.
            float scaleX = (textBounds.size.x + TEXT_OFFSET_X) /
                           (bubbleBounds.size.x - CORNER_SIZE_X);
            float scaleZ = (textBounds.size.z + TEXT_OFFSET_Y) /
                           (bubbleBounds.size.z - CORNER_SIZE_Y);
            bubble.localScale = new Vector3(scaleX, scaleZ,
                bubble.localScale.z);
            // After the first call, later calls do nothing, so a new text changes neither the
            // TextMesh nor the bubble size.
            _isSet = true;
        }
    }
}
