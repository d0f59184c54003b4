using UnityEngine;
using System.Collections;

// Small coroutines that the scripts start on themselves: StartCoroutine(Actions.DelayCall(() => ..., 2f)).
public static class Actions
{
    // Calls the action after the delay in game (scaled) time; a delay of 0 waits one frame.
    public static IEnumerator DelayCall(System.Action action, float seconds) {
        if (seconds > 0) {
            yield return new WaitForSeconds(seconds);
        } else {
            yield return null;
        }
        if (action != null) {
            action();
        }
    }

    // Sets an animator bool after the delay (e.g. a stop-walking flag raised for 0.3 s).
    public static IEnumerator SetBool(Animator animator, int hash, bool value, float delay) {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        } else {
            yield return null;
        }
        if (animator != null) {
            animator.SetBool(hash, value);
        }
    }
}
