/*
 * Unlocks the toilet-kill achievement if any NPC dies while the player is inside this trigger.
 * Only the player's presence is tracked, so where the NPC died doesn't matter.
 */
using UnityEngine;

public class ToiletAchievementTrigger : MonoBehaviour {
    bool isPlayerNear;

    private void Start() {
        GameController.Instance().OnNpcDied += ToiletAchievementTrigger_OnNpcDied;
    }

    private void ToiletAchievementTrigger_OnNpcDied(NpcController obj) {
        if (isPlayerNear)
            Achievements.UnlockKillInToilet();
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == Tags.Player) {
            isPlayerNear = true;
            Debug.Log("Player enter toilet");
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == Tags.Player) {
            isPlayerNear = false;
            Debug.Log("Player exit toilet");
        }
    }
}
