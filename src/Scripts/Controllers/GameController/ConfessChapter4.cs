/*
 * Keeps the chapter 1 confession flow and overrides only the success scene, which passes the level
 * with 23.5 and plays a longer six-line dialog.
 */
using UnityEngine;

public class ConfessChapter4 : ConfessChapter1 {

    void Start() {
		base.Start();
    }

	protected override void ConfessSuccess() {
		SoundController.Instance.SetMood(SoundController.SoundMood.storyTellingTheme, true);
		
		GameController.Instance().LevelPassed(23.5f);
		NpcController targetForDialog = player.target.GetComponent<NpcController>();

		player.PrepareToDialog(targetForDialog, true);
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.anim.SetBool(HashIDs.Instance().Embarrassed, true);
		}, 1));

		// The player speaks at 0s, the target at 5.7, 10.4 and 15.3s, the player again at 17.8s,
		// and the target's last line at 21s, so the scene lasts about 21 seconds.
		player.HearedTalk("talk.confess_love_success_4_1", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_4_2", SpeechBubble.white);
		}, 5.7f));
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_4_3", SpeechBubble.white);
		}, 10.4f));
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_4_4", SpeechBubble.white);
		}, 15.3f));

		this.StartCoroutine(Actions.DelayCall(()=> {
			player.HearedTalk("talk.confess_love_success_4_5", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
		}, 17.8f));
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_4_6", SpeechBubble.white);
		}, 21));
	}
}
