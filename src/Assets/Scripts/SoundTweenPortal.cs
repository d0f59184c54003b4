/*
 * Crossfades two groups of sources while the player crosses a trigger between point1 and point2.
 * Each frame inside, value is the player's offset from point2 projected onto the point2-to-point1
 * line, divided by its length. On exit, value snaps to 0 or 1, whichever end was nearer.
 */
using UnityEngine;

public class SoundTweenPortal : MonoBehaviour {

    public float value;

    private PlayerController p;

    private bool isPlayerNear;

    private Vector3 direction;

    private float magnitude;

    public Transform point1;
    public Transform point2;

    public AudioSource[] sounds1;
    public AudioSource[] sounds2;

    void OnTriggerEnter(Collider c) {
        direction = point1.position - point2.position;
        magnitude = direction.magnitude;
        if (c.tag == Tags.Player) {
            p = c.GetComponent<PlayerController>();
            isPlayerNear = true;
        }
    }

    void OnTriggerExit(Collider c) {
        if (c.tag == Tags.Player) {
            isPlayerNear = false;
            value = value > 0.5f ? 1 : 0;
            ApplyVolume();
        }
    }

    void Update() {
        if (isPlayerNear) {
            // E.g. points 10 apart and the player 3 along from point2 give 0.3: sounds1 at 0.3,
            // sounds2 at 0.7.
            value = Vector3.Project(p.cachedTransform.position - point2.position, direction).magnitude / magnitude;
            ApplyVolume();
        }
    }

    public void ApplyVolume() {
        foreach (var item in sounds1)
            item.volume = value;
        foreach (var item in sounds2)
            item.volume = 1 - value;
    }
}
