using UnityEngine;

// The new task of the level, said in a bubble over the player. After a few seconds its text moves into
// the HUD's task line and becomes HUD.taskLabel; the next task bubble fades that label out.
public class SpeechBubbleWithTask : HudIcon
{
    public enum Icon
    {
        kill,
        confess,
        dig,
        grave,
        gameOver,
    }

    private const float SHOW_TIME = 4f;

    public UILabel label;
    public UISprite iconSprite;
    public UITexture bubble;

    private string text;
    private Icon icon;

    public static string GetIconName(Icon icon) {
        switch (icon) {
        case Icon.kill:
            return "task-kill";
        case Icon.confess:
            return "task-confess";
        case Icon.dig:
            return "task-dig";
        case Icon.grave:
            return "task-grave";
        default:
            return "task-gameover";
        }
    }

    public void Init(string text, GameObject target, Icon icon) {
        this.text = text;
        this.icon = icon;
        transform.localScale = Vector3.one;
        mainCamera = Camera.main;
        // Ratio of UI-root height to screen pixels, e.g. 720 / 1080 ≈ 0.67. The cast to float
        // keeps the integer division from truncating to 0.
        multiplier = (float)UICamera.mainCamera.GetComponentInParent<UIRoot>().minimumHeight / Screen.height;
        this.target = target.transform;

        // The [000000] prefix is NGUI colour markup that makes the bubble text black.
        // MoveToTaskLine sets the plain text again.
        label.text = "[000000]" + text;
        iconSprite.spriteName = GetIconName(icon);
        bubble.color = icon == Icon.gameOver ? SpeechBubble.red : SpeechBubble.yellow;
        StartCoroutine(Actions.DelayCall(MoveToTaskLine, SHOW_TIME));
    }

    protected override void LateUpdate() {
        // MoveToTaskLine clears target just before destroying the bubble, so positioning stops in
        // that last frame.
        if (target != null && mainCamera != null) {
            base.LateUpdate();
        }
    }

    // The bubble's label stays as the HUD's task line; the rest of the bubble goes.
    private void MoveToTaskLine() {
        HUD hud = HUD.Instance();
        if (hud != null && hud.taskLabelAnchor != null) {
            // The check keeps the old task label from being this same label, which is about to be
            // reused.
            if (hud.taskLabel != null && hud.taskLabel != label.gameObject) {
                Destroy(hud.taskLabel);
            }
            // Reparenting the label under the HUD anchor keeps it alive when the bubble is
            // destroyed below.
            label.transform.parent = hud.taskLabelAnchor.transform;
            label.transform.localPosition = Vector3.zero;
            label.transform.localScale = Vector3.one;
            label.text = text;
            label.alpha = 1;
            hud.taskLabel = label.gameObject;
            if (hud.taskIconSprite != null) {
                hud.taskIconSprite.spriteName = GetIconName(icon);
            }
        }
        target = null; // not a speech bubble of the target's: HudIcon.OnDestroy must leave the HUD's list alone
        Destroy(gameObject);
    }
}
