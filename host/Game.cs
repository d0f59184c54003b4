// Host: boots the stand-in engine with the two scenes and runs one text command at a time
// (click, key, hold, release, touch, drag, untouch, select, set, wait, look, where, help, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Keeps the interpreter's state in static fields: the output buffer that Out fills and each
/// Execute clears first, and the quit flag that the stdin loop checks after every command.
/// </summary>
public static class Game
{
    /// <summary>
    /// Fixed step of 1/30 s (about 0.0333) passed to every EngineLoop.Step and Run call made here.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// Set by quit or exit, or copied from EngineLoop.QuitRequested at the end of Execute; Boot
    /// clears it.
    /// </summary>
    public static bool QuitRequested;
    static StringBuilder output = new StringBuilder();

    /// <summary>
    /// Resets the engine and registers both prefab sets before any scene loads. Scene 0 builds the
    /// home world and its UI, and scene 1 builds the school. The world is built first in each
    /// because BuildMainMenu looks up world objects by name. Scene 0 is then loaded and run for
    /// half a second of simulated time, so the first command sees a scene that has already stepped.
    /// </summary>
    public static void Boot()
    {
        EngineLoop.Reset();
        QuitRequested = false;
        World.RegisterPrefabs();
        Ui.RegisterPrefabs();
        EngineLoop.RegisterScene(0, () => { World.BuildHomeScene(); Ui.BuildHomeUi(); });
        EngineLoop.RegisterScene(1, () => { World.BuildSchoolScene(); Ui.BuildSchoolUi(); });
        EngineLoop.LoadScene(0);
        EngineLoop.Run(0.5f, FrameTime);
    }

    /// <summary>
    /// Runs one command line and returns everything it printed, one entry per Out call, each ending
    /// in '\n'. Blank lines and lines starting with '#' return "". Splitting on spaces and tabs
    /// drops empty entries, so "click   Foo" gives ["click", "Foo"].
    /// </summary>
    public static string Execute(string line)
    {
        // Drops what the previous command printed.
        output.Length = 0;
        string[] a = (line ?? "").Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return "";
        try
        {
            // Only the command word is lowercased; arguments keep their case.
            Run(a[0].ToLowerInvariant(), a);
        }
        catch (Exception e)
        {
            // Methods invoked through reflection throw TargetInvocationException with the real
            // error inside, so the inner exception is reported, e.g. "error:
            // NullReferenceException: ... (at ...)". Usage errors from Need show as "error:
            // ArgumentException: usage: ...".
            Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            Out("error: " + inner.GetType().Name + ": " + inner.Message + FirstFrame(inner));
        }
        // Runs after every command, failed ones too, so shop cells filled during this command
        // carry "ShopItem-<id>" names before the next lookup.
        NameShopItems();
        // Mirrors a quit requested by the game itself so the caller can stop.
        if (EngineLoop.QuitRequested) QuitRequested = true;
        return output.ToString();
    }

    /// <summary>
    /// Dispatches on the lowercased word. Each branch first checks its argument count with Need,
    /// which throws, so Execute prints the usage line instead.
    /// </summary>
    static void Run(string cmd, string[] a)
    {
        switch (cmd)
        {
            case "click":
                Need(a, 2, "click <name or path>[#n]");
                // Rest rejoins the remaining words with single spaces, so names containing spaces
                // can be given.
                Click(Rest(a, 1));
                break;
            // A tap is press, one frame, release, one frame, so code polling for key down and for
            // key up each sees its own frame.
            case "key":
                Need(a, 2, "key <KeyCode>");
                { KeyCode k = Key(a[1]); Input.Press(k); Frames(1); Input.Release(k); Frames(1); Out("key " + k); }
                break;
            // The key stays down across later commands until a release command for it.
            case "hold":
                Need(a, 2, "hold <KeyCode>");
                { KeyCode k = Key(a[1]); Input.Press(k); Frames(1); Out("holding " + k); }
                break;
            case "release":
                Need(a, 2, "release <KeyCode>");
                { KeyCode k = Key(a[1]); Input.Release(k); Frames(1); Out("released " + k); }
                break;
            // touch presses, drag moves and untouch lifts; all three go through Touch.
            case "touch":
            case "drag":
            case "untouch":
                Touch(cmd, a);
                break;
            case "select":
                Need(a, 3, "select <popup> <item>");
                Select(a[1], Rest(a, 2));
                break;
            case "set":
                // Num uses the invariant culture, so "0.5" is accepted and "0,5" throws.
                Need(a, 3, "set <scroll bar> <0..1>");
                SetBar(a[1], Num(a[2]));
                break;
            // Advances the engine by the given seconds in FrameTime steps.
            case "wait":
                Need(a, 2, "wait <seconds>");
                { float s = Num(a[1]); EngineLoop.Run(s, FrameTime); Out("waited " + s.ToString(CultureInfo.InvariantCulture) + " s"); }
                break;
            case "walk":
                Need(a, 2, "walk <name or tag>");
                Walk(Rest(a, 1));
                break;
            case "look":
                Look();
                break;
            case "where":
                Where();
                break;
            case "help":
                Out("commands: click <name|path>[#n], key <KeyCode>, hold <KeyCode>, release <KeyCode>, touch <name> <x> <y>,");
                Out("  drag <name> <x> <y>, untouch <name>, select <popup> <item>, set <scroll bar> <0..1>, wait <seconds>,");
                Out("  walk <name or tag>, look, where, quit");
                break;
            // Sets only the host flag; the stdin loop stops after printing "bye".
            case "quit":
            case "exit":
                QuitRequested = true;
                Out("bye");
                break;
            default:
                Out("unknown command '" + cmd + "' (try help)");
                break;
        }
    }

    // ---- commands ----

    static void Click(string spec)
    {
        // FindTarget has already printed why when it returns null.
        GameObject go = FindTarget(spec);
        if (go == null) return;
        UIPopupList popup = go.GetComponent<UIPopupList>();
        // A popup with items is cycled instead of clicked: the index of the current value plus
        // one, wrapping. With [Low, Mid, High], Mid becomes High, High wraps to Low, and a value
        // not in the list (IndexOf -1) becomes Low.
        if (popup != null && popup.items != null && popup.items.Count > 0)
        {
            int i = popup.items.IndexOf(popup.value);
            popup.value = popup.items[(i + 1) % popup.items.Count];
            Out(go.name + " -> " + popup.value);
        }
        else
        {
            UIButton b = go.GetComponent<UIButton>();
            // A disabled button is reported, not clicked, and no frames run.
            if (b != null && !b.isEnabled) { Out(go.name + " is disabled"); return; }
            Out("clicked " + go.name);
            // Sends the click as NGUI input would, so the object's click handlers such as
            // UIButton.onClick run.
            UICamera.Click(go);
        }
        // Two frames so the click's effects, such as screens opening, show in the next look.
        Frames(2);
    }

    static void Touch(string cmd, string[] a)
    {
        // untouch needs only the name; touch and drag also need x and y.
        Need(a, cmd == "untouch" ? 2 : 4, cmd + " <name>" + (cmd == "untouch" ? "" : " <x> <y>"));
        GameObject go = FindTarget(a[1]);
        if (go == null) return;
        // untouch without coordinates lifts at UICamera.currentTouch.pos, where the last touch
        // was.
        Vector2 pos = a.Length >= 4 ? new Vector2(Num(a[2]), Num(a[3])) : UICamera.currentTouch.pos;
        if (cmd == "touch") UICamera.Press(go, true, pos);
        else if (cmd == "drag") UICamera.Drag(go, pos);
        else UICamera.Press(go, false, pos);
        Frames(1);
        // Coordinates print truncated to whole numbers.
        Out(cmd + " " + go.name + " at " + (int)pos.x + "," + (int)pos.y);
    }

    // Steers the joystick as a player would, toward the named object (or the nearest one with that tag,
    // or an NPC by the name it shows), taking the stairwell between floors, until she stands beside it.
    static void Walk(string spec)
    {
        GameObject player = GameObject.FindWithTag("Player");
        GameObject stick = FindTarget("Joystick");
        if (player == null || stick == null) return;
        // The stick is pressed at screen centre and each frame dragged 200 units toward the wanted
        // direction, a full push.
        Vector2 centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        UICamera.Press(stick, true, centre);
        float time = 0;
        GameObject target = null;
        float floor = float.NaN;
        bool onLanding = false;
        // Gives up after 120 s of simulated time, which is 3600 frames at 1/30 s. The target is
        // looked up again every frame, so a moving target or a nearer tagged object is followed.
        while (time < 120)
        {
            target = WalkTarget(spec, player);
            if (target == null) break;
            Vector3 from = player.transform.position, to = target.transform.position;
            Vector2 d = new Vector2(to.x - from.x, to.z - from.z);
            // A height gap over 6 units means another floor. On the same floor the walk ends once
            // the horizontal distance drops below 1.2.
            if (Mathf.Abs(to.y - from.y) > 6)
            {
                // the stairwell: its landing first, then a step into the flight up or down
                if (floor != from.y) { floor = from.y; onLanding = false; }
                // floor holds the height at which this landing phase began, and any change in the
                // player's height clears onLanding. The landing is the ground-plane point
                // (StairsLandingX, 0). Within 0.6 of it, the walk heads for (StairsX, StairsZ)
                // when going up or (StairsX, -StairsZ) when going down.
                Vector2 landing = new Vector2(World.StairsLandingX - from.x, -from.z);
                if (landing.magnitude < 0.6f) onLanding = true;
                d = onLanding ? new Vector2(World.StairsX - from.x, (to.y > from.y ? World.StairsZ : -World.StairsZ) - from.z) : landing;
            }
            else if (d.magnitude < 1.2f) break;
            Transform cam = player.GetComponent<PlayerController>().cameraMobile.transform;
            Vector2 forward = new Vector2(cam.forward.x, cam.forward.z).normalized, right = new Vector2(cam.right.x, cam.right.z).normalized;
            // Expresses d in the camera's horizontal frame, with x along camera right and y along
            // camera forward, since pushing the stick up means forward as the camera sees it.
            // Example: a camera facing world +z and a target due east give dir (1, 0), a drag to
            // the right.
            Vector2 dir = new Vector2(Vector2.Dot(d, right), Vector2.Dot(d, forward)).normalized;
            UICamera.Drag(stick, centre + dir * 200);
            Frames(1);
            time += FrameTime;
        }
        UICamera.Press(stick, false, centre);
        Frames(1);
        // "still walking to" means the 120 s limit ran out; the stick is released in every case.
        Out(target == null ? "nothing to walk to: " + spec : (time >= 120 ? "still walking to " : "walked to ") + target.name);
    }

    /// <summary>
    /// Returns the nearest active object other than the player that matches. A match has exactly
    /// this name, or is an NpcController whose name ends with ")" plus the spec, or is a root
    /// object with this tag. Distance is measured in 3D, and null means nothing matches.
    /// </summary>
    static GameObject WalkTarget(string spec, GameObject player)
    {
        GameObject best = null;
        foreach (GameObject go in Active())
        {
            bool named = go.name == spec || (go.GetComponent<NpcController>() != null && go.name.EndsWith(")" + spec));
            bool tagged = go.tag == spec && go.transform.parent == null;
            if (go != player && (named || tagged) && (best == null || Vector3.Distance(go.transform.position, player.transform.position)
                < Vector3.Distance(best.transform.position, player.transform.position))) best = go;
        }
        return best;
    }

    static void Select(string spec, string item)
    {
        GameObject go = FindTarget(spec);
        if (go == null) return;
        UIPopupList p = go.GetComponent<UIPopupList>();
        if (p == null) { Out(go.name + " is not a popup list"); return; }
        string found = null;
        // Matching ignores case, and with duplicate items the last one wins because the loop never
        // stops early. The item's own spelling is stored, not the typed one.
        foreach (string s in p.items) if (string.Equals(s, item, StringComparison.OrdinalIgnoreCase)) found = s;
        // On failure the available items are listed.
        if (found == null) { Out("no item '" + item + "' in " + go.name + " [" + string.Join(", ", p.items.ToArray()) + "]"); return; }
        p.value = found;
        Frames(2);
        Out(go.name + " = " + found);
    }

    static void SetBar(string spec, float v)
    {
        GameObject go = FindTarget(spec);
        if (go == null) return;
        UIProgressBar bar = go.GetComponent<UIProgressBar>();
        if (bar == null) { Out(go.name + " is not a scroll bar"); return; }
        bar.value = v;
        Frames(2);
        // Prints the value read back after two frames, with at most two decimals, so 0.333 prints
        // "0.33".
        Out(go.name + " = " + bar.value.ToString("0.##", CultureInfo.InvariantCulture));
    }

    static void Where()
    {
        GameObject p = GameObject.FindWithTag("Player");
        // Any scene other than 0 is labelled school.
        string scene = "scene " + Application.loadedLevel + (Application.loadedLevel == 0 ? " (home)" : " (school)")
            + ", chapter " + GameController.LevelIndex;
        if (p == null) { Out(scene + ", no player"); return; }
        Vector3 v = p.transform.position;
        Out(scene + ", player at " + F(v.x) + " " + F(v.y) + " " + F(v.z) + ", facing " + F(p.transform.eulerAngles.y));
    }

    // Open screens, the texts of visible labels, popup and bar values, the buttons one can click.
    static void Look()
    {
        List<GameObject> live = Active();
        List<string> screens = new List<string>();
        // Each screen name is collected once, in scene-object order.
        foreach (GameObject go in live)
        {
            string s = ScreenName(go);
            if (s != null && !screens.Contains(s)) screens.Add(s);
        }
        string state = Application.loadedLevel == 0 ? "home" : "school, chapter " + GameController.LevelIndex;
        GameObject gcObj = GameObject.FindWithTag("GameController");
        GameController gc = gcObj != null ? gcObj.GetComponent<GameController>() : null;
        // Schedule and day time are added only outside the home scene.
        if (gc != null && Application.loadedLevel != 0)
            state += ", " + gc.GetShedule() + ", day time " + (int)gc.timeSinceDayStart + " s" + (gc.isGameInProgress ? "" : " (not in progress)");
        // A timeScale of 0 is reported as paused.
        if (Time.timeScale == 0) state += ", paused";
        state += ", coins " + Account.Coins + ", chapters passed " + Account.LevelsPassed;
        Out("scene: " + state);
        Out("screens: " + (screens.Count > 0 ? string.Join(", ", screens.ToArray()) : "none"));

        List<string> buttons = new List<string>(), disabled = new List<string>(), toggles = new List<string>();
        foreach (GameObject go in live)
        {
            // Each filled shop cell gets one line with title, price and "(selected)" when its
            // active background sprite is enabled; its own labels are skipped further down.
            ShopItem item = go.GetComponent<ShopItem>();
            if (item != null && item.data != null)
                Out("item " + go.name + ": " + Clean(item.titleLabel.text) + ", " + Clean(item.priceLabel.text)
                    + (item.activeBgSprite != null && item.activeBgSprite.enabled ? " (selected)" : ""));
            // Objects on a hidden exam page are skipped entirely, though only after the shop
            // check.
            if (OtherExamPage(go)) continue;
            HUD hud = go.GetComponent<HUD>();
            if (hud != null && hud.actionButton != null && hud.actionButton.gameObject.activeInHierarchy)
                Out("action: " + hud.actionButtonIcon.spriteName);
            if (hud != null && hud.weaponComponentSprite != null && hud.weaponComponentSprite.gameObject.activeInHierarchy)
                Out("weapon: " + hud.weaponComponentSprite.spriteName);
            UILabel l = go.GetComponent<UILabel>();
            // A label prints only when it is enabled, has a combined alpha above 0.01 and is
            // outside any shop cell. Texts that are empty after Clean are dropped.
            if (l != null && l.enabled && Alpha(go) > 0.01f && go.GetComponentInParent<ShopItem>() == null)
            {
                string text = Clean(l.text);
                if (text.Length > 0) Out(LabelTitle(go) + ": " + text + ExamMark(go, l));
            }
            UIPopupList pl = go.GetComponent<UIPopupList>();
            if (pl != null) Out("popup " + go.name + ": " + pl.value + " [" + string.Join(", ", pl.items.ToArray()) + "]");
            UIProgressBar bar = go.GetComponent<UIProgressBar>();
            if (bar != null) Out("bar " + go.name + ": " + bar.value.ToString("0.##", CultureInfo.InvariantCulture));
            UIButton b = go.GetComponent<UIButton>();
            // Every UIButton goes into buttons or disabled according to isEnabled; checkbox
            // buttons are also listed as toggles.
            if (b != null) (b.isEnabled ? buttons : disabled).Add(go.name);
            // The state comes from the normal sprite name: "checkbox2" is on and "checkbox1" is
            // off.
            if (b != null && (b.normalSprite == "checkbox1" || b.normalSprite == "checkbox2"))
                toggles.Add(go.name + (b.normalSprite == "checkbox2" ? " on" : " off"));
            UISprite mark = go.GetComponent<UISprite>();
            // CheckMark and HintsIcon sprites report their parent's name, on when the sprite is
            // enabled, so chapter button "3" with an enabled CheckMark gives "3 on".
            if (mark != null && (go.name == "CheckMark" || go.name == "HintsIcon") && go.transform.parent != null)
                toggles.Add(go.transform.parent.name + (mark.enabled ? " on" : " off"));
        }
        if (toggles.Count > 0) Out("toggles: " + string.Join(", ", toggles.ToArray()));
        Out("buttons: " + (buttons.Count > 0 ? string.Join(", ", buttons.ToArray()) : "none"));
        if (disabled.Count > 0) Out("disabled: " + string.Join(", ", disabled.ToArray()));
    }

    // The exam's pages lie on top of each other: only the current one is read.
    static bool OtherExamPage(GameObject go)
    {
        ExamScreen exam = go.GetComponentInParent<ExamScreen>();
        // Without an exam parent, or with currentPage out of range, nothing is skipped.
        if (exam == null || exam.pages == null || exam.currentPage < 0 || exam.currentPage >= exam.pages.Length) return false;
        GameObject page = exam.pages[exam.currentPage];
        bool inSomePage = false;
        foreach (GameObject p in exam.pages)
            if (p != null && go.transform.IsChildOf(p.transform)) inSomePage = true;
        // Objects outside every page, such as shared exam controls, are never skipped; only those
        // under some page other than the current one are.
        return inSomePage && !go.transform.IsChildOf(page.transform);
    }

    // ExamScreen colours the chosen answer orange and, once marked, the correct one green.
    static string ExamMark(GameObject go, UILabel l)
    {
        // Only labels named "Label" under an ExamScreen can get a mark.
        if (go.name != "Label" || go.GetComponentInParent<ExamScreen>() == null) return "";
        Color c = l.color;
        // Orange is r above 0.9, g between 0.6 and 0.7 and b below 0.1, e.g. (1, 0.65, 0). Green
        // is r below 0.1, g above 0.7 and b below 0.2.
        if (c.r > 0.9f && c.g > 0.6f && c.g < 0.7f && c.b < 0.1f) return " (chosen)";
        if (c.r < 0.1f && c.g > 0.7f && c.b < 0.2f) return " (correct)";
        return "";
    }

    /// <summary>
    /// Checks run in a fixed order and the first hit names the object. DialogScreen objects named
    /// "DialogLabel..." count as a message. Everything else returns null.
    /// </summary>
    static string ScreenName(GameObject go)
    {
        if (go.GetComponent<MainScreen>() != null) return "main menu";
        if (go.name == "ChapterPanel") return "chapters";
        if (go.name == "UnlockWindow") return "unlock window";
        if (go.GetComponent<ShopScreen>() != null) return "shop";
        if (go.GetComponent<SettingsScreen>() != null) return "settings";
        if (go.GetComponent<PauseScreen>() != null) return "pause";
        if (go.GetComponent<DialogScreen>() != null) return go.name.StartsWith("DialogLabel") ? "message" : "dialog";
        if (go.GetComponent<LoadingScreen>() != null) return "loading";
        if (go.GetComponent<ExamScreen>() != null) return "exam";
        if (go.GetComponent<CutSceneScreen>() != null) return "cut scene " + go.name;
        if (go.GetComponent<HUD>() != null) return "HUD";
        return null;
    }

    // "label Name", "bubble <who>" for speech/thought/task bubbles over a character's head.
    static string LabelTitle(GameObject go)
    {
        Transform p = go.transform.parent;
        HudIcon icon = p != null ? p.GetComponent<HudIcon>() : null;
        if (icon != null)
        {
            // Reads HudIcon's "target" field by reflection, public or not; when the field is
            // missing or null, the bubble is named after the HudIcon's own object.
            FieldInfo f = typeof(HudIcon).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Transform who = f != null ? f.GetValue(icon) as Transform : null;
            return "bubble " + (who != null ? who.name : p.name);
        }
        // Generic "Label" children include their parent, so a chapter button's label prints as
        // "label 3/Label".
        if (go.name == "Label" && p != null) return "label " + p.name + "/Label";
        return "label " + go.name;
    }

    // product of the UIRect alphas from this object up to the root
    static float Alpha(GameObject go)
    {
        // Objects without a UIRect contribute 1. Example: a panel at alpha 0.5 over a widget at
        // 0.01 gives 0.005, below Look's 0.01 threshold, so the label counts as hidden.
        float a = 1f;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            UIRect r = t.GetComponent<UIRect>();
            if (r != null) a *= r.alpha;
        }
        return a;
    }

    static string Clean(string s)
    {
        // Strips NGUI markup: colour codes of 6 or 8 hex digits, [-], and the b, i, u, s and c
        // tags with their closing forms, so "[ff0000]Hi[-]" becomes "Hi". Null becomes "".
        s = Regex.Replace(s ?? "", @"\[([0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|b|/b|i|/i|u|/u|s|/s|c|/c)\]", "");
        // Line breaks become " / " so each label stays on one output line.
        return s.Replace("\r", "").Replace("\n", " / ").Trim();
    }

    // ---- finding objects ----

    static List<GameObject> Active()
    {
        // Snapshot of the engine's scene objects that are active in the hierarchy, skipping null
        // entries.
        List<GameObject> r = new List<GameObject>();
        foreach (GameObject go in EngineLoop.SceneObjects)
            if (go != null && go.activeInHierarchy) r.Add(go);
        return r;
    }

    /// <summary>
    /// Slash-joined names from the root down, e.g. "UI Root/MainMenu/ContinueButton".
    /// </summary>
    public static string PathOf(GameObject go)
    {
        string p = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
        return p;
    }

    static bool Matches(GameObject go, string spec, bool ignoreCase)
    {
        StringComparison c = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        // A spec without '/' compares the name only. With '/', it must equal the whole path or its
        // tail after a '/'. So "MainMenu/ContinueButton" matches "UI
        // Root/MainMenu/ContinueButton", but "Menu/ContinueButton" does not.
        if (spec.IndexOf('/') < 0) return string.Equals(go.name, spec, c);
        string path = PathOf(go);
        return string.Equals(path, spec, c) || path.EndsWith("/" + spec, c);
    }

    /// <summary>
    /// Lower is preferred: 0 for buttons, 1 for popups, bars and joysticks, 2 for colliders, 3 for
    /// anything else.
    /// </summary>
    static int Rank(GameObject go)
    {
        if (go.GetComponent<UIButton>() != null) return 0;
        if (go.GetComponent<UIPopupList>() != null || go.GetComponent<UIProgressBar>() != null || go.GetComponent<Joystick>() != null) return 1;
        if (go.GetComponent<Collider>() != null) return 2;
        return 3;
    }

    // "name", "path/to/name", either with "#n" for the n-th match; best: buttons, then controls, then colliders.
    public static GameObject FindTarget(string spec)
    {
        // hash > 0 keeps a leading '#' as part of the name, and "OK#2" picks the second match. A
        // failed parse such as "OK#x" leaves the spec whole, and the else branch restores index 1
        // because TryParse sets it to 0.
        int index = 1;
        int hash = spec.LastIndexOf('#');
        if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out index)) spec = spec.Substring(0, hash);
        else index = 1;
        // "Chapter3" means the chapter button "3" (StartNewChapter reads the chapter from the button's name)
        Match m = Regex.Match(spec, @"^chapter\s*(\d)$", RegexOptions.IgnoreCase);
        // Only a single digit is accepted: "chapter 3" and "Chapter3" both become "3".
        if (m.Success) spec = m.Groups[1].Value;
        List<GameObject> live = Active();
        List<GameObject> found = Candidates(live, spec);
        // When nothing active matches, all objects are searched, ignoring case, only to choose
        // between the two messages.
        if (found.Count == 0)
        {
            bool inactive = false;
            foreach (GameObject go in EngineLoop.SceneObjects)
                if (go != null && Matches(go, spec, true)) inactive = true;
            Out(inactive ? spec + " is not active now" : "no object named " + spec);
            return null;
        }
        int best = int.MaxValue;
        foreach (GameObject go in found) best = Math.Min(best, Rank(go));
        // Only matches of the best rank remain, so "#n" counts among those, in scene-object order.
        // With two buttons and a label all named OK, OK#2 is the second button and OK#3 prints
        // "only 2 match(es)".
        found = found.FindAll(g => Rank(g) == best);
        if (index < 1 || index > found.Count) { Out(spec + ": only " + found.Count + " match(es)"); return null; }
        return found[index - 1];
    }

    static List<GameObject> Candidates(List<GameObject> live, string spec)
    {
        // Exact-case matches win; matches ignoring case are tried only when there are none.
        List<GameObject> r = live.FindAll(g => Matches(g, spec, false));
        if (r.Count == 0) r = live.FindAll(g => Matches(g, spec, true));
        return r;
    }

    // Shop cells are all "ShopItem(Clone)"; once ShopScreen filled them, name them after their shop id.
    static void NameShopItems()
    {
        foreach (GameObject go in EngineLoop.SceneObjects)
        {
            if (go == null || go.name != "ShopItem(Clone)") continue;
            ShopItem item = go.GetComponent<ShopItem>();
            // Cells whose data has no title keep their clone name. Renamed cells no longer pass
            // the name check on later runs.
            if (item != null && item.data != null && !string.IsNullOrEmpty(item.data.title))
                go.name = "ShopItem-" + item.data.id;
        }
    }

    // ---- helpers ----

    static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Step(FrameTime); }

    /// <summary>
    /// Each entry ends with '\n', which Program relies on when echoing.
    /// </summary>
    static void Out(string s) { output.Append(s).Append('\n'); }

    /// <summary>
    /// Throwing stops the whole command, and Execute prints "error: ArgumentException: usage: ...".
    /// </summary>
    static void Need(string[] a, int n, string usage) { if (a.Length < n) throw new ArgumentException("usage: " + usage); }

    /// <summary>
    /// For ["select", "LanguagePopup", "English"] with from = 2, the result is "English".
    /// </summary>
    static string Rest(string[] a, int from) { return string.Join(" ", a, from, a.Length - from); }

    static float Num(string s)
    {
        float v;
        // Accepts a sign and an exponent; the invariant culture makes '.' the decimal point.
        if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) throw new ArgumentException("not a number: " + s);
        return v;
    }

    /// <summary>
    /// At most two decimals and no trailing zeros: 1.5 prints "1.5" and 2 prints "2".
    /// </summary>
    static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

    static KeyCode Key(string s)
    {
        string n = s;
        // A single digit means the top-row key, so "5" becomes Alpha5.
        if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
        switch (n.ToLowerInvariant())
        {
            case "esc": n = "Escape"; break;
            case "enter": n = "Return"; break;
            case "shift": n = "LeftShift"; break;
            case "ctrl": n = "LeftControl"; break;
            case "up": n = "UpArrow"; break;
            case "down": n = "DownArrow"; break;
            case "left": n = "LeftArrow"; break;
            case "right": n = "RightArrow"; break;
        }
        KeyCode k;
        // Purely numeric names are refused because Enum.TryParse would accept them as raw enum
        // values, e.g. "13". Parsing ignores case, so "space" works.
        if (Regex.IsMatch(n, @"^\d+$") || !Enum.TryParse(n, true, out k)) throw new ArgumentException("unknown key " + s);
        return k;
    }

    static string FirstFrame(Exception e)
    {
        string st = e.StackTrace ?? "";
        int nl = st.IndexOf('\n');
        // Returns the first stack-trace line in brackets, or "" when there is no trace.
        return st.Length == 0 ? "" : " (" + (nl > 0 ? st.Substring(0, nl) : st).Trim() + ")";
    }
}
