/*
 * Drives an NPC that has just seen a corpse. On entering the state it reacts with fright, faces
 * the body, records itself as a witness and picks the nearest living teacher by path length. A
 * throttled update walks the NPC to that teacher and picks again if the target dies first. Within
 * 3 units it calls the teacher over, and SetDestination then switches the goal to the corpse's
 * stored position; teacher and hasNotifiedTeacher steer every step.
 */
using UnityEngine;

public class CorpseState : BaseState {

	private const float DELAY = 0.33f;
	/// <summary>
	/// Seconds left before the next patrol tick; starting at 0 makes the first update act at once.
	/// </summary>
	private float delay = 0.0f;

	private Transform teacher;
	private bool hasNotifiedTeacher;

	private float patrolSpeed = 0.9f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter(animator, stateInfo, layerIndex);

		aiEventsDetector.OnPlayerStartedDialog += OnPlayerStartedDialog;

		// The Animator sits on a child object, so the parent is the NPC root that gets turned and
		// moved.
		transform = animator.transform.parent;

		anim.SetTrigger(HashIDs.Instance().Terrified);

		npcController.TalkTerrified();

		corpse = animator.transform.GetComponent<AiEventsDetector>().lastNotifier;
		lastCorpsePosition = corpse.transform.position;
		// Keeping the NPC's own height makes LookAt turn it only around the vertical axis.
		Vector3 correctedPosition = new Vector3(corpse.position.x, transform.position.y, corpse.position.z);
		transform.LookAt(correctedPosition);

		hasNotifiedTeacher = false;
		SetTeacher();
		SetDestination();

		// Guarded so each NPC id appears in the witness list once, even if the state is entered
		// again.
		if (!GameController.Instance().witnessIds.Contains(npcController.npcMeta.id)) {
			GameController.Instance().witnessIds.Add(npcController.npcMeta.id);
		}

		npcController.CurrentAppearance.isScared = true;
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateExit(animator, stateInfo, layerIndex);

		aiEventsDetector.OnPlayerStartedDialog -= OnPlayerStartedDialog;

		anim.SetBool(HashIDs.Instance().NervousLook, false);
	}

	/// <summary>
	/// Keeps the living Teacher-tagged object with the smallest CalculatePathLength result; with no
	/// living teacher it stays null, and Patrolling and SetDestination then return without moving
	/// the NPC.
	/// </summary>
	private void SetTeacher() {
		teacher = null;
		float lastPathLength = float.MaxValue;
		int bestChoiceIndex = -1;

		GameObject[] teachers = GameObject.FindGameObjectsWithTag("Teacher");
		if (teachers.Length > 0) {
			for (int i = 0; i < teachers.Length; i++) {
				if (!teachers[i].GetComponent<NpcController>().IsAlive) {
					continue;
				}
				float pathLength = CalculatePathLength(teachers[i].transform.position);

				if (pathLength < lastPathLength) {
					lastPathLength = pathLength;
					bestChoiceIndex = i;
				}
			}
				
			if (bestChoiceIndex != -1) {
				teacher = teachers[bestChoiceIndex].transform;
			}
		} 
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		// One tick per 0.33 s, about once every 20 frames at 60 fps.
		delay = DELAY;
		Patrolling ();
	}

	private void Patrolling() {

		if (teacher != null && !hasNotifiedTeacher && !teacher.GetComponent<NpcController>().IsAlive) {
			SetTeacher();
		}

		if (nav == null || teacher == null) {
			return;
		}

		nav.speed = patrolSpeed;

		// The first tick near a living teacher hands over the corpse; later ticks only play the
		// nervous look while the NPC heads back to the body.
		if (Vector3.Distance(teacher.position, transform.position) < 3f && teacher.GetComponent<NpcController>().IsAlive) {
			if (!hasNotifiedTeacher) {
				hasNotifiedTeacher = true;
				CallTeacherToSeeCorpse(teacher.GetComponent<NpcController>(), corpse, lastCorpsePosition, aiEventsDetector.sightRadius);
			} else {
				anim.SetBool(HashIDs.Instance().NervousLook, true);
			}
		}

		SetDestination();
	}

	private void TellEveryoneToRun() {
		foreach (Collider agent in aiEventsDetector.collidersInFieldOfView) {
			NpcController rival = agent.GetComponent<NpcController>();
			if (rival != null && rival.IsAlive && rival.GetAiEventsDetector().IsInNormaAiState() && rival.tag == "NPC") {
				rival.GetAiEventsDetector().OnMurder(corpse);
				npcController.TalkTerrified();
			}
		}
	}

	private void SetDestination() {
		if (nav == null || !nav.enabled || teacher == null) {
			return;
		}

		if (!hasNotifiedTeacher) {
			// Assigning only on change avoids asking the agent to recompute its path every tick.
			if (nav.destination != teacher.position) {
				nav.destination = teacher.position;
			}
		} else {
			if (nav.destination != lastCorpsePosition) {
				nav.destination = lastCorpsePosition;
			}
		}
	}
}
