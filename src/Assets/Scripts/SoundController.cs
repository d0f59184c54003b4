/*
 * Keeps a single music player alive across scenes and chooses the theme clip by the current mood.
 * The first instance registers itself, survives scene loads, subscribes to the account's music
 * events and starts a once-per-second coroutine. That coroutine restarts the current mood's theme
 * after the source has been silent longer than AUTOPLAY_DELAY ticks. Any later copy destroys
 * itself. A static helper plays a button click sound, including while the game is paused.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundController : MonoBehaviour {

    /// <summary>
    /// Counted in one-second coroutine ticks, so playback restarts on the 181st silent second,
    /// because the check is strictly greater than.
    /// </summary>
    private const int AUTOPLAY_DELAY = 180;

    public AudioSource source;

    public AudioClip[] themes;

    public enum SoundMood { gameplayTheme, gameplayBadTheme, nightmareTheme, storyTellingTheme }
    private SoundMood mood;

    private float currentDelayTime;

    public AudioMixer audioMixer;
    static SoundController instance;
    bool isBad;

    public static SoundController Instance {
        get { return instance; }
    }

    float defaultVolume;
    void Start() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // The inspector volume is captured once, so each setting change scales from it instead of
        // compounding: a default of 0.8 with a setting of 0.5 gives 0.4.
        defaultVolume = source.volume;
        DontDestroyOnLoad(gameObject);
        StartCoroutine(AutoPlay());
        Account.OnMusicEnabled += OnMusicEnabled;
        Account.OnMusicVolumeChanged += OnMusicVolumeChanged;
        OnMusicVolumeChanged(Account.MusicVolume);
    }

    private void OnDestroy() {
        Account.OnMusicVolumeChanged -= OnMusicVolumeChanged;
        Account.OnMusicEnabled -= OnMusicEnabled;
    }

    private void OnMusicVolumeChanged(float obj) {
        source.volume = defaultVolume * obj;
    }

    System.Collections.IEnumerator AutoPlay() {
        while (true) {
            yield return new WaitForSeconds(1);
            if (source.isPlaying)
                currentDelayTime = 0;
            else {
                // WaitForSeconds uses scaled time, so this counter does not advance while
                // Time.timeScale is 0.
                currentDelayTime++;
                if (currentDelayTime > AUTOPLAY_DELAY) {
                    currentDelayTime = 0;
                    Play();
                }
            }
        }
    }

    public void SetMood(SoundMood mood, bool playNow = true) {
        Debug.Log(mood);
        if (this.mood != mood) {
            SoundMood previousMood = this.mood;
            this.mood = mood;
            // Moving from the storytelling theme to the gameplay theme only records the mood; the
            // new theme waits for autoplay or a later Play call.
            if (playNow && !(previousMood == SoundMood.storyTellingTheme && mood == SoundMood.gameplayTheme))
                Play();
        }
        else if (Account.IsMusicEnabled && !source.isPlaying && playNow)
            Play();
    }

    public void Stop() {
        source.Stop();
    }

    void OnMusicEnabled(bool value) {
        if (Account.IsMusicEnabled)
            Play();
        else
            source.Pause();
    }

    void Play() {
        if (Account.IsMusicEnabled) {
            // The themes array is indexed by the enum's order, so it needs at least four clips in
            // the order gameplay, bad, nightmare, storytelling.
            source.clip = themes[(int)mood];
            source.Play();
        }
    }

    public static void PlayButtonClick() {
        if (Time.timeScale == 0) {
            Time.timeScale = 1;
            AudioSource.PlayClipAtPoint(Resources.Load("Sounds/actions/01_button_click alt") as AudioClip, Camera.main.transform.position, 1);
            Time.timeScale = 0;
        }
        else
            AudioSource.PlayClipAtPoint(Resources.Load("Sounds/actions/01_button_click alt") as AudioClip, Camera.main.transform.position, 1);
    }
}
