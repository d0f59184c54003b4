using UnityEngine;

// An office where an adult sits at work (the nurse, the teachers' places): when the player comes in,
// the seated users look at her and one of them says a phrase (at most one every talkDelay seconds).
public class UsableNurseOffice : UsableTalkBench
{
    public float talkDelay = 10f;
    public bool canSpeak = true;
    public bool isPlayerNear;

    private bool isLookingAtPlayer;

    protected override void Start() {
        base.Start();
        canSpeak = true;
    }

    protected void OnTriggerEnter(Collider other) {
        if (other.tag != Tags.Player) {
            return;
        }
        isPlayerNear = true;
        LookAtPlayer(true);
        if (canSpeak && phrases != null && phrases.Length > 0) {
            // Only the first living user whose npcControllers flag is false speaks. canSpeak then
            // stays false for talkDelay seconds.
            foreach (NpcController npc in npcControllers.Keys) {
                if (npc.IsAlive && !npcControllers[npc]) {
                    canSpeak = false;
                    npc.Talk(phrases[Random.Range(0, phrases.Length)], SpeechBubble.white);
                    StartCoroutine(Actions.DelayCall(() => canSpeak = true, talkDelay));
                    break;
                }
            }
        }
    }

    protected void OnTriggerExit(Collider other) {
        if (other.tag == Tags.Player) {
            isPlayerNear = false;
            LookAtPlayer(false);
        }
    }

    protected override void UpdateSeated(NpcController npc, int index) {
        base.UpdateSeated(npc, index);
        // A change of isPlayerNear is applied to everyone. While the player stays near, each
        // seated update sets the flag again on this npc, so later-seated users look too.
        if (isPlayerNear != isLookingAtPlayer) {
            LookAtPlayer(isPlayerNear);
        } else if (isPlayerNear) {
            npc.canLookAtPlayer = true;
        }
    }

    private void LookAtPlayer(bool value) {
        isLookingAtPlayer = value;
        foreach (NpcController npc in npcControllers.Keys) {
            // Dead NPCs are left as they are.
            if (npc.IsAlive) {
                npc.canLookAtPlayer = value;
            }
        }
    }
}
