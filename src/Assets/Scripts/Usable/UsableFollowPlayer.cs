/*
 * Every half second, each living, unpaused NPC in npcControllers is either sent to a point 1.5
 * units behind this object, at run speed when more than 6 units away, or, within 2 units, stopped
 * and turned to face it. The keys are copied on each pass, so changes to the dictionary during the
 * loop do not break the enumeration.
 */
using UnityEngine;
using System.Collections;

// Put on the player (QuestMakeFollow): an NPC whose schedule names the player's object follows her,
// keeping a few steps behind, running to catch up when she is far.
public class UsableFollowPlayer : UsableObjectByNPC
{
    private const float UPDATE_DELAY = 0.5f;
    private const float FOLLOW_DIST = 2f;
    private const float RUN_DIST = 6f;
    private const float RUN_SPEED = 2f;

    void Start() {
        StartCoroutine(Follow());
    }

    IEnumerator Follow() {
        while (true) {
            yield return new WaitForSeconds(UPDATE_DELAY);
            foreach (NpcController npc in new System.Collections.Generic.List<NpcController>(npcControllers.Keys)) {
                if (npc == null || !npc.IsAlive || npcControllers[npc]) {
                    continue;
                }
                // Use time grows in the same 0.5 s steps the loop waits.
                npc.ElapsedUsingObjTime += UPDATE_DELAY;
                float distance = Vector3.Distance(npc.cachedTransform.position, transform.position);
                NavMeshAgent nav = npc.navMeshAgent;
                if (distance > FOLLOW_DIST) {
                    // FOLLOW_DIST * 0.75 puts the target 1.5 units behind, inside the 2-unit band,
                    // so an NPC that arrives stops there.
                    Vector3 behind = transform.position - transform.forward * FOLLOW_DIST * 0.75f;
                    SetDestination(nav, behind, distance > RUN_DIST ? RUN_SPEED : WALK_SPEED);
                } else {
                    if (nav != null && nav.isActiveAndEnabled && nav.hasPath) {
                        nav.ResetPath();
                    }
                    // Uses the NPC's own height, so it turns only around the vertical axis.
                    Vector3 lookAt = new Vector3(transform.position.x, npc.cachedTransform.position.y, transform.position.z);
                    npc.cachedTransform.LookAt(lookAt);
                }
            }
        }
    }
}
