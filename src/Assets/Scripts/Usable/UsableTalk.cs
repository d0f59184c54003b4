/*
 * Rotates speech among the NPCs using this object. GetNextTalkNpc collects users whose agent is
 * disabled or within MIN_DIST of its destination, then moves currentTalkingNpc, an index into the
 * key order of npcControllers, forward to the next such user, wrapping at the end. Talk lets only
 * the user at that index say the next phrase in the cycle. It then blocks talk for 7 seconds
 * through canTalkDelay and picks the next speaker.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

public class UsableTalk : UsableObjectByNPC
{
    protected const int NO_INDEX = -1;

    public string[] phrases;

    /// <summary>
    /// Scratch set rebuilt on every GetNextTalkNpc call. Only its keys are used, for membership
    /// tests against npcControllers.
    /// </summary>
    protected Dictionary<NpcController, bool> tmpNpcControllers = new Dictionary<NpcController, bool>();
    protected int currentTalkingNpc = NO_INDEX;
    protected bool canTalkDelay = true;
    protected int phraseIndx = NO_INDEX;

    protected void GetNextTalkNpc()
    {
        tmpNpcControllers.Clear();
        foreach (var controller in npcControllers.Keys)
        {
            if(!controller.navMeshAgent.enabled || Vector3.Distance(controller.cachedTransform.position, controller.navMeshAgent.destination) < MIN_DIST)
            {
                tmpNpcControllers.Add(controller, npcControllers[controller]);
            }
        }
        // With fewer than two stopped users nobody speaks. The loop below ends because every key
        // here is also in users.
        if (tmpNpcControllers.Count > 1)
        {
            var users = npcControllers.Keys.ToList();
            do
            {
                // Wraps: with 3 users and currentTalkingNpc 2 the next try is 0; from NO_INDEX it
                // starts at 0.
                currentTalkingNpc = currentTalkingNpc >= users.Count - 1 ? 0 : currentTalkingNpc + 1;
            } while (!tmpNpcControllers.ContainsKey(users[currentTalkingNpc]));
        }
        else
        {
            currentTalkingNpc = NO_INDEX;
        }
    }

    protected virtual void Talk(NpcController npc, int indexOfNpc)
    {
        if (currentTalkingNpc == NO_INDEX && npc.IsAlive)
        {
            GetNextTalkNpc();
        }

        // The speaker may already have been picked above even when this returns.
        if (npcControllers.Count < 2 || !canTalkDelay)
        {
            return;
        }
        // indexOfNpc is the caller's position for this NPC in npcControllers.Keys, matched against
        // currentTalkingNpc.
        if (currentTalkingNpc == indexOfNpc)
        {
            float delay = 7f;

            if (phrases != null && phrases.Length > 0)
            {
                phraseIndx = phraseIndx >= phrases.Length - 1 ? 0 : phraseIndx + 1;
                npc.Talk(phrases[phraseIndx], SpeechBubble.white);
            }

            canTalkDelay = false;
            StartCoroutine(Actions.DelayCall(() => canTalkDelay = true, delay));

            GetNextTalkNpc();
        }
    }
}
