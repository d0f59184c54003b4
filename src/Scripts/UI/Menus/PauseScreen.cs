/*
 * Runs the in-game pause menu: each button handler plays the click sound, then resumes play,
 * confirms a return to the main menu or a restart, toggles hints, opens a settings sub-screen, or
 * fires rewarded ads or social links. Closing works as a two-level back action that hides settings
 * before it resumes the game. After a game over, CanBeClosed locks the menu open. Listeners on
 * OnCloseCallback run once when the object is disabled and are then dropped.
 */
#region

using System;
using UnityEngine;

#endregion

public class PauseScreen : MonoBehaviour
{
    private static bool isRecordStarted;
    public GameObject pauseButton;
    public GameObject showHintCheckbox;
    public GameObject settingsScreen;

    public UISprite showHintIcon;

    private bool canBeClosed = true;
    private bool isOnRestart;
    private bool isOnMainMenu;

    /// <summary>
    /// One-shot listeners: OnDisable invokes and then clears them, so a listener must subscribe
    /// again for the next time the screen is hidden.
    /// </summary>
    public event Action OnCloseCallback;

    public bool CanBeClosed
    {
        get { return canBeClosed; }
        set
        {
            // The pause button's UIButton enabled state follows this flag, so a locked menu shows
            // a disabled button; pauseButton must carry a UIButton component.
            canBeClosed = value;
            pauseButton.GetComponent<UIButton>().isEnabled = canBeClosed;
        }
    }

    private void Start()
    {
        // Matches the hint checkmark to the stored setting when the menu starts.
        UpdateShowHintIcon();
    }

    private void OnDisable()
    {
        if (OnCloseCallback != null)
            OnCloseCallback();
        OnCloseCallback = null;
    }

    public void OnClose()
    {
        SoundController.PlayButtonClick();

        // With settings open, one press only hides it and the game stays paused; the null check
        // lets the menu work without a settings reference.
        if (settingsScreen != null && settingsScreen.activeSelf)
        {
            settingsScreen.SetActive(false);
        }
        else
            if (CanBeClosed)
            {
                // This runs only while CanBeClosed holds, so after OnGameOver a press only plays
                // the click sound.
                GameController.Instance().PauseGame(false);
                ScreenController.Instance().ShowPauseScreen(false);
            }
    }

    public void OnMainMenu()
    {
        SoundController.PlayButtonClick();

        ScreenController.Instance().ShowDialogScreen(true,
                                                     I18n.GetString("ui.dialog.confirm_to_menu"),
                                                     I18n.GetString("ui.dialog.yes"),
                                                     I18n.GetString("ui.dialog.no"),
                                                     () =>
                                                         {
                                                             // The game is unpaused, then the menu is loaded and
                                                             // marked as not started; the No action only hides
                                                             // the dialog.
                                                             GameController.canShowAds = true;
                                                             GameController.Instance().PauseGame(false);
                                                             GameController.LoadMainMenu();
                                                             GameController.IsGameStarted = false;
                                                             GameAnalytics.LogOnGameOverExit();
                                                             ScreenController.Instance().HideDialogScreen();
                                                         },
                                                     () => { ScreenController.Instance().HideDialogScreen(); }
                                                     );
    }

    public void OnAds()
    {
        SoundController.PlayButtonClick();
        AdsController.ShowRewardedAds();
        GameAnalytics.LogOnAds(GameAnalytics.Location.PauseScreen);
    }

    public void OpenFacebook()
    {
        SoundController.PlayButtonClick();
        GameController.OpenFacebook();
        GameAnalytics.LogOnFacebook(GameAnalytics.Location.PauseScreen);
    }

    public void OpenTwitter()
    {
        SoundController.PlayButtonClick();
        GameController.OpenTwitter();
        GameAnalytics.LogOnTwitter(GameAnalytics.Location.PauseScreen);
    }

    public void OpenYoutube()
    {
        SoundController.PlayButtonClick();
        GameController.OpenYoutube();
        GameAnalytics.LogOnYoutube(GameAnalytics.Location.PauseScreen);
    }

    public void OnShowHint()
    {
        SoundController.PlayButtonClick();
        // Flips the account-wide hint flag, then redraws the icon to match the new value.
        Account.IsHintEnabled = !Account.IsHintEnabled;
        UpdateShowHintIcon();
    }

    private void UpdateShowHintIcon()
    {
        showHintIcon.enabled = Account.IsHintEnabled;
    }

    public void OnGameOver()
    {
        // Puts the HUD into its pause mode and locks the menu open, which also disables the pause
        // button.
        HUD.Instance().EnableHUDForPause(true);
        CanBeClosed = false;
    }

    public void OnRestart()
    {
        SoundController.PlayButtonClick();

        ScreenController.Instance().ShowDialogScreen(true,
                                                     I18n.GetString("ui.dialog.confirm_restart"),
                                                     I18n.GetString("ui.dialog.yes"),
                                                     I18n.GetString("ui.dialog.no"),
                                                     () =>
                                                         {
                                                             // This follows the main-menu confirm but loads level
                                                             // 1 and leaves GameController.IsGameStarted
                                                             // unchanged.
                                                             GameController.canShowAds = true;
                                                             GameController.Instance().PauseGame(false);
                                                             GameController.LoadLevel(1);
                                                             GameAnalytics.LogOnGameOverExit();
                                                             ScreenController.Instance().HideDialogScreen();
                                                         },
                                                     () => { ScreenController.Instance().HideDialogScreen(); }
                                                     );
    }

    public void OnSettings()
    {
        SoundController.PlayButtonClick();

        // Unlike OnClose, this has no null check, so settingsScreen must be assigned.
        settingsScreen.SetActive(true);
    }
}
