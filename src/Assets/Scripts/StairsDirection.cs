/*
 * Holds an inspector-set angle and up direction for a stairs object.
 */
using UnityEngine;

public class StairsDirection : MonoBehaviour {
    public float angle;
    public Vector3 upDirection;
}
