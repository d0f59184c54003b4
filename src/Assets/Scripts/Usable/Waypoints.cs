/*
 * Exposes an assigned array of waypoint transforms through a getter.
 */
using UnityEngine;

public class Waypoints : MonoBehaviour
{
    public Transform[] waypoints;

    public Transform[] GetWaypoints()
    {
        return waypoints;
    }
}
