/*
 * Places an icon in screen space above a world target and keeps it clamped inside the screen
 * edges. When the target is behind the camera, the icon is pinned to the opposite side edge. Its
 * opacity fades with the target's distance from the object tagged Player. Init must run before
 * LateUpdate uses target, player and texture.
 */
using UnityEngine;

public class TaskIcon : HudIcon
{
    private float visibleMaxDist = 75;
    private float visibleMinDist = 35;
    
    private float iconSize = 75;
    private float borderOffset = 100;

    private UISprite texture;
    private float height;
    private Transform player;

    public void Init(GameObject target, float height, string iconPath)
    {
        this.height = height;

        transform.localScale = Vector3.one;

        texture = GetComponentInChildren<UISprite>();
        mainCamera =  Camera.main;

        multiplier = (float) UICamera.mainCamera.GetComponentInParent<UIRoot>().minimumHeight / Screen.height;
        this.target = target.transform;
        texture.spriteName = iconPath;
        
        Vector2 size = new Vector2(texture.GetAtlasSprite().width, texture.GetAtlasSprite().height);
        // Width is fixed at iconSize, and height keeps the atlas sprite's aspect: a 150x300 sprite
        // becomes 75x150.
        texture.SetDimensions((int) iconSize, (int) (iconSize * (size.y / size.x)));
        texture.depth = 200;

        player = GameObject.FindWithTag("Player").transform;
    }

    protected override void LateUpdate()
    {
        if (mainCamera == null)
        {
            return;
        }
        
        var position = mainCamera.WorldToScreenPoint(target.position + new Vector3(0, height, 0));
        // Moves the origin from the bottom-left corner to the screen centre, which is where the
        // widget's local position is measured from.
        position += new Vector3(-Screen.width * 0.5f, -Screen.height * 0.5f, 0);
        
        position *= multiplier;

        var xLimit = Screen.width * multiplier * 0.5f - borderOffset;
        var yLimit = Screen.height * multiplier * 0.5f - borderOffset;
         
        if (position.z < 0)
        {
            // Behind the camera the projection is mirrored, so x picks the opposite edge and y is
            // negated.
            position = new Vector3(position.x > 0 ? -xLimit : xLimit, Mathf.Clamp(-position.y, -yLimit, yLimit), 0);
        }
        else
        {
            position = new Vector3(Mathf.Clamp(position.x, -xLimit, xLimit), Mathf.Clamp(position.y, -yLimit, yLimit), 0);
        }
        
        transform.localPosition = Vector3.Lerp(position, transform.localPosition, .001f); // Use vector3 zero for perfect following.

        float dist = Vector3.Distance(target.position, player.position);
        // Linear fade between 35 and 75 units: at distance 55, alpha = 1 - 20/40 = 0.5.
        texture.alpha = dist > visibleMaxDist ? 0 : dist < visibleMinDist ? 1 : 1 - (dist - visibleMinDist)/(visibleMaxDist - visibleMinDist);
    }
}
