/*
 * Every 0.3 s the Detect coroutine narrows the units inside the trigger sphere to those the NPC
 * can see, then checks the player and those units. Deaths reported by GameController reach
 * OnNpcDied. Both paths end in OnMurder or OnCorpse, which raise the alarm and set the AI
 * animator's trigger. In the code shown, alarm only climbs from none to corpse to murder and is
 * never reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// What an NPC sees and hears. Lives on the NPC's child "AI", beside the AI animator whose triggers it sets:
// "OnMurder" for a kill it sees, "OnCorpse" for a body that is not buried.
public class AiEventsDetector : MonoBehaviour
{
    /// <summary>
    /// Only Weapon is raised by the code here.
    /// </summary>
    public enum PlayerStrangeAppearance
    {
        Weapon,
        Insanity,
    }

    /// <summary>
    /// Once the alarm is murder, both OnMurder and OnCorpse return without doing anything.
    /// </summary>
    private enum Alarm { none, corpse, murder }

    private const float DETECT_DELAY = 0.3f;
    private const float EYES_HEIGHT = 1.6f;
    /// <summary>
    /// Within this distance a death counts as witnessed even when the NPC cannot see it.
    /// </summary>
    private const float HEAR_RADIUS = 2.5f;

    /// <summary>
    /// Awake copies this into the trigger sphere's radius, so a later change affects only the
    /// field-of-view test.
    /// </summary>
    public float sightRadius = 12f;
    /// <summary>
    /// The whole cone width: 140 allows 70 degrees on each side of forward.
    /// </summary>
    public float fieldOfViewAngle = 140f;

    public Transform lastNotifier;
    /// <summary>
    /// Null until the first alarm.
    /// </summary>
    public Vector3? lastSeenPosition;
    public List<Collider> collidersInFieldOfView = new List<Collider>();
    /// <summary>
    /// Refreshed on every detect tick, even when the player is outside the field of view.
    /// </summary>
    public bool isNoObstacleToPlayer;

    public event System.Action<bool> OnPlayerStartedDialog;
    public event System.Action<PlayerStrangeAppearance> OnPlayerStrangeAppearance;
    public event System.Action<NpcController> OnTeacherNear;

    /// <summary>
    /// Other units inside the trigger sphere; the NPC's own collider is never added.
    /// </summary>
    private List<Collider> collidersInRange = new List<Collider>();
    private Animator aiAnimator;
    private NpcController npc;
    private PlayerController player;
    private GameController gameController;
    private Alarm alarm = Alarm.none;

    void Awake() {
        aiAnimator = GetComponent<Animator>();
        npc = GetComponentInParent<NpcController>();
        // Making the sphere a trigger with the sight radius is what feeds OnTriggerEnter and
        // OnTriggerExit.
        SphereCollider sphere = GetComponent<SphereCollider>();
        if (sphere != null) {
            sphere.isTrigger = true;
            sphere.radius = sightRadius;
        }
        collidersInRange = new List<Collider>();
        collidersInFieldOfView = new List<Collider>();
    }

    void Start() {
        // The player is looked up only once; if none is found, player stays null and every check
        // involving the player is skipped.
        GameObject playerObject = GameObject.FindWithTag(Tags.Player);
        if (playerObject != null) {
            player = playerObject.GetComponent<PlayerController>();
        }
        gameController = GameController.Instance();
        if (gameController != null) {
            gameController.OnNpcDied += OnNpcDied;
        }
        StartCoroutine(Detect());
    }

    void OnDestroy() {
        if (gameController != null) {
            gameController.OnNpcDied -= OnNpcDied;
        }
    }

    void OnTriggerEnter(Collider other) {
        BaseUnitController unit = other.GetComponent<BaseUnitController>();
        // Only colliders that carry a unit are kept, and each is kept only once.
        if (unit != null && unit != npc && !collidersInRange.Contains(other)) {
            collidersInRange.Add(other);
        }
    }

    void OnTriggerExit(Collider other) {
        collidersInRange.Remove(other);
        collidersInFieldOfView.Remove(other);
    }

    public bool IsInNormaAiState() {
        return alarm == Alarm.none && npc != null && npc.IsAlive;
    }

    public void StartDialog(bool value) {
        if (OnPlayerStartedDialog != null) {
            OnPlayerStartedDialog(value);
        }
    }

    // The NPC saw a murder: the notifier is the victim (or the NPC itself when a quest scares it).
    public void OnMurder(Transform notifier) {
        // A murder alarm is raised only once and only by a living NPC.
        if (npc == null || !npc.IsAlive || alarm == Alarm.murder || notifier == null) {
            return;
        }
        alarm = Alarm.murder;
        lastNotifier = notifier;
        lastSeenPosition = notifier.position;
        // Clearing OnCorpse stops an earlier corpse trigger from firing after the murder one.
        AiAnimator().ResetTrigger(HashIDs.Instance().OnCorpse);
        AiAnimator().SetTrigger(HashIDs.Instance().OnMurder);
    }

    // The NPC saw a corpse, or a witness told it where the corpse was.
    public void OnCorpse(Transform corpse, Vector3 seenPosition) {
        // A corpse is noticed only in the normal state, so a second corpse, or one seen after a
        // murder, is ignored.
        if (!IsInNormaAiState() || corpse == null) {
            return;
        }
        alarm = Alarm.corpse;
        lastNotifier = corpse;
        lastSeenPosition = seenPosition;
        AiAnimator().SetTrigger(HashIDs.Instance().OnCorpse);
    }

    private Animator AiAnimator() {
        if (aiAnimator == null) {
            aiAnimator = GetComponent<Animator>();
        }
        return aiAnimator;
    }

    private IEnumerator Detect() {
        while (true) {
            // Waits before the first check; a dead NPC skips its checks but the loop keeps
            // running.
            yield return new WaitForSeconds(DETECT_DELAY);
            if (npc == null || !npc.IsAlive) {
                continue;
            }
            UpdateFieldOfView();
            LookAtPlayer();
            LookAtUnits();
        }
    }

    private void UpdateFieldOfView() {
        // Drops destroyed colliders, which Unity compares equal to null.
        collidersInRange.RemoveAll(c => c == null);
        collidersInFieldOfView.Clear();
        foreach (Collider c in collidersInRange) {
            if (c.enabled && c.gameObject.activeInHierarchy && CanSee(c.transform.position)) {
                collidersInFieldOfView.Add(c);
            }
        }
    }

    private void LookAtPlayer() {
        if (player == null) {
            isNoObstacleToPlayer = false;
            return;
        }
        Vector3 playerPosition = player.cachedTransform.position;
        // Set from the raycast alone, before the field-of-view test.
        isNoObstacleToPlayer = !IsObstacleBetween(playerPosition);
        if (!player.IsAlive || !isNoObstacleToPlayer || !IsInFieldOfView(playerPosition)) {
            return;
        }
        bool isArmed = player.inventory.Count > 0 && player.HasWeaponInHands();
        // Carrying a body is treated as a murder, with the body as the notifier.
        if (player.IsCarryBody && player.target != null) {
            OnMurder(player.target);
        } else if (alarm == Alarm.corpse && isArmed && npc.tag == Tags.Teacher) {
            OnMurder(lastNotifier != null ? lastNotifier : player.cachedTransform);
        } else if (isArmed && IsInNormaAiState() && OnPlayerStrangeAppearance != null) {
            OnPlayerStrangeAppearance(PlayerStrangeAppearance.Weapon);
        }
    }

    private void LookAtUnits() {
        // Iterates over a copy, so the event handlers can change the list.
        foreach (Collider c in collidersInFieldOfView.ToArray()) {
            NpcController other = c.GetComponent<NpcController>();
            if (other == null || other == npc) {
                continue;
            }
            if (!other.IsAlive) {
                // A body the player carries, or one inside a closed grave, is not reported.
                if (IsInNormaAiState() && !IsHidden(other)) {
                    OnCorpse(other.cachedTransform, other.cachedTransform.position);
                }
            } else if (other.tag == Tags.Teacher && OnTeacherNear != null) {
                OnTeacherNear(other);
            }
        }
    }

    // A body is hidden while the player carries it or once it lies in a closed grave.
    private bool IsHidden(NpcController body) {
        if (player != null && player.IsCarryBody && player.target == body.cachedTransform) {
            return true;
        }
        foreach (GameObject graveObject in GameObject.FindGameObjectsWithTag(Tags.Grave)) {
            Grave grave = graveObject.GetComponent<Grave>();
            if (grave == null || grave.graveState != Grave.GraveState.closed || grave.detector == null) {
                continue;
            }
            Collider zone = grave.detector.GetComponent<Collider>();
            // Tests the body's position against the detector collider's world bounds.
            if (zone != null && zone.bounds.Contains(body.cachedTransform.position)) {
                return true;
            }
        }
        return false;
    }

    // Somebody died: the NPC witnesses it if it sees the victim or the player, or is close enough to hear.
    private void OnNpcDied(NpcController victim) {
        // The NPC cannot witness its own death, and a murder alarm already raised is not repeated.
        if (victim == npc || npc == null || !npc.IsAlive || alarm == Alarm.murder) {
            return;
        }
        Vector3 victimPosition = victim.cachedTransform.position;
        // Any one of three is enough: seeing the victim, standing closer than 2.5 units to it, or
        // seeing the player.
        bool witnessed = CanSee(victimPosition) ||
            Vector3.Distance(npc.cachedTransform.position, victimPosition) < HEAR_RADIUS ||
            (player != null && CanSee(player.cachedTransform.position));
        if (witnessed) {
            OnMurder(victim.cachedTransform);
        }
    }

    private bool CanSee(Vector3 position) {
        return IsInFieldOfView(position) && !IsObstacleBetween(position);
    }

    private bool IsInFieldOfView(Vector3 position) {
        Transform self = npc.cachedTransform;
        Vector3 direction = position - self.position;
        // Height is ignored. An NPC at the origin facing +z: a target at (5, 3, 5) lies 7.1 away
        // and 45 degrees off forward, so it is in view; a target at (10, 0, 10) lies 14.1 away,
        // beyond 12, so it is not.
        direction.y = 0;
        if (direction.magnitude > sightRadius) {
            return false;
        }
        // A target at the NPC's own spot counts as in view.
        return direction == Vector3.zero || Vector3.Angle(self.forward, direction) <= fieldOfViewAngle * 0.5f;
    }

    private bool IsObstacleBetween(Vector3 position) {
        Vector3 eyes = npc.cachedTransform.position + Vector3.up * EYES_HEIGHT;
        // The ray runs from eye height (1.6) to half that height above the target, and only
        // colliders on layer AiVisualObstacles block it.
        Vector3 point = position + Vector3.up * EYES_HEIGHT * 0.5f;
        Vector3 direction = point - eyes;
        RaycastHit hit;
        return Physics.Raycast(eyes, direction.normalized, out hit, direction.magnitude, 1 << Tags.AiVisualObstacles);
    }
}
