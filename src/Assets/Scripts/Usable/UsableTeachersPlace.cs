/*
 * Reacts to the player entering the trigger by setting isPlayerNear and having an NPC from
 * npcControllers say a random reply, throttled by canSpeak.
 */
using UnityEngine;

public class UsableTeachersPlace : UsableNurseOffice
{
    public bool isAkarisTeacher;

    protected override void Start()
    {
        base.Start();
       
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")//signal that student finish lesson
        {
            isPlayerNear = isAkarisTeacher ? false : true;

            foreach (NpcController npc in npcControllers.Keys)
            {
                // The first NPC clears canSpeak, so one NPC talks per entry until talkDelay
                // passes.
                if (canSpeak)
                {
                    canSpeak = false;
                    // Integer Random.Range excludes its maximum, so the key ends in 170–172 for
                    // Akari's teacher and 173–175 otherwise.
                    npc.Talk(string.Format("ui.dialogreplies.17{0}", isAkarisTeacher ? UnityEngine.Random.Range(0, 3) : UnityEngine.Random.Range(3, 6)), SpeechBubble.white);
                    StartCoroutine(Actions.DelayCall(() => canSpeak = true, talkDelay));
                }
            }
        }
    }
}
