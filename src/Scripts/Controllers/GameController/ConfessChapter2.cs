/*
 * Replaces the confession-success sequence of ConfessChapter1. Both branches mark level 14 passed
 * and schedule the same four-line exchange through delayed coroutines at 1, 4, 7 and 10 seconds:
 * senpai speaks first, then the player has three lines. If senpai is using usable object 3, the
 * screen fades pink, the player is seated drinking at a fixed spot with the camera on the table
 * anchor, and the two rivals are moved aside. Otherwise a normal dialog opens with the player's
 * current target.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfessChapter2 : ConfessChapter1 {

    void Start() {
		// Runs ConfessChapter1's setup; this class adds no Start logic of its own.
		base.Start();
    }

	protected override void ConfessSuccess() {
		// The storytelling theme is set before either branch, so it plays in both outcomes.
		SoundController.Instance.SetMood(SoundController.SoundMood.storyTellingTheme, true);
		int usableIndex = 3;
		// The table scene runs only when senpai's current usable object is index 3 and some time
		// has already been spent using it. A zero elapsed time falls through to the plain dialog
		// branch.
		if(senpai.CurrenUsableObjectIndex == usableIndex && senpai.ElapsedUsingObjTime > 0) {
			HUD.Instance().ShowPinkFade();
			// Seating waits 0.5 s after the pink fade starts, so the teleport happens behind it.
			this.StartCoroutine(Actions.DelayCall(()=> {
				player.anim.SetBool(HashIDs.Instance().SitDrink, true);
				player.transform.position	    = new Vector3(-0.52f, 24.05f, 23.7f);
				player.transform.rotation		= Quaternion.Euler(Vector3.zero);
				
				// The same position and rotation are written twice more, at 0.5 s and 1 s after
				// seating (1 s and 1.5 s after the fade starts). This holds the seated pose
				// through those first moments.
				this.StartCoroutine(Actions.DelayCall(()=> {
					player.transform.position = new Vector3(-0.52f, 24.05f, 23.7f);
					player.transform.rotation = Quaternion.Euler(Vector3.zero);
				}, 0.5f));
				
				this.StartCoroutine(Actions.DelayCall(()=> {
					player.transform.position = new Vector3(-0.52f, 24.05f, 23.7f);
					player.transform.rotation = Quaternion.Euler(Vector3.zero);
				}, 1f));
				player.IsInputEnabled = false;
				TouchCamera.Instance().SetCameraForDialog(true, GameObject.Find("TableCameraAnchor").transform);
				// Freezes every position axis and rotation, so the rigidbody cannot push the
				// seated player off the chair while input is off.
				player.cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
				player.EquipWeapon(Weapon.WeaponType.empty, -1);
				player.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.cup].SetActive(true);
			}, 0.5f));

			int rivalIDHanako = 6;
			int rivalIDYuriko = 4;
			List<NpcController> rivals = new List<NpcController>();
			rivals.Add(Quest.FindNpcById(rivalIDHanako));
			rivals.Add(Quest.FindNpcById(rivalIDYuriko));

			foreach(NpcController rival in rivals) {
				// Dead rivals are skipped. Living ones are moved to the origin with their
				// NavMeshAgent off, so the agent does not keep them on the mesh at their old spot.
				if(rival.IsAlive) {
					rival.navMeshAgent.enabled = false;
					rival.transform.position = Vector3.zero;
					// The coroutine runs on the rival itself and turns the agent back on 0.1 s
					// after the move.
					rival.StartCoroutine(Actions.DelayCall(() => {
						rival.navMeshAgent.enabled = true;
					}, 0.1f));
				}
			}

			GameController.Instance().LevelPassed(14);
		
			this.StartCoroutine(Actions.DelayCall(()=> {
				senpai.Talk("talk.confess_love_success_2_1", SpeechBubble.white);
			}, 1));

			this.StartCoroutine(Actions.DelayCall(()=> {
				player.HearedTalk("talk.confess_love_success_2_2", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
			}, 4));
			this.StartCoroutine(Actions.DelayCall(()=> {
				player.HearedTalk("talk.confess_love_success_2_3", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
			}, 7));
			this.StartCoroutine(Actions.DelayCall(()=> {
				player.HearedTalk("talk.confess_love_success_2_4", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
			}, 10));
		} else {
			GameController.Instance().LevelPassed(14);
			// This branch needs player.target to carry an NpcController. That NPC is the one that
			// turns embarrassed 1 s later.
			NpcController targetForDialog = player.target.GetComponent<NpcController>();
			player.PrepareToDialog(targetForDialog, true);

			this.StartCoroutine(Actions.DelayCall(()=> {
				targetForDialog.anim.SetBool(HashIDs.Instance().Embarrassed, true);
			}, 1));

			this.StartCoroutine(Actions.DelayCall(()=> {
				senpai.Talk("talk.confess_love_success_2_1", SpeechBubble.white);
			}, 1));
			this.StartCoroutine(Actions.DelayCall(()=> {
				player.HearedTalk("talk.confess_love_success_2_2", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
			}, 4));
			this.StartCoroutine(Actions.DelayCall(()=> {
				player.HearedTalk("talk.confess_love_success_2_3", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
			}, 7));
			this.StartCoroutine(Actions.DelayCall(()=> {
				player.HearedTalk("talk.confess_love_success_2_4", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
			}, 10));
		}
	}
}
