/*
 * Sends an NPC that has been alerted to a corpse toward where the corpse was seen. Entering the
 * state plays the terrified trigger, turns the NPC toward the corpse and sets the navigation
 * agent's destination. Each throttled update then shows a nervous look while the agent is within
 * stopping distance, and exit clears it.
 */
using UnityEngine;

public class CorpseTeacherState : BaseState {

	private const float DELAY = 0.33f;
	private float delay = 0.0f;

	private Transform playerTransform;

	private float patrolSpeed = 1.0f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter(animator, stateInfo, layerIndex);

		transform = animator.transform.parent;

		playerTransform = GameObject.FindWithTag("Player").transform;

		anim.SetTrigger(HashIDs.Instance().Terrified);

		AiEventsDetector aiDetector = animator.transform.GetComponent<AiEventsDetector>();

		corpse = aiDetector.lastNotifier;

		// Prefers the detector's recorded sighting position; the corpse's current position is used
		// only when none was recorded.
		if (!aiDetector.lastSeenPosition.HasValue) {
			lastCorpsePosition = corpse.transform.position;
		} else {
			lastCorpsePosition = aiDetector.lastSeenPosition.Value;
		}
		// Keeping this NPC's own height makes LookAt turn it only around the vertical axis,
		// without tilting.
		Vector3 correctedPosition = new Vector3(corpse.position.x, transform.position.y, corpse.position.z);
		transform.LookAt(correctedPosition);

		SetDestination();

		npcController.CurrentAppearance.isScared = true;
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateExit(animator, stateInfo, layerIndex);

		anim.SetBool(HashIDs.Instance().NervousLook, false);
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Patrolling runs at most once per DELAY, and the first update runs at once because delay
		// starts at zero. With 0.1 s frames, delay then counts 0.33, 0.23, 0.13, 0.03 down to
		// -0.07, and Patrolling runs again on the sixth update.
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		delay = DELAY;
		Patrolling ();
	}

	private void Patrolling() {

		if (nav == null) {
			return;
		}

		nav.speed = patrolSpeed;

		if (nav.remainingDistance < nav.stoppingDistance) {
			anim.SetBool(HashIDs.Instance().NervousLook, true);
		} else {
			anim.SetBool(HashIDs.Instance().NervousLook, false);
		}

	}

	private void SetDestination() {
		// The agent is re-enabled, and the destination is reassigned only when it differs from the
		// current one.
		if (nav != null && nav.destination != lastCorpsePosition) {
			nav.enabled = true;
			nav.destination = lastCorpsePosition;
		}
	}
    
}
