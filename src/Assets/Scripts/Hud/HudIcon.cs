/*
 * Places this HUD icon at screen height over its target's capsule top each frame, and on destroy
 * removes the target from the HUD's speech bubble targets.
 */
using System.Collections.Generic;
using UnityEngine;

public class HudIcon : MonoBehaviour
{
    protected float multiplier;
    protected Camera mainCamera;
    protected Transform target;

    protected virtual void LateUpdate()
    {
        // Aims at 90% of the capsule height, and shifts the screen point so the screen centre
        // becomes (0,0).
        var position = mainCamera.WorldToScreenPoint(target.position + new Vector3(0, target.GetComponent<CapsuleCollider>().height * 0.9f, 0)) + new Vector3(-Screen.width * 0.5f, -Screen.height * 0.5f, 0);
        position *= multiplier;
        // With t = .001, the result is 99.9% the new position and 0.1% the old one.
        transform.localPosition = Vector3.Lerp(new Vector3(position.x, position.y, 0), transform.localPosition, .001f); // Use vector3 zero for perfect following.
    }

    private void OnDestroy()
    {
        HUD hud = HUD.Instance();
        if (hud != null && target != null)
        {
            HUD.Instance().speechBubbleTargets.Remove(target.gameObject);
        }
        
    }
}
