/*
 * Keeps an NPC in its everyday state responsive to the player, listening for a strange appearance
 * and for dialog starts while the state is active. Its references are gathered by Init the first
 * time nav is found null. Later entries only re-subscribe, because exit always unsubscribes both
 * events, and it also stops any object the NPC is using.
 */
using UnityEngine;
using System.Collections;

public class NormalState : BaseState {

	private const float DELAY = 1f;
	private float delay = 0.0f;

	private Transform playerTransform;

	private float patrolTimer = 0f;
	private int wayPointIndex = 0;

	private bool canTalkStrange = true;

	private Coroutine pauseUsingRoutine;
    
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (nav == null) {
			Init(animator);
		} else {
			aiEventsDetector.OnPlayerStrangeAppearance += OnPlayerStrangeAppearance;
			aiEventsDetector.OnPlayerStartedDialog += OnPlayerStartedDialog;
		}

	}
	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

		// Once per second the update retries Init while references are still missing.
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		delay = DELAY;

		if (nav == null) {
			Init(animator);
		}
	}

	private void Init(Animator animator) {
		aiEventsDetector = animator.GetComponent<AiEventsDetector>();
		aiEventsDetector.OnPlayerStrangeAppearance += OnPlayerStrangeAppearance;
		aiEventsDetector.OnPlayerStartedDialog += OnPlayerStartedDialog;

		anim = animator.GetComponentInParent<BaseUnitController>().anim;
		npcController = animator.transform.parent.GetComponent<NpcController>();
		// The NPC root, not the Animator's child object, is the transform this state works with.
		transform = animator.transform.parent;
		playerTransform = GameObject.FindWithTag("Player").transform;
		nav = animator.transform.parent.gameObject.GetComponent<NavMeshAgent>();
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateExit(animator, stateInfo, layerIndex);

		anim.SetBool(HashIDs.Instance().Talk, false);

		if (npcController.currenUsableObjectByNPC != null) {
			npcController.currenUsableObjectByNPC.StopUsing(npcController);
		}

		aiEventsDetector.OnPlayerStrangeAppearance -= OnPlayerStrangeAppearance;
		aiEventsDetector.OnPlayerStartedDialog -= OnPlayerStartedDialog;
	}

	private void OnPlayerStrangeAppearance(AiEventsDetector.PlayerStrangeAppearance value) {
		npcController.canLookAtPlayer = true;

		// Strange-appearance lines are limited to one per 10 seconds; TalkStrangeDelay clears the
		// flag.
		if (canTalkStrange) {
			canTalkStrange = false;
			npcController.TalkStrange(value);
			npcController.StartCoroutine(TalkStrangeDelay());
		}

		// Restarting the 2-second timer keeps the NPC looking at the player until 2 seconds after
		// the latest sighting, not the first.
		if (pauseUsingRoutine != null) {
			npcController.StopCoroutine(pauseUsingRoutine);
		}
		pauseUsingRoutine = npcController.StartCoroutine(ResumeUsing());
	}

	private IEnumerator ResumeUsing() {
		yield return new WaitForSeconds(2f);
		npcController.canLookAtPlayer = false;
	}

	private IEnumerator TalkStrangeDelay() {
		yield return new WaitForSeconds(10);
		canTalkStrange = true;
	}

}
