/*
 * Handles a confession to the object tagged Senpai. Start finds the player and Senpai and
 * subscribes Confess to the Senpai's OnTalkQuest event. When that event fires, Confess counts dead
 * NPCs and teachers and picks one of three outcomes from the game's conditions. Each outcome plays
 * a timed scene by starting DelayCall coroutines on this component, so the steps run in order of
 * their delays, not their order in the code. ConfessSuccess is virtual so later chapters can
 * replace the success scene while keeping the sane and insane branches.
 */
using UnityEngine;

public class ConfessChapter1 : MonoBehaviour {

    /// <summary>
    /// Set in Start and read by every outcome method, so Confess relies on Start having run first.
    /// </summary>
    protected PlayerController player;
    protected NpcController senpai;


    protected virtual void Start() {
		// FindWithTag returns null when no object has the tag, so both tags must exist in the
		// scene before Start runs.
		player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
		senpai = GameObject.FindWithTag("Senpai").GetComponent<NpcController>();
		senpai.OnTalkQuest += Confess;
    }

	void Confess(NpcController npcController) {
		// Turns the player toward the target on the horizontal plane only: the target's y is
		// replaced by the player's own, so the player does not tilt.
		player.cachedTransform.LookAt(new Vector3(player.target.position.x, player.cachedTransform.position.y, player.target.position.z));

		// CountDead fills these across both tag groups; the flags record whether any dead one was
		// male or female, and both can end up true.
		int deadCount = 0;
		bool isMale = false, isFemale = false;
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");
		foreach(GameObject npc in npcs) {
			CountDead(ref deadCount, ref isMale, ref isFemale, npc);
		}

		GameObject[] teachers = GameObject.FindGameObjectsWithTag("Teacher");
		foreach(GameObject teacher in teachers) {
			CountDead(ref deadCount, ref isMale, ref isFemale, teacher);
		}

		// Success needs the target dead, no innocent killed, and GameController's dead count equal
		// to its hidden bodies; for example 2 dead with 2 hidden passes, while 2 dead with 1
		// hidden falls to the branches below, which use the local count.
		if(GameController.Instance().conditionsController.IsTargetDead &&
			!GameController.Instance().conditionsController.HasKilledInnocent &&
			GameController.Instance().DeadNpcCount == GameController.Instance().HiddenBodies) {
			ConfessSuccess();
		} else {
			if(deadCount == 0) {
				ConfessSane();
			} else {
				ConfessInsane(deadCount, isMale, isFemale);
			}
		}
	}

	/// <summary>
	/// Objects without an NpcController are skipped; each dead one adds 1 and sets the flag
	/// matching its npcMeta.isMale.
	/// </summary>
	private static void CountDead(ref int deadCount, ref bool isMale, ref bool isFemale, GameObject n) {
		NpcController npc = n.GetComponent<NpcController>();
		if(npc != null) {
			if(!npc.IsAlive) {
				deadCount++;
				if(npc.npcMeta.isMale){
					isMale = true;
				} else {
					isFemale = true;
				}
			}
		}
	}

	/// <summary>
	/// Passes the level with 15, then plays a four-line exchange at 0, 2, 5 and 10 seconds, with
	/// the target turning embarrassed at 1 second.
	/// </summary>
	protected virtual void ConfessSuccess() {
		SoundController.Instance.SetMood(SoundController.SoundMood.storyTellingTheme, true);
		GameController.Instance().LevelPassed(15);

		NpcController targetForDialog = player.target.GetComponent<NpcController>();
		player.PrepareToDialog(targetForDialog, true);

		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.anim.SetBool(HashIDs.Instance().Embarrassed, true);
		}, 1));

		player.HearedTalk("talk.confess_love_success_1", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_2", SpeechBubble.white);
		}, 2));
		this.StartCoroutine(Actions.DelayCall(()=> {
			player.HearedTalk("talk.confess_love_success_3", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
		}, 5));
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_4", SpeechBubble.white);
		}, 10));
	}

	void ConfessSane() {
		float confessTime = 4;

		// Pauses gameplay for confessTime. The restore is scheduled before the early return below,
		// so the flag comes back even when no dialog plays.
		GameController.Instance().isGameInProgress = false;
		this.StartCoroutine(Actions.DelayCall(() => {
			GameController.Instance().isGameInProgress = true;
		}, confessTime));
		
		NpcController targetForDialog = player.target.GetComponent<NpcController>();
		// If the target is not in its normal AI state, no confession scene plays.
		if(!targetForDialog.GetAiEventsDetector().IsInNormaAiState()) {
			return;
		}

		player.PrepareToDialog(targetForDialog, true);

		int index = 2;
		player.HearedTalk("talk.confess_love_0-" + Random.Range(0, index), player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
		
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.anim.SetBool(HashIDs.Instance().Embarrassed, true);
		}, 1));

		// With confessTime 4, the fade starts at 3.5s, the reset to spawn happens at 4s and the
		// closing thought appears at 5s.
		this.StartCoroutine(Actions.DelayCall(() => {
			HUD.Instance().ShowPinkFade();
		}, confessTime - 0.5f));
		
		this.StartCoroutine(Actions.DelayCall(()=> {
			// Puts the player back at the spawn point and ends the dialog pose while the fade
			// covers the jump.
			Transform transformPos = GameObject.FindWithTag("PlayerSpawnPosition").transform;
			player.transform.position = transformPos.position;
			player.transform.rotation = transformPos.rotation;
			player.PrepareJoystickCamera();
			player.PrepareToDialog(targetForDialog, false);
			targetForDialog.anim.SetBool(HashIDs.Instance().Embarrassed, false);
		}, confessTime));
		
		this.StartCoroutine(Actions.DelayCall(()=> {
			player.HearedTalk("talk.confess_love_1-" + 0, player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.thought, false);
		}, confessTime + 1));
	}

	void ConfessInsane(int deadCount, bool isMale, bool isFemale) {
		float confessTime = 3;
		NpcController targetForDialog = player.target.GetComponent<NpcController>();

		player.PrepareToDialog(targetForDialog, true);

		// A single victim picks a line by gender, checking isMale first; any larger count uses the
		// group line.
		if(deadCount == 1) {
			if(isMale) {
				player.HearedTalk("talk.confess_love_insane_male", player.gameObject, SpeechBubble.red, SpeechBubble.BubbleType.speech, true);
			} else {
				player.HearedTalk("talk.confess_love_insane_female", player.gameObject, SpeechBubble.red, SpeechBubble.BubbleType.speech, true);	//talk.confess_love_insane_female
			}
		} else {
			player.HearedTalk("talk.confess_love_insane_group", player.gameObject, SpeechBubble.red, SpeechBubble.BubbleType.speech, true);	//talk.confess_love_insane_group
		}
		
		// At 1.5s, half of confessTime, the target stops using its current object and plays the
		// terrified trigger.
		this.StartCoroutine(Actions.DelayCall(()=> {
				targetForDialog.currenUsableObjectByNPC.StopUsing(targetForDialog);
				targetForDialog.anim.SetTrigger(HashIDs.Instance().Terrified);
		}, confessTime * 0.5f));
		
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.TalkTerrifiedSenpai();
			player.PrepareToDialog(targetForDialog, false);
			targetForDialog.anim.SetBool(HashIDs.Instance().NervousLook, true);
		}, confessTime));
		
		// Fixed at 6.5s, not derived from confessTime.
		this.StartCoroutine(Actions.DelayCall(()=> {
			GameController.Instance().SenpaiScared();
		}, 6.5f));
	}
}
