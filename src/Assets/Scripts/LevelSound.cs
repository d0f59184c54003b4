/*
 * Drives the level's ambient corridor, school bell and yard sources from game events. Start hooks
 * the day-schedule and pause events, hides the object until the cut-scene screen closes, and
 * switches the yard to its night clip in nightmare mode. Pause and unpause act on all three
 * sources together.
 */
using UnityEngine;

public class LevelSound : MonoBehaviour {
    public AudioClip corridorLoud;
    public AudioClip corridorEmpty;
    public AudioClip yardNight;
    public AudioSource corridor;
    public AudioSource schoolBell;
    public AudioSource yard;

    private void Start() {
        GameController.Instance().OnDayScheduleChanged += LevelSound_OnDayScheduleChanged;
        // The object is disabled right after subscribing, and the closing handler turns it back
        // on, so ambience starts only after the cut-scene.
        GameObject.FindWithTag(Tags.CutSceneScreen).GetComponent<CutSceneScreen>().OnCloseScreen += () => { gameObject.SetActive(true); };
        gameObject.SetActive(false);
        if (GameController.IsNightmare())
            yard.clip = yardNight;
        GameController.Instance().OnPause += LevelSound_OnPause;
    }

    private void LevelSound_OnPause(bool obj) {
        if (obj) {
            corridor.Pause();
            schoolBell.Pause();
            yard.Pause();
        }
        else {
            corridor.UnPause();
            schoolBell.UnPause();
            yard.UnPause();
        }
    }

    private void LevelSound_OnDayScheduleChanged(GameController.DaySchedule obj) {
        switch (obj) {
            // beforeLessons, timeGoHome and dayEnd leave whatever the corridor is playing
            // unchanged.
            case GameController.DaySchedule.beforeLessons:
                break;
            case GameController.DaySchedule.lessons:
                corridor.clip = corridorEmpty;
                corridor.Play();
                schoolBell.Play();
                break;
            case GameController.DaySchedule.afterLessons:
                corridor.clip = corridorLoud;
                corridor.Play();
                schoolBell.Play();
                break;
            case GameController.DaySchedule.timeGoHome:
                break;
            case GameController.DaySchedule.dayEnd:
                break;
        }
    }
}
