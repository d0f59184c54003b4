// Host: the in-game HUD (HUD component and every field it uses, the joystick) and the pause screen.
using UnityEngine;

public static partial class Ui
{
    /// <summary>
    /// Each widget is created and immediately stored in a field of the HUD component added above,
    /// so renaming a child changes only its object name, not what HUD holds. The school flag
    /// decides only whether the clock block at the end is added.
    /// </summary>
    static GameObject BuildHud(Transform root, bool school)
    {
        GameObject go = Node("HUD", root);
        go.AddComponent<UIPanel>();
        HUD hud = go.AddComponent<HUD>();
        Transform t = go.transform;

        // joystick: the touch area; Joystick.Awake finds "joystickImage"/"joystickBG" by name
        GameObject area = Node("JoystickArea", t, -640, -300);
        // Sized 640x540 against the 150x150 background, so the touch area reaches well past the
        // drawn pad.
        GameObject js = Node("Joystick", area.transform);
        js.AddComponent<UIWidget>().SetDimensions(640, 540);
        hud.joystick = js.AddComponent<Joystick>();
        // Both textures are children of the Joystick object, not of JoystickArea.
        Texture("joystickBG", js.transform, 150, 150);
        Texture("joystickImage", js.transform, 80, 80);

        // action button (talk / attack / pick / drag / dig / ...), second action (teleport to a grave)
        UIButton action = Button("ActionButton", t, hud, "ActionButtonClick", null, null, false);
        // The second action button sits 200 units above this one (y -100 against -300), and the
        // weapon switch sits further left and lower (550, -400).
        action.transform.localPosition = new Vector3(750, -300, 0);
        // The button's own UISprite is kept, and the icon and label are its children, so moving
        // the button moves them with it.
        hud.actionButton = action.GetComponent<UISprite>();
        hud.actionButtonIcon = Sprite("ActionIcon", action.transform, "dialog");
        hud.actionButtonLabel = Label("ActionLabel", action.transform, "");
        // The first button passes no text, since its caption is the separate ActionLabel stored
        // above; this one carries its localisation key and fallback text.
        UIButton action2 = Button("ActionButton2", t, hud, "ActionButton2Click", "ui.hud.teleport_grave", "To the grave", false);
        action2.transform.localPosition = new Vector3(750, -100, 0);
        hud.actionButton2 = action2.gameObject;

        // Top-right corner, at (880, 480).
        hud.pauseButton = Button("PauseButton", t, hud, "PauseButtonClick").gameObject;
        hud.pauseButton.transform.localPosition = new Vector3(880, 480, 0);

        UIButton sw = Button("SwitchWeaponButton", t, hud, "SwitchWeaponNext");
        sw.transform.localPosition = new Vector3(550, -400, 0);
        hud.weaponComponentSprite = Sprite("WeaponIcon", sw.transform, "");

        // A full-screen 1920x1080 overlay.
        UITexture pink = Texture("FadePink", t, 1920, 1080);
        // Starts fully transparent, so the overlay covers nothing until its alpha is raised.
        pink.alpha = 0;
        Fade(pink.gameObject, 0.6f, 0f, 1f);
        hud.fadePinkTexture = pink;

        // target portrait and goal
        UIWidget portrait = Widget("Portrait", t, 200, 200);
        portrait.transform.localPosition = new Vector3(-820, 380, 0);
        hud.portraitTexture = Texture("PortraitTexture", portrait.transform, 180, 180);
        // The cross is 180x180, the same size as the portrait texture, so it lies exactly over the
        // portrait.
        hud.portraitCross = Sprite("PortraitCross", portrait.transform, "cross", 180, 180, false);
        hud.targetNameLabel = Label("TargetNameLabel", portrait.transform, "");
        hud.targetInfoLabel = Label("TargetInfoLabel", portrait.transform, "");

        UIWidget goal = Widget("Goal", t, 400, 80);
        goal.transform.localPosition = new Vector3(-500, 380, 0);
        hud.taskIconSprite = Sprite("GoalIcon", goal.transform, "kill");
        Fade(hud.taskIconSprite.gameObject, 0f, 1f, 1f);
        // The anchor widget is stored as well as the label. The goal label is its child, so
        // anything placed under the anchor shares the label's spot in the Goal group.
        hud.taskLabelAnchor = Widget("GoalLabelAnchor", goal.transform, 400, 60);
        UILabel goalLabel = Label("GoalLabel", hud.taskLabelAnchor.transform, "");
        Fade(goalLabel.gameObject, 1f, 0f, 1f);
        // Only the label's GameObject is stored here; the component itself is not kept.
        hud.taskLabel = goalLabel.gameObject;

        // Top centre of the screen, at (0, 480).
        hud.scheduleLabel = Label("ScheduleLabel", t, "", null, false);
        hud.scheduleLabel.transform.localPosition = new Vector3(0, 480, 0);
        hud.dialogsLabel = Label("DialogsLabel", t, "");
        Fade(hud.dialogsLabel.gameObject, 1f, 0f, 3f);
        hud.chatLogLabel = Label("ChatLogLabel", t, "");
        Fade(hud.chatLogLabel.gameObject, 1f, 0f, 1f);
        hud.fpsLabel = Label("FpsLabel", t, "");
        hud.fpsLabel.transform.localPosition = new Vector3(-880, -500, 0);
        hud.versionLabel = Label("VersionLabel", t, "v1.0");
        hud.versionLabel.transform.localPosition = new Vector3(880, -500, 0);

        // coins: the group flashes (TweenAlpha on the labels' parent), "+n" flies up
        UIWidget coins = Widget("HudCoins", t, 200, 60);
        coins.transform.localPosition = new Vector3(700, 480, 0);
        Fade(coins.gameObject, 0.3f, 1f, 1f);
        // Filled from Account.Coins when the HUD is built.
        hud.coinsLabel = Label("HudCoinsLabel", coins.transform, Account.Coins.ToString());
        hud.coinsPlusLabel = Label("HudCoinsPlusLabel", coins.transform, "");
        // NGUI's TweenPosition uses local positions here, so the "+n" label moves from the group's
        // origin (0, 0, 0) to 60 units above it (0, 60, 0).
        TweenPosition fly = Tween<TweenPosition>(hud.coinsPlusLabel.gameObject, 1.5f);
        fly.from = Vector3.zero;
        fly.to = new Vector3(0, 60, 0);

        // Only school scenes get a clock; elsewhere there is no Clock node and no FastTimer.
        if (school)
        {
            // the day clock (FastTimer fills it as the school day passes)
            GameObject clock = Node("Clock", t, -880, 200);
            FastTimer timer = clock.AddComponent<FastTimer>();
            timer.background = Texture("ClockBackground", clock.transform, 120, 120);
            timer.foregraund = Texture("ClockForeground", clock.transform, 120, 120);
            // The hand is a bare node; only its TweenRotation is handed to FastTimer.
            timer.tween = Tween<TweenRotation>(Node("ClockHand", clock.transform), 2f);
        }
        // The HUD root is returned with every field already wired.
        return go;
    }

    /// <summary>
    /// Each button names a PauseScreen method as a string, so those strings must keep matching the
    /// method names.
    /// </summary>
    static GameObject BuildPause(Transform root)
    {
        GameObject go = Node("PauseScreen", root, false);
        go.AddComponent<UIPanel>();
        PauseScreen p = go.AddComponent<PauseScreen>();
        Transform t = go.transform;
        // The title sits at the top, at (0, 400). The other buttons keep whatever placement Button
        // gives them.
        Label("PauseTitle", t, "Pause", "ui.pausescreen.title").transform.localPosition = new Vector3(0, 400, 0);
        // pauseButton: switched off (isEnabled) when the pause screen cannot be closed (game over)
        p.pauseButton = Button("ResumeButton", t, p, "OnClose", "ui.pausescreen.resume", "Resume").gameObject;
        Button("RestartButton", t, p, "OnRestart", "ui.pausescreen.restart", "Restart");
        Button("MainMenuButton", t, p, "OnMainMenu", "ui.pausescreen.mainmenu", "Main menu");
        Button("PauseSettingsButton", t, p, "OnSettings", "ui.pausescreen.settings", "Settings");
        UIButton hints = Button("HintsButton", t, p, "OnShowHint", "ui.pausescreen.hints", "Hints");
        // The hints button itself acts as the checkbox, and its checkmark child is the tick.
        p.showHintCheckbox = hints.gameObject;
        p.showHintIcon = Sprite("HintsIcon", hints.transform, "checkmark");
        // Reuses the main menu's localisation key.
        Button("PauseAdsButton", t, p, "OnAds", "ui.mainmenu.ads", "Watch ad");
        // The social buttons pass no localisation key, only fixed text.
        Button("PauseFacebookButton", t, p, "OpenFacebook", null, "Facebook");
        Button("PauseTwitterButton", t, p, "OpenTwitter", null, "Twitter");
        Button("PauseYoutubeButton", t, p, "OpenYoutube", null, "YouTube");
        return go;
    }
}
