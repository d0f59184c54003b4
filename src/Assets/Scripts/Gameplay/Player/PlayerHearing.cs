/*
 * Trigger on a child of the player: while an NPC, Teacher, Senpai or Target is inside it, that
 * NPC's talk event is routed to the player's HearedTalk handler.
 */
using UnityEngine;

public class PlayerHearing : MonoBehaviour
{
    private PlayerController player;

    private void Awake()
    {
        // The PlayerController must sit on the parent object.
        player = transform.parent.GetComponent<PlayerController>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Teacher" || other.tag == "Senpai" || other.tag == "Target")
            other.GetComponent<NpcController>().OnNpcTalk += player.HearedTalk;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Teacher" || other.tag == "Senpai" || other.tag == "Target")
            other.GetComponent<NpcController>().OnNpcTalk -= player.HearedTalk;
    }
}
