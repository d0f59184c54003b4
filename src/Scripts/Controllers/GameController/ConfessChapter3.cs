/*
 * Reuses the chapter 1 confession flow and replaces only the success scene, which has its own
 * lines and passes the level with 13.
 */
using UnityEngine;

public class ConfessChapter3 : ConfessChapter1 {

    void Start() {
		base.Start();
    }

	protected override void ConfessSuccess() {
		SoundController.Instance.SetMood(SoundController.SoundMood.storyTellingTheme, true);
		GameController.Instance().LevelPassed(13);
		NpcController targetForDialog = player.target.GetComponent<NpcController>();

		player.PrepareToDialog(targetForDialog, true);
		
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.anim.SetBool(HashIDs.Instance().Embarrassed, true);
		}, 1));

		// The target's reply and its embarrassed pose both come 1s after this line, then the
		// player speaks again at 7s and the target closes at 10s.
		player.HearedTalk("talk.confess_love_success_3_1", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_3_2", SpeechBubble.white);
		}, 1));
		this.StartCoroutine(Actions.DelayCall(()=> {
			player.HearedTalk("talk.confess_love_success_3_3", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.speech, true);
		}, 7));
		this.StartCoroutine(Actions.DelayCall(()=> {
			targetForDialog.Talk("talk.confess_love_success_3_4", SpeechBubble.white);
		}, 10));
	}
}
