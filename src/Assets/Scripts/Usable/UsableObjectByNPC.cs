/*
 * Tracks the NPCs using this object in npcControllers, each mapped to a paused flag. StartUsing
 * adds an NPC unpaused and walks it here. PauseUsing stops or resumes its NavMeshAgent. StopUsing
 * removes it and resumes the agent if it was paused. SetDestination and HasArrived are the
 * movement helpers that subclass update loops call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Something an NPC uses on its day schedule. npcControllers holds its users, the value tells whether
// the use is paused (a dialog).
public class UsableObjectByNPC : MonoBehaviour
{
    public const float MIN_DIST = 1.5f;
    public const float WALK_SPEED = 1f;
    private const float TWEEN_LOOK_AT_TIME = 0.5f;

    public Dictionary<NpcController, bool> npcControllers = new Dictionary<NpcController, bool>();

    void Awake() {
        npcControllers = new Dictionary<NpcController, bool>();
    }

    // The NPC comes here.
    public virtual void StartUsing(NpcController npc) {
        if (npc == null) {
            return;
        }
        // Starting an NPC that is already present resets its flag to unpaused.
        npcControllers[npc] = false;
        // A dead NPC's disabled agent stays off, and SetDestination then does nothing.
        if (npc.navMeshAgent != null && !npc.navMeshAgent.enabled && npc.IsAlive) {
            npc.navMeshAgent.enabled = true;
        }
        SetDestination(npc.navMeshAgent, transform.position, WALK_SPEED);
    }

    public virtual void StopUsing(NpcController npc) {
        if (npc == null) {
            return;
        }
        bool wasPaused;
        if (npcControllers.TryGetValue(npc, out wasPaused)) {
            npcControllers.Remove(npc);
            if (wasPaused && npc.navMeshAgent != null && npc.navMeshAgent.isActiveAndEnabled) {
                npc.navMeshAgent.Resume();
            }
        }
    }

    // A paused user stays where it is until the pause ends.
    public void PauseUsing(NpcController npc, bool value) {
        if (npc == null || !npcControllers.ContainsKey(npc)) {
            return;
        }
        npcControllers[npc] = value;
        NavMeshAgent nav = npc.navMeshAgent;
        if (nav != null && nav.isActiveAndEnabled) {
            if (value) {
                nav.Stop();
            } else {
                nav.Resume();
            }
        }
    }

    public bool IsStartedForNPC(NpcController npc) {
        return npc != null && npcControllers.ContainsKey(npc);
    }

    public bool IsPausedForNPC(NpcController npc) {
        bool isPaused;
        return npc != null && npcControllers.TryGetValue(npc, out isPaused) && isPaused;
    }

    public void SetDestination(NavMeshAgent nav, Vector3 position, float speed) {
        if (nav == null || !nav.isActiveAndEnabled) {
            return;
        }
        nav.speed = speed;
        // Repaths only when the target moved or the path is gone, so repeated calls from update
        // loops do not recompute it.
        if (nav.destination != position || !nav.hasPath) {
            nav.SetDestination(position);
        }
    }

    // Turns a unit (round the vertical axis) toward a target.
    public static IEnumerator TweenLookAt(Transform unit, Transform target) {
        if (unit == null || target == null) {
            yield break;
        }
        Quaternion from = unit.rotation;
        Vector3 direction = target.position - unit.position;
        direction.y = 0;
        // A target straight above or below leaves no horizontal direction, so there is no turn.
        if (direction == Vector3.zero) {
            yield break;
        }
        Quaternion to = Quaternion.LookRotation(direction);
        float time = 0;
        while (time < TWEEN_LOOK_AT_TIME && unit != null) {
            time += Time.deltaTime;
            // time / 0.5 reaches 1 at the end; an overshoot above 1 is clamped by Slerp.
            unit.rotation = Quaternion.Slerp(from, to, time / TWEEN_LOOK_AT_TIME);
            yield return null;
        }
    }

    // Users near enough to where they were sent.
    protected bool HasArrived(NpcController npc, Vector3 position) {
        NavMeshAgent nav = npc.navMeshAgent;
        // While the agent still has more path left than its stopping distance or 1.5, it has not
        // arrived. Otherwise horizontal distance decides: 1.2 units away counts, 2 does not.
        if (nav != null && nav.isActiveAndEnabled && nav.hasPath && nav.remainingDistance > Mathf.Max(nav.stoppingDistance, MIN_DIST)) {
            return false;
        }
        Vector3 offset = npc.cachedTransform.position - position;
        offset.y = 0;
        return offset.magnitude <= MIN_DIST;
    }
}
