// Host: the home scene's main menu (MainScreen), its chapter panel and unlock window, the shop panel
// (ShopScreen) and the settings screen (SettingsScreen, shared with the pause screen).
using System.Collections.Generic;
using UnityEngine;

public static partial class Ui
{
    /// <summary>
    /// Builds the home menu under the root and stores its parts in MainScreen fields. The shop is
    /// built as a sibling under the root. Three world objects are fetched by name at the end, so
    /// the home world must already exist.
    /// </summary>
    static GameObject BuildMainMenu(Transform root, GameObject settings)
    {
        GameObject go = Node("MainMenu", root);
        go.AddComponent<UIPanel>();
        MainScreen ms = go.AddComponent<MainScreen>();
        Transform t = go.transform;
        ms.shakeIntensity = 10f;
        ms.settingsScreen = settings;

        // animated background and girl (the tween's end re-aims both: OnBackgroundTweenFinished)
        UITexture bg = Texture("Background", t, 1920, 1080);
        // Both position tweens run from the start over 3 s; only the background's onFinished is
        // hooked.
        ms.background = Tween<TweenPosition>(bg.gameObject, 3f, true);
        ms.background.onFinished.Add(new EventDelegate(ms, "OnBackgroundTweenFinished"));
        UITexture girl = Texture("Girl", t, 600, 1000);
        girl.transform.localPosition = new Vector3(400, 0, 0);
        ms.girl = Tween<TweenPosition>(girl.gameObject, 3f, true);

        Label("TitleLabel", t, "School Stealth", "ui.mainmenu.title").transform.localPosition = new Vector3(-500, 420, 0);
        UISprite coins = Sprite("Coins", t, "coin");
        coins.transform.localPosition = new Vector3(800, 480, 0);
        // The coin count is a child of the coin sprite, so it moves with it.
        ms.coinsLabel = Label("CoinsLabel", coins.transform, "0");

        // menu column; Start() moves Continue onto New Game's anchor and New Game onto Customize's
        ms.continueButton = Button("ContinueButton", t, ms, "ContinueGame", "ui.mainmenu.continue", "Continue");
        ms.newGameButton = Button("NewGameButton", t, ms, "OnNewGame", "ui.mainmenu.new_game", "New game");
        ms.customizeButton = Button("CustomizeButton", t, ms, "OnCustomize", "ui.mainmenu.customize", "Customize");
        ms.settingsButton = Button("SettingsButton", t, ms, "OnSettings", "ui.mainmenu.settings", "Settings");
        ms.achievementsButton = Button("AchievementsButton", t, ms, "OnAchievements", "ui.mainmenu.achievements", "Achievements");
        // Slot i sits at y = 200 - 100i with anchors 40 above and below it. CustomizeButton, at i
        // = 2, sits at y 0 with top 40 and bottom -40.
        UIButton[] column = { ms.continueButton, ms.newGameButton, ms.customizeButton, ms.settingsButton, ms.achievementsButton };
        for (int i = 0; i < column.Length; i++)
        {
            column[i].transform.localPosition = new Vector3(-600, 200 - i * 100, 0);
            UIWidget w = column[i].GetComponent<UIWidget>();
            w.topAnchor.absolute = 240 - i * 100;
            w.bottomAnchor.absolute = 160 - i * 100;
        }
        // These buttons have no MainScreen field; they act only through their onClick methods.
        Button("AdsButton", t, ms, "OnAds", "ui.mainmenu.ads", "Watch ad");
        Button("BugReportButton", t, ms, "OnSendBugReport", "ui.mainmenu.bug_report", "Report a bug");
        Button("FacebookButton", t, ms, "OpenFacebook", null, "Facebook");
        Button("TwitterButton", t, ms, "OpenTwitter", null, "Twitter");
        Button("YoutubeButton", t, ms, "OpenYoutube", null, "YouTube");
        Button("ExitButton", t, ms, "OnExit", "ui.mainmenu.exit", "Exit");

        // preview frames (story pictures); the button jumps each running fade to its end
        GameObject preview = Node("Preview", t, 500, -300);
        // Three frames, each fading alpha from 1 to 0 over 4 s and running from the start.
        ms.previewFrames = new TweenAlpha[3];
        for (int i = 0; i < 3; i++)
            ms.previewFrames[i] = Fade(Texture("PreviewFrame" + (i + 1), preview.transform, 320, 180).gameObject, 1f, 0f, 4f, true);
        // It lives inside Preview, so its path ends in "Preview/NextPreviewButton".
        Button("NextPreviewButton", preview.transform, ms, "NextPreviewFrame");

        // chapter select: buttons named "1".."9" (StartNewChapter parses UIButton.current.name)
        GameObject chapters = Node("ChapterPanel", t, 0, 0, false);
        ms.newGamePanel = chapters;
        Label("ChapterTitle", chapters.transform, "Chapters", "ui.mainmenu.chapters");
        // One check mark per chapter, where index 0 is chapter 1.
        ms.chapterCheckMarks = new UISprite[GameController.LEVELS_QUANTITY];
        for (int i = 0; i < GameController.LEVELS_QUANTITY; i++)
        {
            UIButton b = Button((i + 1).ToString(), chapters.transform, ms, "StartNewChapter");
            // Five per row, 200 apart. i = 6 (chapter 7) lands at x -200, y -50.
            b.transform.localPosition = new Vector3(-400 + (i % 5) * 200, 150 - (i / 5) * 200, 0);
            // Named "Label", so Look prints it as "label 7/Label".
            Label("Label", b.transform, "Chapter " + (i + 1), "ui.mainmenu.chapter" + (i + 1));
            ms.chapterCheckMarks[i] = Sprite("CheckMark", b.transform, "checkmark");
        }
        // Starts hidden inside the chapter panel; MainScreen gets the panel and its text label.
        GameObject unlockPanel = Node("BuyUnlockPanel", chapters.transform, 400, -200, false);
        ms.buyUnlockGamePanel = unlockPanel;
        ms.buyUnlockGameLabel = Label("BuyUnlockLabel", unlockPanel.transform, "");
        // This button and the unlock window's buy button both call BuyUnlockChapters.
        Button("BuyUnlockButton", unlockPanel.transform, ms, "BuyUnlockChapters", "ui.mainmenu.unlock", "Unlock");

        // "unlock the full game" window (shown from the second start while the free limit holds)
        GameObject window = Node("UnlockWindow", t, 0, 0, false);
        ms.buyUnlockWindow = window;
        Label("UnlockWindowText", window.transform, "", "ui.mainmenu.buy_unlock_game_window");
        Button("UnlockWindowBuyButton", window.transform, ms, "BuyUnlockChapters", "ui.mainmenu.unlock", "Unlock");
        Button("UnlockWindowCloseButton", window.transform, ms, "HideActiveBuyUnlockWindow", "ui.dialog.close", "Close");

        // shop: a sibling of the menu (the player opens it at home after the menu is gone)
        ms.shopPanel = BuildShop(root, ms);
        // These lookups need the home world, built first by the scene builder, to contain
        // marker_shop, ShopPlayerPosition and ShopCameraPosition.
        ms.shopMarker = SceneObject("marker_shop");
        ms.shopPlayerPosition = SceneObject("ShopPlayerPosition").transform;
        ms.shopCameraPosition = SceneObject("ShopCameraPosition").transform;
        return go;
    }

    /// <summary>
    /// Builds the inactive shop panel. ShopScreen gets its own UIPanel, the table widget and every
    /// part of the buy button, while closing goes through MainScreen.StopShopping.
    /// </summary>
    static GameObject BuildShop(Transform root, MainScreen ms)
    {
        GameObject go = Node("ShopPanel", root, false);
        ShopScreen shop = go.AddComponent<ShopScreen>();
        shop.shopPanel = go.AddComponent<UIPanel>();
        Transform t = go.transform;
        // The background also starts inactive.
        shop.shopBackground = Texture("ShopBackground", t, 1920, 1080, false).gameObject;
        Label("ShopTitle", t, "Shop", "ui.shop.title").transform.localPosition = new Vector3(0, 480, 0);

        GameObject view = Node("ShopScrollView", t, -300, 0);
        view.AddComponent<UIScrollView>();
        view.AddComponent<UIDragObject>();
        // ShopScreen gets this 1100 by 900 widget as its table. The BgTableCollider child below it
        // has the same size.
        shop.shopTableContainer = Widget("ShopTable", view.transform, 1100, 900);
        Widget("BgTableCollider", shop.shopTableContainer.transform, 1100, 900);

        shop.descriptionLabel = Label("ShopDescriptionLabel", t, "");
        shop.descriptionLabel.transform.localPosition = new Vector3(600, 200, 0);

        UIButton buy = Button("ShopBuyButton", t, shop, "OnBuy");
        buy.transform.localPosition = new Vector3(600, -300, 0);
        shop.buyButton = buy;
        // Three labels and two currency icons sit under the buy button, and ShopScreen keeps each
        // one.
        shop.buyButtonTitleLabel = Label("BuyTitleLabel", buy.transform, "");
        shop.buyButtonTitleCenterLabel = Label("BuyCenterLabel", buy.transform, "");
        shop.buyButtonPriceLabel = Label("BuyPriceLabel", buy.transform, "");
        shop.buyButtonRealMoneyIcon = Sprite("BuyRealMoneyIcon", buy.transform, "dollar");
        shop.buyButtonVirtualMoneyIcon = Sprite("BuyCoinIcon", buy.transform, "coin");

        // Close calls MainScreen, not ShopScreen.
        Button("ShopCloseButton", t, ms, "StopShopping", "ui.shop.close", "Close").transform.localPosition = new Vector3(850, 450, 0);
        return go;
    }

    // The settings screen: "Scroll Bar" and "ScrollView/ScrollBgCollider" are looked up by path.
    static GameObject BuildSettings(Transform root, string name)
    {
        // Built inactive; both scenes pass "SettingsScreen" as the name.
        GameObject go = Node(name, root, false);
        go.AddComponent<UIPanel>();
        SettingsScreen s = go.AddComponent<SettingsScreen>();
        Transform t = go.transform;
        Label("SettingsTitle", t, "Settings", "ui.settingsscreen.title").transform.localPosition = new Vector3(0, 480, 0);
        Button("SettingsCloseButton", t, s, "OnClose", "ui.settingsscreen.close", "Close").transform.localPosition = new Vector3(850, 450, 0);

        // This bar has no change handler. It becomes the scroll view's vertical bar, while every
        // setting row below is a child of ScrollView.
        UIScrollBar bar = ScrollBar("Scroll Bar", t, null, null);
        GameObject view = Node("ScrollView", t);
        view.AddComponent<UIScrollView>().verticalScrollBar = bar;
        // Background collider of 1282 by 1500 inside the scroll view.
        Widget("ScrollBgCollider", view.transform, 1282, 1500);
        Transform c = view.transform;

        Label("LanguageTitle", c, "Language", "ui.settingsscreen.language");
        // Each popup carries a child label for its current value, and all three start with no
        // items.
        s.languageList = Popup("LanguagePopup", c, s, "OnLanguageListChanged");
        s.languageLabel = Label("LanguageLabel", s.languageList.transform, "");
        Label("CameraStyleTitle", c, "Camera", "ui.settingsscreen.camerastyle");
        s.cameraStyleList = Popup("CameraStylePopup", c, s, "OnCameraStyleChanged");
        s.cameraStyleLabel = Label("CameraStyleLabel", s.cameraStyleList.transform, "");
        Label("VisualQualityTitle", c, "Visual quality", "ui.settingsscreen.visualsettings");
        s.visualSettingsList = Popup("VisualQualityPopup", c, s, "OnVisualSettingsChanged");
        s.visualSettingsLabel = Label("VisualQualityLabel", s.visualSettingsList.transform, "");

        Label("VolumeTitle", c, "Volume", "ui.settingsscreen.volume");
        // Each bar reports changes to its SettingsScreen method through onChange and carries its
        // value label as a child.
        s.volume = ScrollBar("VolumeBar", c, s, "OnVolumeChanged");
        s.volumeLabel = Label("VolumeLabel", s.volume.transform, "");
        Label("MusicVolumeTitle", c, "Music volume", "ui.settingsscreen.musicvolume");
        s.musicVolume = ScrollBar("MusicVolumeBar", c, s, "OnMusicVolumeChanged");
        s.musicVolumeLabel = Label("MusicVolumeLabel", s.musicVolume.transform, "");
        Label("MouseSensitivityTitle", c, "Mouse sensitivity", "ui.settingsscreen.mousesensitivity");
        s.mouseSensitivity = ScrollBar("MouseSensitivityBar", c, s, "OnMouseSensitivityChanged");
        s.mouseSensitivityLabel = Label("MouseSensitivityLabel", s.mouseSensitivity.transform, "");

        // The checkboxes are stored as GameObjects, not as UIButton.
        s.musicButton = Checkbox("MusicButton", c, s, "OnMusic", "ui.settingsscreen.music", "Music").gameObject;
        s.lockFpsButton = Checkbox("FpsButton", c, s, "OnFps", "ui.settingsscreen.lockfps", "Lock 30 fps").gameObject;
        s.gpgsButton = Checkbox("GpgsButton", c, s, "OnGPGS", "ui.settingsscreen.gpgs", "Google Play Games").gameObject;

        Label("ControlsTitle", c, "Controls", "ui.settingsscreen.controls");
        // Nine rebinding rows; SettingsScreen keeps only each row's value label.
        s.keyForward = KeyRow(c, s, "Forward", "SetButtonForward", "ui.settingsscreen.controls.forward");
        s.keyBack = KeyRow(c, s, "Back", "SetButtonBack", "ui.settingsscreen.controls.back");
        s.keyLeft = KeyRow(c, s, "Left", "SetButtonLeft", "ui.settingsscreen.controls.left");
        s.keyRight = KeyRow(c, s, "Right", "SetButtonRight", "ui.settingsscreen.controls.right");
        s.keyRun = KeyRow(c, s, "Run", "SetButtonRun", "ui.settingsscreen.controls.run");
        s.keySwitchWeapon = KeyRow(c, s, "SwitchWeapon", "SetButtonSwitchWeapon", "ui.settingsscreen.controls.switchweapon");
        s.keyUse = KeyRow(c, s, "Use", "SetButtonUse", "ui.settingsscreen.controls.use");
        s.keyAttack = KeyRow(c, s, "Attack", "SetButtonAttack", "ui.settingsscreen.controls.attack");
        s.keyCamDist = KeyRow(c, s, "CamDist", "SetButtonCamDist", "ui.settingsscreen.controls.camdist");
        return go;
    }

    // "Key<Action>Button" (click to rebind, then press a key) with the "Key<Action>" label showing the key.
    static UILabel KeyRow(Transform parent, SettingsScreen s, string action, string method, string key)
    {
        // For action "Run" this makes "KeyRunButton", with "KeyRunTitle" and the returned "KeyRun"
        // label as its children. The title shows the action name until LabelI18n translates it.
        UIButton b = Button("Key" + action + "Button", parent, s, method);
        Label("Key" + action + "Title", b.transform, action, key);
        return Label("Key" + action, b.transform, "");
    }
}
