/*
 * Turns the target about its local up axis as the pointer drags horizontally.
 */
using UnityEngine;

public class TouchRotate : MonoBehaviour {

    private float dragSpeed = 0.003f;

    public Transform target;

    void OnDrag(Vector2 delta) {
        // On a 1000-pixel-wide screen, dragging 30 pixels right gives -30 / 3 = -10 degrees.
        float rotateOnX = -delta.x / (Screen.width * dragSpeed);

        target.Rotate(Vector3.up, rotateOnX);
    }
}
