/*
 * Runs the main menu. It loops a random shake on the background and girl tweens and opens the new
 * game, shop and settings panels. Escape closes the open panel before offering to quit. Chapter
 * buttons reflect saved progress and the purchase unlock. The same component enters and leaves
 * shop mode when the player raises OnStartShopping: input is locked, the player and camera go to
 * fixed poses, and the HUD is hidden. StartNewChapter hands control to the level and deactivates
 * the menu.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;

public class MainScreen : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives scene reloads. The first Start only sets it, and each later Start
    /// shows the unlock window when ads are enabled.
    /// </summary>
    static bool isFirstStart = false;
    private Vector2 initialBackgroundPos;
    private Vector2 initialGirlPos;
    public GameObject shopMarker;
    public Transform shopPlayerPosition, shopCameraPosition;
    public float shakeIntensity;
    public TweenPosition background, girl;
    public UIButton continueButton, newGameButton, achievementsButton, customizeButton, settingsButton;
    public UILabel coinsLabel;
    public UISprite[] chapterCheckMarks;
    public GameObject newGamePanel, shopPanel, settingsScreen;
    public TweenAlpha[] previewFrames;
    public UILabel buyUnlockGameLabel;
    public GameObject buyUnlockGamePanel;
    public GameObject buyUnlockWindow;
    MirrorCamera mirrorCam;
    private GameObject hud;
    private PlayerController player;

    void Awake()
    {
        // Resets timeScale, because PauseGame may have stopped time before returning to the menu.
        Time.timeScale = 1;
        // Rest positions are captured before the first tween, so every shake offset is measured
        // from the same origin.
        initialBackgroundPos = new Vector2(this.background.transform.localPosition.x, this.background.transform.localPosition.y);
        initialGirlPos = new Vector2(this.girl.transform.localPosition.x, this.girl.transform.localPosition.y);

        OnBackgroundTweenFinished();
    }

    /// <summary>
    /// Looks up the player in a deferred call rather than immediately. The continue button is
    /// greyed out to half alpha and disabled until at least one level is passed.
    /// </summary>
    void Start()
    {
        if (!isFirstStart)
        {
            isFirstStart = true;
        }
        else
        {
            if (Account.IsAdsEnabled)
            {
                SetActiveBuyUnlockWindow(true);
            }
        }

        mirrorCam = GameObject.Find("MirrorCamera").GetComponent<MirrorCamera>();

        ScreenController.Instance().OnEscapePressed += this.OnEscapePressed;

        if (Account.LevelsPassed < 1)
        {
            this.continueButton.enabled = false;
            this.continueButton.GetComponent<UISprite>().alpha = .5f;
        }

        // Fills the coins label now, then follows later changes. The subscription is removed in
        // OnDestroy.
        this.OnCoinsChanged(Account.Coins);
        Account.OnCoinsChanged += this.OnCoinsChanged;

        this.StartCoroutine(Actions.DelayCall(() =>
            {
                this.player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
                this.player.OnStartShopping += OnStartShopping;
            }, 0));

        //google play services
        if (!PlayGameServices.isSignedIn())
        {
            //log in only after exiting the game. otherwise authentication is showed imediately (not silent)
            if (Account.IsNewGame || Account.IsLoginGPGS)
            {
                PlayGameServices.attemptSilentAuthentication();
            }
        }

        //needed to init and show already bought items
        IAPAndroid.Instance();
        IAPAndroid.OnBoughtGameUnlock += IAPAndroid_OnBoughtGameUnlock;

        //move continue button into new game position, to eliminate new game button
        continueButton.GetComponent<UIWidget>().topAnchor.absolute = newGameButton.GetComponent<UIWidget>().topAnchor.absolute;
        // Continue copies the new game anchors before those are overwritten with the customize
        // slot, so the order of these lines matters.
        continueButton.GetComponent<UIWidget>().bottomAnchor.absolute = newGameButton.GetComponent<UIWidget>().bottomAnchor.absolute;
        newGameButton.GetComponent<UIWidget>().topAnchor.absolute = customizeButton.GetComponent<UIWidget>().topAnchor.absolute;
        newGameButton.GetComponent<UIWidget>().bottomAnchor.absolute = customizeButton.GetComponent<UIWidget>().bottomAnchor.absolute;

        Debug.Log("GameController.IsGameStarted=" + GameController.IsGameStarted);
        // When a game is already started, the deferred ContinueGame skips the menu straight into
        // the level.
        if (GameController.IsGameStarted)
        {
            StartCoroutine(Actions.DelayCall(() =>
                {
                    ContinueGame();
                }, 0));
        }

        if (Application.systemLanguage == SystemLanguage.French && Account.IsNewGame)
        {
            // One callback only hides the dialog. The other hides it, opens settings and scrolls
            // the settings list to its end with value 1.
            ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.settingsscreen.visualsettings.keyboard"), I18n.GetString("ui.dialog.yes"), I18n.GetString("ui.dialog.no"), ScreenController.Instance().HideDialogScreen, () =>
            {
                ScreenController.Instance().HideDialogScreen();
                this.OnSettings();
                this.settingsScreen.transform.Find("Scroll Bar").GetComponent<UIScrollBar>().value = 1f;
            }, DialogScreen.WindowButtonNumber.two);
        }

        buyUnlockGameLabel.text = string.Format(I18n.GetString("ui.mainmenu.buy_unlock_game"), " ");
    }

    /// <summary>
    /// The FancyCamera is disabled so the camera stays at the fixed shop pose instead of following
    /// the player. The HUD object is stored here because StopShopping reactivates it.
    /// </summary>
    void OnStartShopping()
    {
        this.player.IsInputEnabled = false;
        this.shopPanel.SetActive(true);
        this.shopMarker.SetActive(false);
        this.player.transform.position = this.shopPlayerPosition.position;
        this.player.transform.rotation = this.shopPlayerPosition.rotation;
        this.player.anim.SetBool(HashIDs.Instance().IsTigerIdle, true);
        this.player.anim.SetFloat(HashIDs.Instance().speedFloat, 0);
        this.player.anim.Play(HashIDs.Instance().idle3);
        Camera.main.GetComponent<FancyCamera>().enabled = false;
        Camera.main.transform.position = shopCameraPosition.position;
        Camera.main.transform.rotation = shopCameraPosition.rotation;


        GameController.ShowCursor(true);
        this.mirrorCam.transform.rotation = Quaternion.Euler(0, -90f, 0);
        this.mirrorCam.GetComponent<MirrorCamera>().enabled = false;



        hud = HUD.Instance().gameObject;
        hud.SetActive(false);
    }

    public void StopShopping()
    {
        SoundController.PlayButtonClick();
        // opened from the menu (Customize): back to the menu as it was
        if (gameObject.activeSelf) { this.shopPanel.SetActive(false); return; }
        // The in-game path undoes OnStartShopping and depends on hud set there. The player's
        // position is not restored.
        Camera.main.GetComponent<FancyCamera>().enabled = true;
        this.shopMarker.SetActive(true);
        this.player.IsInputEnabled = true;
        this.shopPanel.SetActive(false);
        this.player.anim.SetBool(HashIDs.Instance().IsTigerIdle, false);
        GameController.ShowCursor(false);
        this.mirrorCam.GetComponent<MirrorCamera>().enabled = true;
        hud.SetActive(true);
    }

    void OnDestroy()
    {
        Account.OnCoinsChanged -= this.OnCoinsChanged;
        IAPAndroid.OnBoughtGameUnlock -= IAPAndroid_OnBoughtGameUnlock;
    }

    void OnCoinsChanged(int value)
    {
        this.coinsLabel.text = value.ToString();
    }

    /// <summary>
    /// Closes the topmost layer, checking settings first, then new game, then the shop. The exit
    /// confirmation appears only when none is open.
    /// </summary>
    private void OnEscapePressed()
    {
        if (settingsScreen.activeSelf)
        {
            settingsScreen.SetActive(false);
            return;
        }

        if (newGamePanel.activeSelf)
        {
            newGamePanel.SetActive(false);
            return;
        }

        if (shopPanel.activeSelf)
        {
            StopShopping();
            return;
        }

        ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.dialog.exit_game"), I18n.GetString("ui.dialog.yes"), I18n.GetString("ui.dialog.no"), () =>
            {
                Application.Quit();
            }, ScreenController.Instance().HideDialogScreen, DialogScreen.WindowButtonNumber.two);
    }

    /// <summary>
    /// Toggles the panel and swaps the button's normal and pressed sprites, so two calls leave both
    /// as they were. Chapter marks are rebuilt only on opening.
    /// </summary>
    public void OnNewGame()
    {
        SoundController.PlayButtonClick();
        shopPanel.SetActive(false);
        var active = newGamePanel.active;
        this.newGamePanel.SetActive(!active);
        var tempSprite = newGameButton.normalSprite;
        newGameButton.normalSprite = newGameButton.pressedSprite;
        newGameButton.pressedSprite = tempSprite;

        if (!active)
        {
            for (int i = 0; i < this.chapterCheckMarks.Length; ++i)
            {
                var mark = this.chapterCheckMarks[i];
                // Indexes are zero-based. With two levels passed, marks 0 and 1 are checked and
                // buttons 0 to 2 are enabled. With ads enabled, marks from index 5 are hidden.
                var passed = i < Account.LevelsPassed;
                var enabled = i < Account.LevelsPassed + 1;
                mark.enabled = passed;
                if (Account.IsAdsEnabled && i >= 5)
                {
                    mark.transform.parent.gameObject.SetActive(false);
                    // The unlock panel is set on every pass, so the last mark decides its final
                    // state.
                    buyUnlockGamePanel.SetActive(true);
                }
                else
                {
                    buyUnlockGamePanel.SetActive(false);
                    mark.transform.parent.gameObject.SetActive(true);
                    var button = mark.parent.GetComponent<UIButton>();
                    button.enabled = enabled;
                    button.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
                }
            }
        }
    }

    public void OnCustomize()
    {
        SoundController.PlayButtonClick();

        newGamePanel.SetActive(false);
        var active = shopPanel.active;
        this.shopPanel.SetActive(!active);
    }

    /// <summary>
    /// A chapterIndex of 0 means the call came from a chapter button, whose name holds the number;
    /// a button named 3 starts chapter 3.
    /// </summary>
    public void StartNewChapter(int chapterIndex = 0)
    {
        SoundController.PlayButtonClick();

        //take chapter index from buttons
        if (chapterIndex == 0)
        {
            chapterIndex = 1;
            int.TryParse(UIButton.current.name, out chapterIndex);

            //if not next chapter - reset witnesses
            if (chapterIndex != Account.LevelsPassed + 1)
            {
                Debug.Log(string.Format("Reset witness list with {0} ids", Account.WitnessIds.Count));
                Account.WitnessIds = new List<int>();
                Account.Save();
            }
        }

        GameController.LevelIndex = chapterIndex;
        GameController.Instance().isGameInProgress = true;
        GameObject.FindWithTag("Quests").GetComponent<InitLevel0>().StartChapter();
        // The escape handler is removed before the menu deactivates, so escape no longer reaches
        // the menu during play.
        ScreenController.Instance().OnEscapePressed -= this.OnEscapePressed;
        this.gameObject.SetActive(false);
    }

    public void ContinueGame()
    {
        SoundController.PlayButtonClick();
        // A LevelToContinue of 0 goes through the chapter-button branch of StartNewChapter.
        StartNewChapter(GameController.LevelToContinue);
    }

    public void OnExit()
    {
        SoundController.PlayButtonClick();
        // Runs through the escape logic, so an open panel is closed before the quit dialog
        // appears.
        this.OnEscapePressed();
    }

    /// <summary>
    /// Picks one random offset in the unit circle for both layers. The girl moves at half
    /// intensity, which gives a parallax effect.
    /// </summary>
    public void OnBackgroundTweenFinished()
    {
        var offset = UnityEngine.Random.insideUnitCircle;
        UpdateTween(this.background, this.initialBackgroundPos, offset, this.shakeIntensity);
        UpdateTween(this.girl, this.initialGirlPos, offset, this.shakeIntensity * 0.5f);
    }

    /// <summary>
    /// Starts from the previous target, so the motion continues from where it ended. For example,
    /// intensity 10 and offset (0.3, -0.5) aim at rest + (3, -5). Vector2 arguments convert with z
    /// set to 0.
    /// </summary>
    public static void UpdateTween(TweenPosition t, Vector3 initialPos, Vector3 offset, float intensity)
    {
        t.from = t.to;
        t.to = initialPos + offset * intensity;
        t.ResetToBeginning();
        t.PlayForward();
    }

    public void OpenFacebook()
    {
        SoundController.PlayButtonClick();
        GameController.OpenFacebook();
        GameAnalytics.LogOnFacebook(GameAnalytics.Location.MainMenu);
    }

    public void OpenTwitter()
    {
        SoundController.PlayButtonClick();
        GameController.OpenTwitter();
        GameAnalytics.LogOnTwitter(GameAnalytics.Location.MainMenu);
    }

    public void OpenYoutube()
    {
        SoundController.PlayButtonClick();
        GameController.OpenYoutube();
        GameAnalytics.LogOnYoutube(GameAnalytics.Location.MainMenu);
    }

    public void OnSettings()
    {
        SoundController.PlayButtonClick();
        this.settingsScreen.SetActive(true);
    }

    public void OnAds()
    {
        SoundController.PlayButtonClick();
        this.newGamePanel.SetActive(false);
        this.shopPanel.SetActive(false);
        AdsController.ShowRewardedAds();
        GameAnalytics.LogOnAds(GameAnalytics.Location.MainMenu);
    }

    /// <summary>
    /// When not signed in, this starts authentication instead of showing achievements.
    /// </summary>
    public void OnAchievements()
    {
        SoundController.PlayButtonClick();
        if (PlayGameServices.isSignedIn())
        {
            PlayGameServices.showAchievements();
        }
        else
        {
            PlayGameServices.authenticate();
        }
    }

    public void OnSendBugReport()
    {
        SoundController.PlayButtonClick();
        Application.OpenURL("mailto:contact@studio.example");
    }

    /// <summary>
    /// Jumps every enabled preview tween to its end state.
    /// </summary>
    public void NextPreviewFrame()
    {
        foreach (TweenAlpha frame in previewFrames)
        {
            if (frame.enabled)
            {
                frame.tweenFactor = 1;
            }
        }
    }

    public void BuyUnlockChapters()
    {
        IAPAndroid.BuyIAP(IAPAndroid.SKUS[3]);
    }

    void IAPAndroid_OnBoughtGameUnlock()
    {
        // With the unlock window open, it is closed and the new game panel opened. Otherwise, two
        // toggles leave the panel as it was, and if it was open the second call rebuilds the
        // chapter marks.
        if (buyUnlockWindow.activeSelf)
        {
            HideActiveBuyUnlockWindow();
            OnNewGame();
        }
        else
        {
            OnNewGame();
            OnNewGame();
        }
        ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.mainmenu.buy_unlock_game_message"), I18n.GetString("ui.dialog.ok"), null, () =>
            {
                ScreenController.Instance().HideDialogScreen();
            }, null, DialogScreen.WindowButtonNumber.one);
    }

    public void SetActiveBuyUnlockWindow(bool value)
    {
        buyUnlockWindow.SetActive(value);
    }

    public void HideActiveBuyUnlockWindow()
    {
        SetActiveBuyUnlockWindow(false);
    }
}
