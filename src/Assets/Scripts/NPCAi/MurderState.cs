/*
 * Makes an NPC that witnessed a murder keep away from the player. On entry it reacts with fright,
 * faces the notifier, records itself as a witness and heads for a waypoint. Each one-second tick
 * checks whether the agent is near its goal, then either looks around nervously while the player
 * is over 5 units away or runs to the waypoint with the longest path. A nearby teacher is told
 * about the corpse once, through OnTeacherNear, subscribed on entry and removed on exit.
 */
using UnityEngine;

public class MurderState : BaseState {

	private const float farDistance = 5f;
	private const float DELAY = 1f;
	private float delay = 0.0f;

	public Transform[] patrolWayPoints;
	private int wayPointIndex = 0;

	private Transform playerTransform;

	private bool hasNotifiedTeacher;

	public float patrolSpeed = 0.9f;
	public float patrolWaitTime = 1f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		base.OnStateEnter(animator, stateInfo, layerIndex);

		hasNotifiedTeacher = false;
		corpse = aiEventsDetector.lastNotifier;
		if (corpse != null) {
			lastCorpsePosition = corpse.transform.position;
		}

		aiEventsDetector.OnTeacherNear += OnTeacherNear;

		patrolWayPoints = GameObject.FindWithTag("GameController").GetComponent<Waypoints>().GetWaypoints();
		playerTransform = GameObject.FindWithTag("Player").transform;

		// wayPointIndex starts at 0, so the first goal is the first waypoint returned.
		SetDestination();

		anim.SetTrigger(HashIDs.Instance().Terrified);
		// A Senpai-tagged NPC gets its own line and, 2 seconds later, triggers the game-wide
		// SenpaiScared call.
		if (npcController.tag == "Senpai") {
			npcController.TalkTerrifiedSenpai();
            npcController.StartCoroutine(Actions.DelayCall(() =>
                {
                    GameController.Instance().SenpaiScared();
                    return;
                }, 2f));
		} else {
			npcController.TalkTerrified();
		}
		Transform lastNotifier = animator.transform.GetComponent<AiEventsDetector>().lastNotifier;
		Vector3 correctedPosition = new Vector3(lastNotifier.position.x, transform.position.y, lastNotifier.position.z);
		transform.LookAt(correctedPosition);

		if (!GameController.Instance().witnessIds.Contains(npcController.npcMeta.id)) {
			GameController.Instance().witnessIds.Add(npcController.npcMeta.id);
		}

		npcController.CurrentAppearance.isScared = true;

	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		aiEventsDetector.OnTeacherNear -= OnTeacherNear;

		base.OnStateExit(animator, stateInfo, layerIndex);
	}

	private void OnTeacherNear(NpcController teacher) {

		// The flag lets only the first living teacher that comes near be notified.
		if (!hasNotifiedTeacher && teacher.IsAlive) {
			hasNotifiedTeacher = true;
			CallTeacherToSeeCorpse(teacher, corpse, lastCorpsePosition, aiEventsDetector.sightRadius);
		}
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		delay = DELAY;
		Patrolling ();
		// Runs on the same throttled tick as Patrolling.
		TellEveryoneToRun ();
	}

	private void Patrolling() {

		if (nav == null) {
			return;
		}

		nav.speed = patrolSpeed;

		// Acts only within 5 units of the current goal, so a run already under way is not
		// redirected.
		if (nav.enabled && Vector3.Distance(transform.position, nav.destination) < farDistance) {
			if (IsPlayerFar()) {
				anim.SetBool(HashIDs.Instance().NervousLook, true);
			} else {
				anim.SetBool(HashIDs.Instance().NervousLook, false);

				// Starting below any length means the first waypoint is always taken; path lengths
				// 12, 30 and 8 select index 1.
				float lastPathLength = float.MinValue;
				int furthestWayPoint = 0;

				for (int i = 0; i < patrolWayPoints.Length; i++) {
					float pathLength = CalculatePathLength(patrolWayPoints[i].position);

					if (pathLength > lastPathLength) {
						lastPathLength = pathLength;
						furthestWayPoint = i;
					}
				}

				wayPointIndex = furthestWayPoint;

				SetDestination();
			}
		}
	}

	private bool IsPlayerFar() {
		return Vector3.Distance(transform.position, playerTransform.position) > farDistance;
	}

	private void SetDestination() {
		if (nav.enabled && nav.destination != patrolWayPoints[wayPointIndex].position) {
			nav.destination = patrolWayPoints[wayPointIndex].position;
		}
	}
}
