/*
 * Gives each user a seat index into places and walks it there. Once HasArrived, the user sits: its
 * agent goes off, it tweens onto the seat in 0.3 s, and the animation chosen by sitAnimationType
 * starts. Every second UpdateUsers gives each seated, unpaused user its use time and a Talk call
 * with its index. StopUsing clears the seat and the sitting state and turns the agent back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A place where NPCs sit (or stand smoking, reading...) and chat in turns: benches, desks, the
// smoking corner.
public class UsableTalkBench : UsableTalk
{
    public enum SitAnimationType
    {
        sit,
        sitDrink,
        sitComputer,
        sitWrite,
        smoke,
        nurseSit,
    }

    private const float UPDATE_DELAY = 1f;
    private const float SIT_TWEEN_TIME = 0.3f;

    public SitAnimationType sitAnimationType = SitAnimationType.sit;
    public Transform[] places;

    /// <summary>
    /// Maps each user to an index in places; seated lists those that have sat down.
    /// </summary>
    private Dictionary<NpcController, int> seats = new Dictionary<NpcController, int>();
    private List<NpcController> seated = new List<NpcController>();

    protected virtual void Start() {
        StartCoroutine(UpdateUsers());
    }

    public override void StartUsing(NpcController npc) {
        base.StartUsing(npc);
        // Base StartUsing already sent the NPC to the object itself; this sends it to its seat
        // instead.
        seats[npc] = FreeSeat();
        SetDestination(npc.navMeshAgent, Seat(npc).position, WALK_SPEED);
    }

    public override void StopUsing(NpcController npc) {
        base.StopUsing(npc);
        seats.Remove(npc);
        // Only NPCs that sat get their animation and agent reset; one still walking kept its agent
        // on.
        if (seated.Remove(npc)) {
            if (npc.anim != null) {
                npc.anim.SetBool(SitHash(), false);
            }
            if (npc.IsAlive && npc.navMeshAgent != null) {
                npc.navMeshAgent.enabled = true;
            }
        }
    }

    // Moves and turns a unit onto an anchor (sitting down, getting up).
    public static IEnumerator TweenPositionAndRotation(Transform unit, Transform anchor, float time) {
        if (unit == null || anchor == null) {
            yield break;
        }
        Vector3 fromPosition = unit.position;
        Quaternion fromRotation = unit.rotation;
        float elapsed = 0;
        // A time of 0 skips the loop, and the lines below snap the unit at once.
        while (elapsed < time) {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / time);
            unit.position = Vector3.Lerp(fromPosition, anchor.position, t);
            unit.rotation = Quaternion.Slerp(fromRotation, anchor.rotation, t);
            yield return null;
        }
        unit.position = anchor.position;
        unit.rotation = anchor.rotation;
    }

    protected IEnumerator UpdateUsers() {
        while (true) {
            yield return new WaitForSeconds(UPDATE_DELAY);
            // The index is the key's position in the copy and also counts skipped entries.
            int index = -1;
            foreach (NpcController npc in new List<NpcController>(npcControllers.Keys)) {
                index++;
                if (npc == null || !npc.IsAlive || npcControllers[npc]) {
                    continue;
                }
                Transform seat = Seat(npc);
                if (seated.Contains(npc)) {
                    UpdateSeated(npc, index);
                } else if (HasArrived(npc, seat.position)) {
                    SitDown(npc, seat);
                } else {
                    SetDestination(npc.navMeshAgent, seat.position, WALK_SPEED);
                }
            }
        }
    }

    // Each second a seated user spends here.
    protected virtual void UpdateSeated(NpcController npc, int index) {
        npc.ElapsedUsingObjTime += UPDATE_DELAY;
        Talk(npc, index);
    }

    private void SitDown(NpcController npc, Transform seat) {
        seated.Add(npc);
        if (npc.navMeshAgent != null) {
            if (npc.navMeshAgent.isActiveAndEnabled) {
                npc.navMeshAgent.ResetPath();
            }
            // The agent stays disabled while seated; StopUsing enables it again.
            npc.navMeshAgent.enabled = false;
        }
        npc.StartCoroutine(TweenPositionAndRotation(npc.cachedTransform, seat, SIT_TWEEN_TIME));
        if (npc.anim != null) {
            npc.anim.SetBool(SitHash(), true);
        }
    }

    private int FreeSeat() {
        // With no places, one seat 0 is used, and Seat returns this transform.
        int count = places != null && places.Length > 0 ? places.Length : 1;
        for (int i = 0; i < count; i++) {
            if (!seats.ContainsValue(i)) {
                return i;
            }
        }
        // All seats taken: 3 places held by 3 users give 3 % 3 = 0, so seat 0 is shared.
        return seats.Count % count;
    }

    private Transform Seat(NpcController npc) {
        int seat;
        // Falls back to the object itself when there are no places, the NPC has no seat, or the
        // slot is null.
        if (places == null || places.Length == 0 || !seats.TryGetValue(npc, out seat) || places[seat] == null) {
            return transform;
        }
        return places[seat];
    }

    private int SitHash() {
        HashIDs hash = HashIDs.Instance();
        switch (sitAnimationType) {
        case SitAnimationType.sitDrink:
            return hash.SitDrink;
        case SitAnimationType.sitComputer:
            return hash.SitComputer;
        case SitAnimationType.sitWrite:
            return hash.SitWrite;
        case SitAnimationType.smoke:
            return hash.Smoke;
        case SitAnimationType.nurseSit:
            // nurseSit maps to NurseSit1; sit falls to the default.
            return hash.NurseSit1;
        default:
            return hash.Sit;
        }
    }
}
