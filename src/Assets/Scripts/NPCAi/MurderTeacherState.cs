/*
 * Makes an NPC that has found a corpse go after the player. On entry it plays the terrified
 * trigger, faces the corpse and heads for the player's child object named TeachersAnchor. Every
 * quarter second it re-targets that anchor, because the player moves, and once close enough it
 * starts the caught-by-teacher sequence at most once.
 */
using UnityEngine;

public class MurderTeacherState : BaseState {

	private const float DELAY = 0.25f;
	private float delay = 0.0f;

	private Transform playerTransform;

	private bool isKnockOutStarted;

	private Transform teachersAnchor;

	private float patrolSpeed = 1.4f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter(animator, stateInfo, layerIndex);

		transform = animator.transform.parent;

		playerTransform = GameObject.FindWithTag("Player").transform;
		teachersAnchor = playerTransform.FindChild("TeachersAnchor");

		anim.SetTrigger(HashIDs.Instance().Terrified);

		corpse = animator.transform.GetComponent<AiEventsDetector>().lastNotifier;
		lastCorpsePosition = corpse.transform.position;
		Vector3 correctedPosition = new Vector3(corpse.position.x, transform.position.y, corpse.position.z);
		transform.LookAt(correctedPosition);

		SetDestination();

		npcController.CurrentAppearance.isScared = true;
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		delay = DELAY;
		Patrolling ();
		TellEveryoneToRun ();
	}

	private void Patrolling() {
		// Capture needs an enabled agent, no nervous look playing, a distance under 4.625 units
		// and both the NPC and the player alive. isKnockOutStarted latches, and nothing in this
		// class clears it, so CaughtByTeacher is called at most once.
		if (nav.enabled && !anim.GetBool(HashIDs.Instance().NervousLook)) {
			if (Vector3.Distance(transform.position, playerTransform.position) < 4.625f) {
				PlayerController playerController = playerTransform.GetComponent<PlayerController>();
				if (!isKnockOutStarted && npcController.IsAlive && playerController.IsAlive) {
					isKnockOutStarted = true;
					npcController.CaughtByTeacher();
				}
			}
		}

		// After a capture starts, the agent is no longer re-targeted and keeps its last
		// destination and speed.
		if (nav.enabled && !isKnockOutStarted) {
			nav.speed = patrolSpeed;
			SetDestination();

		}
	}

	private void SetDestination() {
		if (nav != null && nav.destination != teachersAnchor.position) {
			nav.destination = teachersAnchor.position;
		}
	}
}
