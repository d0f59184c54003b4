/*
 * Camera that turns each frame, after movement, to face a point 1.6 above the object named Player;
 * the shown code never changes its position.
 */
using UnityEngine;

public class PlayersCamera : MonoBehaviour
{
    private Transform player;
    private Transform cachedTransform;
    Vector3 offset = new Vector3(0f, 1.70f, -1.48f);

    void Start()
    {
        cachedTransform = transform;
        player = GameObject.Find("Player").transform;
    }
    
    void LateUpdate()
    {
        float dist = Vector3.Distance(cachedTransform.position, player.transform.position);
        cachedTransform.LookAt(player.position + Vector3.up * 1.6f);
        if (dist > 3f)
        {   
        }
    }
}
