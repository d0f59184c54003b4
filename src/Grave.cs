/*
 * Toggles a grave between open and closed on each Use, swaps the matching visual, and reports its
 * trigger's body count except while open.
 */
using UnityEngine;

public class Grave : MonoBehaviour {

    public enum GraveState
    {
        initial = 0,
        open = 1,
        closed = 2
    }

    public GameObject[] state;
    public GraveState graveState = GraveState.initial;
    public GraveCollisionDetector detector;

    void Awake()
    {
        if (graveState == GraveState.initial) detector.gameObject.SetActive(false);
    }

    public void Use()
    {
        if (graveState == GraveState.initial || graveState == GraveState.closed)
        {
            // Both initial and closed lead to open, so after the first use the grave alternates
            // between open and closed.
            graveState= GraveState.open;
            UpdateVisualState();
        }
        else
        {
            graveState= GraveState.closed;
            detector.gameObject.SetActive(true);
            UpdateVisualState();
        }
        GameController.Instance().UpdateNotHiddenBodyCount();
    }

    void UpdateVisualState()
    {
        foreach (GameObject go in state) go.SetActive(false);
        // Enum values index state, so it needs initial, open, closed in that order.
        state[(int)graveState].SetActive(true);
    }

    public int GetBodyCount() {
        return graveState == GraveState.open ? 0 : detector.BodyCount;
    }
}
