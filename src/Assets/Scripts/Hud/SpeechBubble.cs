/*
 * Sets up a HUD bubble that tracks a world object. Init caches the child label and texture, the
 * main camera and the UI-units-per-pixel ratio, then shows the text and tints the texture.
 */
using UnityEngine;

public class SpeechBubble : HudIcon
{
    public enum BubbleType
    {
        speech,
        thought
    }

    private UILabel label = null;
    private UITexture texture = null;
    public static readonly Color white = Color.white;
    public static readonly Color yellow = new Color(255/ 255f, 212/ 255f, 118/ 255f, 255/ 255f);
    public static readonly Color red = new Color(255/ 255f, 146/ 255f, 146/ 255f, 255/ 255f);

    public void Init(string text, GameObject target, Color color)
    {
        transform.localScale = Vector3.one;

        label = GetComponentInChildren<UILabel>();
        texture = GetComponentInChildren<UITexture>();
        mainCamera = Camera.main;

        multiplier = (float)UICamera.mainCamera.GetComponentInParent<UIRoot>().minimumHeight / Screen.height;
        this.target = target.transform;
        // The leading [000000] colour tag renders the text black whatever the label's own colour
        // is.
        label.text = "[000000]" + text;
        texture.color = color;
    }
}
