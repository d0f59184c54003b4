/*
 * Has the talk rotation happen while users stand at patrol waypoints around a center object. Start
 * launches UpdateUsers, which runs every DELAY second. For each user not flagged true in
 * npcControllers, it sends the user to the waypoint matching its position in the key order. Once
 * the user is there, it counts elapsed time, turns the user toward the center and calls Talk. The
 * overridden Talk shows a texting pose and phone while no speaker is chosen, and removes them when
 * the chosen NPC speaks. StopUsing clears that pose and reselects the speaker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UsableTalkCircle : UsableTalk
{
    const int DELAY = 1;

    public GameObject[] patrolWayPoints;
    public GameObject center;
    public float patrolSpeed = 2f;

    void Start()
    {
        StartCoroutine(UpdateUsers());
    }

    public override void StartUsing(NpcController npc)
    {
        base.StartUsing(npc);
        // New users first head to waypoint 0; UpdateUsers later redirects each one to its own
        // waypoint.
        SetDestination(npc.navMeshAgent, patrolWayPoints[0].transform.position, patrolSpeed);

    }
    
    public override void StopUsing(NpcController npc)
    {
        base.StopUsing(npc);
        npc.anim.SetBool(HashIDs.Instance().TextPhone, false);
        npc.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.phone].SetActive(false);

        // Recomputed after base.StopUsing so the speaker index is based on the remaining users.
        GetNextTalkNpc();

    }

    IEnumerator UpdateUsers()
    {
        while (true)
        {
            yield return new WaitForSeconds(DELAY);
            int index = -1;
            foreach (var v in npcControllers.Keys)
            {
                // Index counts skipped users too, so it matches the key order used by
                // currentTalkingNpc. With 4 users and 3 waypoints the indices are 0,1,2,2, so
                // extra users share the last waypoint.
                index = Mathf.Clamp(index + 1, 0, patrolWayPoints.Length - 1);

                if (npcControllers[v])
                {
                    continue;
                }
                if ((v.navMeshAgent.enabled && v.navMeshAgent.remainingDistance > v.navMeshAgent.stoppingDistance) || Vector3.Distance(v.transform.position, patrolWayPoints[index].transform.position) > MIN_DIST)
                {
                    SetDestination(v.navMeshAgent, patrolWayPoints[index].transform.position, patrolSpeed); 

                }
                else
                {
                    v.ElapsedUsingObjTime++;

                    // LookRotation of the offset from the center faces away from it, so an angle
                    // near 0 or 180 means the user already faces directly away or toward it, and
                    // no tween starts.
                    var angle = Quaternion.Angle(v.transform.rotation,Quaternion.LookRotation(v.transform.position - center.transform.position));

                    if (angle < 175 && angle > 5) 
                    {
                        v.StartCoroutine(UsableObjectByNPC.TweenLookAt(v.transform, center.transform));
                    }

                    // Keeping the user's own height limits the LookAt below to a turn about the
                    // vertical axis.
                    Vector3 targetPostition = new Vector3( center.transform.position.x, v.transform.position.y, center.transform.position.z ) ;
                    v.transform.LookAt( targetPostition ) ;
                    Talk(v, index);

                }
            }

        }

    }


     protected override void Talk(NpcController npc, int indexOfNpc)
    {
        if (currentTalkingNpc == NO_INDEX && npc.IsAlive)
        {
            // Checks animator layer 1; if the user is not already in the Talk state, it picks a
            // speaker and shows the phone instead of speaking this tick.
            if(npc.anim.GetCurrentAnimatorStateInfo(1).shortNameHash != HashIDs.Instance().Talk)
            {
                GetNextTalkNpc();
                npc.anim.SetBool(HashIDs.Instance().TextPhone, true);
                npc.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.phone].SetActive(true);
                return;
            }

        }
        // Unlike the base Talk, the next speaker is chosen before this NPC speaks, and the phone
        // pose is cleared first.
        if (currentTalkingNpc == indexOfNpc && canTalkDelay && npcControllers.Count >= 2)
        {
            GetNextTalkNpc();
            npc.anim.SetBool(HashIDs.Instance().TextPhone, false);
            npc.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.phone].SetActive(false);

            float delay = 7f;

            if (phrases != null && phrases.Length > 0)
            {
                phraseIndx = phraseIndx >= phrases.Length - 1 ? 0 : phraseIndx + 1;
                npc.Talk(phrases[phraseIndx], SpeechBubble.white);
            }

            canTalkDelay = false;
            StartCoroutine(Actions.DelayCall(() => canTalkDelay = true, delay));
        }
    }
}
