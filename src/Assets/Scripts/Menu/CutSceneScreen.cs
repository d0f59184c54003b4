/*
 * Shows cut-scene frames one by one, advancing on key presses or OnNextStep calls and closing
 * after the last frame or on skip. Each step shows a localized caption keyed by screen name and
 * step, and plays a matching voice clip after fading out any clip still playing. Closing raises
 * OnCloseScreen once, fades the screen and destroys it a second later.
 */
using UnityEngine;
using System.Timers;

public class CutSceneScreen : MonoBehaviour
{
	private int step;
    public event System.Action OnCloseScreen;
    
    public UIPanel textPanel;
    public UILabel textLabel;
    public AudioSource audioSource;
    public GameObject[] stepFrames;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = Account.Volume;
    }

	// Use this for initialization
	void Start()
    {
		// Strips the "(Clone)" suffix so the name can build text keys; a name without it makes
		// LastIndexOf return -1 and Substring throw.
		base.gameObject.name = base.gameObject.name.Substring(0,base.gameObject.name.LastIndexOf("(Clone)"));
		this.OnNextStep ();
        SoundController.Instance.SetMood(SoundController.SoundMood.storyTellingTheme, true);
    }

	public void OnNextStep() {
		if(this.stepFrames.Length > this.step) {
			if(this.step>0) {
				// Fades out the previous frame and removes any CallbackTimer on it, so that timer
				// can no longer send its message once the player has moved on.
				this.stepFrames[step-1].GetComponent<TweenAlpha>().PlayForward();
                CallbackTimer cbTimer = this.stepFrames[step - 1].GetComponent<CallbackTimer>();
                if (cbTimer != null)
                {
                    Destroy(cbTimer);
                }
			}
			this.stepFrames[this.step].SetActive(true);
			this.step++;
            UpdateTextLabel();
		} else {
            CloseScreen();
		}
	}

    private void CloseScreen()
    {
        if (OnCloseScreen != null)
        {
            OnCloseScreen();
            // Clearing after the call makes subscribers run only once, even when a key press
            // follows the last step.
            OnCloseScreen = null;
        }
        Destroy(gameObject, 1);
        GetComponent<TweenAlpha>().PlayForward();
    }

    private void UpdateTextLabel()
    {
        // For a screen named CutScene-Intro at step 1 the key is CutScene-Intro-1 and the voice
        // path Voices/CutScenes/Intro-1; a lookup that returns the key itself counts as no caption
        // and hides the panel.
        string key = gameObject.name + "-" + step;

        string cutSeceneText = I18n.GetString(key);

        if (cutSeceneText != key)
        {
            textPanel.gameObject.SetActive(true);
            textLabel.text = cutSeceneText;
            path = "Voices/CutScenes/" + key.Substring("CutScene-".Length);

            // Outside a running game the first line waits DELAY seconds in Update; currentDelay is
            // never reset, so this wait happens once.
            if (!GameController.Instance().isGameInProgress && step == 1)
            {
                isScheduledPlayText = true;
            }
            else
            {
                PlayText(path); 
            }
        }
        else
        {
            textPanel.gameObject.SetActive(false);
        }
    }

    private bool isScheduledPlayText;

    private string path;
    private float DELAY = 2f;
    private float currentDelay;

    private void PlayText(string path)
    {
        var clip = Resources.Load(path) as AudioClip;
        if (audioSource.isPlaying)
        {
            // The playing clip is faded out in Update first; a later call during the fade replaces
            // the pending clip.
            isTweenVolume = true;
            clipToPlay = clip;
        }
        else
        {
            audioSource.clip = clip;
            audioSource.Play(); 
        }
    }

    public void OnSkip()
    {
        CloseScreen();
    }

    private bool isTweenVolume;
    private AudioClip clipToPlay;

	// Update is called once per frame
	void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnSkip();
        }
        else if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return))
        {
            OnNextStep();
        }

        if (isTweenVolume)
        {
            if (audioSource.volume > 0)
            {
                // Unscaled time keeps the fade running while paused; from volume 1 it reaches 0
                // after TWEEN_VOLUME_TIME seconds, then volume is restored before the pending clip
                // starts.
                audioSource.volume -= Time.unscaledDeltaTime / CharacterSound.TWEEN_VOLUME_TIME;
            }
            else
            {
                isTweenVolume = false;
                audioSource.Stop();
                audioSource.volume = Account.Volume;
                audioSource.clip = clipToPlay;
                audioSource.Play();
            }
        }

        if (isScheduledPlayText)
        {
            if (currentDelay < DELAY)
            {
                currentDelay += Time.unscaledDeltaTime;
            }
            else
            {
                PlayText(path);
                isScheduledPlayText = false;
            }
        }
	}

    public void OpenGreenlightSteam()
    {
        GameAnalytics.LogOnGreenlight();
        Application.OpenURL("steam://url/CommunityFilePage/824652727");
    }

    public void OpenGreenlightBrowser()
    {
        GameAnalytics.LogOnGreenlight();
        Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=824652727");
    }
}
