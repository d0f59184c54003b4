/*
 * Settings menu that edits the player's options in Account: sound, music, mouse sensitivity,
 * language, camera style, visual quality, FPS lock, Google Play Games sign-in and key bindings.
 * OnEnable loads the current values into the widgets, and UpdateButtonsState refreshes the
 * checkboxes and popup lists. Most handlers write straight to Account, but the chosen language is
 * held in selectedLang and only applied by OnClose, which also saves. Rebinding a key shows a
 * dialog and starts ReadKeyRoutine, which waits for OnGUI to record a key or mouse button in
 * lastKey.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class SettingsScreen : MonoBehaviour
{
    public GameObject musicButton;
    public GameObject gpgsButton;

    public UILabel languageLabel;
    public UIPopupList languageList;

    public UILabel cameraStyleLabel;
    public UIPopupList cameraStyleList;

    public UIPopupList visualSettingsList;
    public UILabel visualSettingsLabel;

    public GameObject lockFpsButton;


    public UIScrollBar volume;
    public UIScrollBar musicVolume;
    public UIScrollBar mouseSensitivity;

    public UILabel volumeLabel;
    public UILabel musicVolumeLabel;
    public UILabel mouseSensitivityLabel;

    public UILabel keyForward;
    public UILabel keyBack;
    public UILabel keyLeft;
    public UILabel keyRight;
    public UILabel keyRun;
    public UILabel keySwitchWeapon;
    public UILabel keyUse;
    public UILabel keyAttack;
    public UILabel keyCamDist;

    private List<string> camStyles = new List<string>();
    private List<string> visSettings = new List<string>();
    /// <summary>
    /// Language picked in the list but not applied yet; OnClose compares it with Account.Language
    /// to decide whether to switch.
    /// </summary>
    private SystemLanguage selectedLang;
    /// <summary>
    /// Visual setting captured when the screen opened, so OnClose can tell whether it changed and
    /// show the notice.
    /// </summary>
    private Account.VisualSettings prevVisSettings;

    /// <summary>
    /// Handle of the running key-read coroutine, kept so that a new rebind request or the dialog's
    /// close button can stop it.
    /// </summary>
    private Coroutine readKey;
    /// <summary>
    /// Written by OnGUI and polled by ReadKeyRoutine.
    /// </summary>
    KeyCode lastKey;

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so the Play Games events refresh the sign-in
        // checkbox only while this screen is active.
        Prime31.GPGManager.authenticationFailedEvent += GPGManager_authenticationFailedEvent;
        Prime31.GPGManager.authenticationSucceededEvent += GPGManager_authenticationSucceededEvent;
        Prime31.GPGManager.userSignedOutEvent += GPGManager_userSignedOutEvent;

        // Resets the scroll content's position and size and scrolls back to the top each time the
        // screen opens.
        var scrollWindow = transform.Find("ScrollView/ScrollBgCollider").gameObject;
        scrollWindow.transform.localPosition = new Vector3(0, 550, 0);

        var cmp = scrollWindow.GetComponent<UIWidget>();
        cmp.SetDimensions(1282, 1500);

        var scrollView = scrollWindow.transform.parent.GetComponent<UIScrollView>();


        scrollView.verticalScrollBar.value = 0;

        selectedLang = Account.Language;
        UpdateButtonsState();

        volume.value = Account.Volume;
        musicVolume.value = Account.MusicVolume;
        // Sensitivity is stored on a 0–15 scale while the scrollbar runs 0–1, so a stored 7.5
        // shows as 0.5; OnMouseSensitivityChanged multiplies by 15 again.
        mouseSensitivity.value = Account.MouseSensivity / 15f;

        prevVisSettings = Account.Visual_Settings;

        keyForward.text = Account.GetKeyForward().ToString();
        keyBack.text = Account.GetKeyBack().ToString();
        keyLeft.text = Account.GetKeyLeft().ToString();
        keyRight.text = Account.GetKeyRight().ToString();
        keyRun.text = Account.GetKeyRun().ToString();
        keySwitchWeapon.text = Account.GetKeySwitchWeapon().ToString();
        keyUse.text = Account.GetKeyUse().ToString();
        keyAttack.text = Account.GetKeyAttack().ToString();
        keyCamDist.text = Account.GetKeyCamDist().ToString();
    }

    void OnDisable()
    {
        Prime31.GPGManager.authenticationFailedEvent -= GPGManager_authenticationFailedEvent;
        Prime31.GPGManager.authenticationSucceededEvent -= GPGManager_authenticationSucceededEvent;
        Prime31.GPGManager.userSignedOutEvent -= GPGManager_userSignedOutEvent;
    }

    public void OnClose()
    {
        SoundController.PlayButtonClick();

        gameObject.SetActive(false);

        if (selectedLang != Account.Language)
        {
            // On the level with index 0 the level is reloaded so the new language takes effect at
            // once. Elsewhere the language is stored and a one-button notice is shown instead.
            if (GameController.LevelIndex == 0)
            {
                Account.Language = selectedLang;
                I18n.LoadSecondLanguage();
                GameController.LoadLevel(GameController.LevelIndex);
            }
            else
            {
                Account.Language = selectedLang;
                I18n.LoadSecondLanguage();

                ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.settingsscreen.controls.somesettingsapply"),
                                                             I18n.GetString("ui.dialog.ok"), string.Empty,
                                                             () => ScreenController.Instance().HideDialogScreen(), null, DialogScreen.WindowButtonNumber.one);
            }
        }

        // Visual settings were already written to Account when picked; this only tells the player,
        // comparing with the value captured in OnEnable.
        if (prevVisSettings != Account.Visual_Settings)
        {
            ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.settingsscreen.controls.somesettingsapply"),
                                                         I18n.GetString("ui.dialog.ok"), string.Empty,
                                                         () => ScreenController.Instance().HideDialogScreen(), null, DialogScreen.WindowButtonNumber.one);
        }

        // Saves every change made on this screen, including the ones the handlers wrote directly
        // to Account.
        Account.Save();
    }

    public void OnMusic()
    {
        Account.IsMusicEnabled = !Account.IsMusicEnabled;
        UpdateButtonsState();
    }

    public void OnFps()
    {
        Account.IsFpsLocked = !Account.IsFpsLocked;
        UpdateButtonsState();
    }

    public void OnVolumeChanged()
    {
        Account.Volume = volume.value;
        volumeLabel.text = Account.Volume.ToString();
    }

    public void OnMusicVolumeChanged()
    {
        Account.MusicVolume = musicVolume.value;
        musicVolumeLabel.text = Account.MusicVolume.ToString();
    }

    public void OnMouseSensitivityChanged()
    {
        Account.MouseSensivity = mouseSensitivity.value * 15;
        // The label shows the value rounded up: a scrollbar at 0.41 gives 6.15, shown as 7.
        mouseSensitivityLabel.text = Mathf.Ceil(Account.MouseSensivity).ToString();
    }

    public void OnGPGS()
    {
        // After signing out, the checkbox is refreshed now and once more after one second. Signing
        // in instead relies on the success or failure events to refresh it.
        if (Prime31.PlayGameServices.isSignedIn())
        {
            Prime31.PlayGameServices.signOut();
            UpdateButtonsState();

            StartCoroutine(Actions.DelayCall(() => { UpdateButtonsState(); }, 1f));
        }
        else
        {
            Prime31.PlayGameServices.authenticate();
        }
    }

    void GPGManager_authenticationSucceededEvent(string obj)
    {
        Debug.Log("GPGManager_authenticationSucceededEvent=" + obj);
        UpdateButtonsState();
    }

    void GPGManager_authenticationFailedEvent(string obj)
    {
        Debug.Log("GPGManager_authenticationFailedEvent=" + obj);
        UpdateButtonsState();
    }

    void GPGManager_userSignedOutEvent()
    {
        Debug.Log("GPGManager_userSignedOutEvent=");
        UpdateButtonsState();
    }

    private void UpdateButtonsState()
    {
        // checkbox2 marks an option as on and checkbox1 as off.
        musicButton.GetComponent<UIButton>().normalSprite = Account.IsMusicEnabled ? "checkbox2" : "checkbox1";
        lockFpsButton.GetComponent<UIButton>().normalSprite = Account.IsFpsLocked ? "checkbox2" : "checkbox1";
        gpgsButton.GetComponent<UIButton>().normalSprite = Prime31.PlayGameServices.isSignedIn() ? "checkbox2" : "checkbox1";

        languageLabel.text = selectedLang.ToString();

        // The language list holds enum names rather than localized text, so OnLanguageListChanged
        // can parse the chosen item back into a SystemLanguage.
        var langs = new List<string>();
        foreach (SystemLanguage lang in I18n.allowedLanguages)
        {
            langs.Add(lang.ToString());
        }

        languageList.items = langs;
        languageList.value = selectedLang.ToString();


        // Camera-style and visual-setting items are localized strings. Their order here (rpg then
        // action, low then high) is what the change handlers turn into the enum value, by
        // position.
        camStyles = new List<string>();
        camStyles.Add(I18n.GetString(string.Format("ui.settingsscreen.camerastyle.{0}", Account.CameraStyle.rpg)));
        camStyles.Add(I18n.GetString(string.Format("ui.settingsscreen.camerastyle.{0}", Account.CameraStyle.action)));
        cameraStyleList.items = camStyles;
        cameraStyleList.value = I18n.GetString(string.Format("ui.settingsscreen.camerastyle.{0}", Account.Camera_Style));


        visSettings = new List<string>();
        visSettings.Add(I18n.GetString(string.Format("ui.settingsscreen.visualsettings.{0}", Account.VisualSettings.low)));
        visSettings.Add(I18n.GetString(string.Format("ui.settingsscreen.visualsettings.{0}", Account.VisualSettings.high)));
        visualSettingsList.items = visSettings;
        visualSettingsList.value = I18n.GetString(string.Format("ui.settingsscreen.visualsettings.{0}", Account.Visual_Settings));
    }

    public void OnLanguageListChanged(string selectedItem)
    {
        string langString = languageList.value;
        // Enum.Parse throws if the list value is not a SystemLanguage name.
        selectedLang = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), langString);
        languageLabel.text = selectedLang.ToString();
    }

    public void OnCameraStyleChanged(string selectedItem)
    {
        string stString = cameraStyleList.value;
        // The item's position in camStyles is cast to the enum, so index 0 becomes enum value 0,
        // and a value not found in the list gives -1.
        Account.Camera_Style = (Account.CameraStyle)camStyles.IndexOf(stString);
        cameraStyleLabel.text = I18n.GetString(string.Format("ui.settingsscreen.camerastyle.{0}", Account.Camera_Style));
    }

    public void OnVisualSettingsChanged(string selectedItem)
    {
        string visString = visualSettingsList.value;
        // Uses the same position-to-enum mapping as the camera style, this time against
        // visSettings.
        Account.Visual_Settings = (Account.VisualSettings)visSettings.IndexOf(visString);
        visualSettingsLabel.text = I18n.GetString(string.Format("ui.settingsscreen.visualsettings.{0}", Account.Visual_Settings));
    }


    public void FixPopupListColliders()
    {
        // Runs after a zero-second delay, then sets every BoxCollider under the parent to
        // non-trigger.
        StartCoroutine(Actions.DelayCall(() =>
                                             {
                                                 var cllds = transform.parent.GetComponentsInChildren<BoxCollider>();
                                                 foreach (var cldr in cllds)
                                                 {
                                                     cldr.isTrigger = false;
                                                 }
                                             }, 0f));
    }

    public void SetButtonForward()
    {
        ShowKeyMessage(Account.SetKeyForward, keyForward);
    }

    public void SetButtonBack()
    {
        ShowKeyMessage(Account.SetKeyBack, keyBack);
    }

    public void SetButtonLeft()
    {
        ShowKeyMessage(Account.SetKeyLeft, keyLeft);
    }

    public void SetButtonRight()
    {
        ShowKeyMessage(Account.SetKeyRight, keyRight);
    }

    public void SetButtonRun()
    {
        ShowKeyMessage(Account.SetKeyRun, keyRun);
    }

    public void SetButtonSwitchWeapon()
    {
        ShowKeyMessage(Account.SetKeySwitchWeapon, keySwitchWeapon);
    }

    public void SetButtonUse()
    {
        ShowKeyMessage(Account.SetKeyUse, keyUse);
    }

    public void SetButtonAttack()
    {
        ShowKeyMessage(Account.SetKeyAttack, keyAttack);
    }

    public void SetButtonCamDist()
    {
        ShowKeyMessage(Account.SetKeyCamDist, keyCamDist);
    }

    /// <summary>
    /// Shows a one-button prompt whose button stops reading and closes the prompt, stops any read
    /// already running, and starts a new one. The setter a receives the key, and label displays it.
    /// </summary>
    private void ShowKeyMessage(System.Action<KeyCode> a, UILabel label)
    {
        ScreenController.Instance()
                        .ShowDialogScreen(true,
                                          I18n.GetString("ui.settingsscreen.controls.enterKey"),
                                          I18n.GetString("ui.settingsscreen.controls.close"),
                                          string.Empty,
                                          () =>
                                              {
                                                  StopReadKey();
                                                  ScreenController.Instance().HideDialogScreen();
                                              }, null, DialogScreen.WindowButtonNumber.one);
        StopReadKey();
        readKey = StartCoroutine(ReadKeyRoutine(a, label));
    }

    private void StopReadKey()
    {
        if (readKey != null)
        {
            StopCoroutine(readKey);
            readKey = null;
        }
    }

    private IEnumerator ReadKeyRoutine(System.Action<KeyCode> a, UILabel label)
    {
        bool canUpdate = true;

        // Cleared so that a key pressed before the prompt opened is not taken as the answer.
        lastKey = KeyCode.None;
        while (canUpdate)
        {
            // Checks once per frame, after that frame's GUI pass.
            yield return new WaitForEndOfFrame();

            // Escape is never accepted as a binding, so pressing it keeps the routine waiting.
            if (lastKey != KeyCode.None &&
                lastKey != KeyCode.Escape)
            {
                canUpdate = false;

                // Applies the binding, shows it and closes the prompt; the loop then ends.
                a(lastKey);
                label.text = lastKey.ToString();

                ScreenController.Instance().HideDialogScreen();
            }
        }
    }

    void OnGUI()
    {
        if (Event.current != null)
        {
            if (Event.current.isKey)
            {
                lastKey = Event.current.keyCode;
            }

            // A key pressed while Shift is held is recorded as LeftShift, so either Shift key
            // binds as LeftShift.
            if (Event.current.shift) lastKey = KeyCode.LeftShift;
        }
        // Mouse buttons 0 to 5 map by name to KeyCode.Mouse0 through Mouse5. Because they are
        // checked last, a mouse release in the same call wins over a keyboard key.
        for (int i = 0; i < 6; i++)
        {
            if (Input.GetMouseButtonUp(i))
            {
                lastKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), "Mouse" + i);
            }
        }
    }
}
