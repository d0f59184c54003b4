/*
 * Uses the chapter 1 flow; success only starts the dialog pose and story music and passes the
 * level with 0, playing no lines.
 */
using UnityEngine;

public class ConfessChapter5 : ConfessChapter1 {

    void Start() {
		base.Start();
    }
	
	protected override void ConfessSuccess() {
		NpcController targetForDialog = player.target.GetComponent<NpcController>();
		player.PrepareToDialog(targetForDialog, true);
		SoundController.Instance.SetMood(SoundController.SoundMood.storyTellingTheme, true);
		
		GameController.Instance().LevelPassed(0f);
	}
}
