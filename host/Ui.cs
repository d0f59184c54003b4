// Host: the NGUI side of the two scenes, built in code (UI Root, UICamera, ScreenController, menus,
// HUD, pause, settings) and the "Screens/..." prefabs. Helpers to keep the builders short.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Ui
{
    /// <summary>
    /// Reference height for UIRoot. BuildRoot also scales the root by 2/MinimumHeight, about
    /// 0.00185, so 1080 UI units span 2 world units.
    /// </summary>
    public const int MinimumHeight = 1080;
    /// <summary>
    /// Unity's built-in UI layer index; every object made by Node is put on it.
    /// </summary>
    public const int UiLayer = 5;

    // ---- entry points (called by Game.Boot / the scene builders) ----

    public static void RegisterPrefabs()
    {
        RegisterScreenPrefabs();
    }

    /// <summary>
    /// Settings is built first because the main menu and the pause screen both hold a reference to
    /// it. ScreenController comes last and receives the main menu and the pause screen.
    /// </summary>
    public static void BuildHomeUi()
    {
        Transform root = BuildRoot();
        BuildHud(root, false);
        GameObject pause = BuildPause(root);
        GameObject settings = BuildSettings(root, "SettingsScreen");
        GameObject main = BuildMainMenu(root, settings);
        pause.GetComponent<PauseScreen>().settingsScreen = settings;
        BuildScreenController(root, main, pause);
    }

    /// <summary>
    /// The school scene has no main menu, so ScreenController receives null for it.
    /// </summary>
    public static void BuildSchoolUi()
    {
        Transform root = BuildRoot();
        BuildHud(root, true);
        GameObject pause = BuildPause(root);
        GameObject settings = BuildSettings(root, "SettingsScreen");
        pause.GetComponent<PauseScreen>().settingsScreen = settings;
        BuildScreenController(root, null, pause);
    }

    // ---- root, camera, screen controller, sound ----

    static Transform BuildRoot()
    {
        GameObject root = new GameObject("UI Root");
        root.layer = UiLayer;
        // far away from the 3D world, so UI colliders never touch world triggers or rays
        root.transform.position = new Vector3(0, -20000, 0);
        root.transform.localScale = Vector3.one * (2f / MinimumHeight);
        UIRoot uiRoot = root.AddComponent<UIRoot>();
        uiRoot.minimumHeight = MinimumHeight;
        root.AddComponent<UIPanel>();

        // The NGUI camera is a child of the root, placed at the root's origin by Node.
        GameObject cam = Node("Camera", root.transform);
        cam.AddComponent<Camera>();
        cam.AddComponent<UICamera>();

        return root.transform;
    }

    static void BuildScreenController(Transform root, GameObject main, GameObject pause)
    {
        GameObject go = Node("ScreenController", root);
        ScreenController sc = go.AddComponent<ScreenController>();
        sc.mainScreen = main;
        sc.pauseScreen = pause;
    }

    // ---- small builders ----

    public static GameObject Node(string name, Transform parent, bool active = true)
    {
        // The parent is assigned before local position and scale are reset, so both end up
        // relative to it. Deactivation comes last.
        GameObject go = new GameObject(name);
        go.layer = UiLayer;
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        if (!active) go.SetActive(false);
        return go;
    }

    public static GameObject Node(string name, Transform parent, float x, float y, bool active = true)
    {
        // Same as the plain Node, then placed at (x, y) in the parent's space.
        GameObject go = Node(name, parent, active);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static UIWidget Widget(string name, Transform parent, int w = 100, int h = 100, bool active = true)
    {
        UIWidget wd = Node(name, parent, active).AddComponent<UIWidget>();
        wd.SetDimensions(w, h);
        return wd;
    }

    public static UISprite Sprite(string name, Transform parent, string sprite = "", int w = 64, int h = 64, bool active = true)
    {
        UISprite s = Node(name, parent, active).AddComponent<UISprite>();
        s.spriteName = sprite;
        s.SetDimensions(w, h);
        return s;
    }

    public static UITexture Texture(string name, Transform parent, int w = 256, int h = 256, bool active = true)
    {
        UITexture t = Node(name, parent, active).AddComponent<UITexture>();
        t.SetDimensions(w, h);
        return t;
    }

    // A label; with an i18n key it also gets LabelI18n (its Awake writes the translated text).
    public static UILabel Label(string name, Transform parent, string text, string key = null, bool active = true)
    {
        GameObject go = Node(name, parent, active);
        UILabel l = go.AddComponent<UILabel>();
        l.text = text ?? "";
        // Every label gets a fixed 300 by 40 size; a null text becomes "".
        l.SetDimensions(300, 40);
        if (key != null) go.AddComponent<LabelI18n>().key = key;
        return l;
    }

    // An NGUI button: sprite + UIButton whose onClick calls target.method (as a scene would).
    public static UIButton Button(string name, Transform parent, MonoBehaviour target, string method,
                                  string labelKey = null, string labelText = null, bool active = true)
    {
        GameObject go = Node(name, parent, active);
        UISprite s = go.AddComponent<UISprite>();
        s.spriteName = "button";
        s.SetDimensions(240, 80);
        UIButton b = go.AddComponent<UIButton>();
        b.normalSprite = "button";
        b.pressedSprite = "button_pressed";
        // A click delegate is added only when both target and method are given, so Button(name,
        // parent, null, null) makes a button that calls nothing.
        if (target != null && method != null) b.onClick.Add(new EventDelegate(target, method));
        if (labelKey != null || labelText != null)
            Label("Label", go.transform, labelText ?? labelKey, labelKey);
        return b;
    }

    public static UIButton Checkbox(string name, Transform parent, MonoBehaviour target, string method, string labelKey, string labelText)
    {
        UIButton b = Button(name, parent, target, method, labelKey, labelText);
        // Look reads these sprite names to report a checkbox as off or on.
        b.normalSprite = "checkbox1";
        b.pressedSprite = "checkbox2";
        return b;
    }

    public static T Tween<T>(GameObject go, float duration, bool enabled = false) where T : UITweener
    {
        T t = go.AddComponent<T>();
        t.duration = duration;
        // Tweens are created disabled unless asked, so they play only once something enables them.
        t.enabled = enabled;
        return t;
    }

    public static TweenAlpha Fade(GameObject go, float from, float to, float duration, bool enabled = false)
    {
        TweenAlpha t = Tween<TweenAlpha>(go, duration, enabled);
        t.from = from;
        t.to = to;
        return t;
    }

    public static UIPopupList Popup(string name, Transform parent, MonoBehaviour target, string method)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<UISprite>().SetDimensions(300, 60);
        UIPopupList p = go.AddComponent<UIPopupList>();
        // Starts with an empty list for the owning screen to fill.
        p.items = new List<string>();
        p.onChange.Add(new EventDelegate(target, method));
        return p;
    }

    public static UIScrollBar ScrollBar(string name, Transform parent, MonoBehaviour target, string method)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<UISprite>().SetDimensions(400, 40);
        UIScrollBar s = go.AddComponent<UIScrollBar>();
        // A null target adds no change handler, as for the settings screen's outer "Scroll Bar".
        if (target != null) s.onChange.Add(new EventDelegate(target, method));
        return s;
    }

    // Finds a scene object built by the world half (e.g. a shop anchor).
    static GameObject SceneObject(string name)
    {
        // Scans all scene objects, inactive ones too, and returns the first exact name match or
        // null. The world must already be built for the lookup to succeed, which Game.Boot's scene
        // builders ensure.
        foreach (GameObject o in EngineLoop.SceneObjects)
            if (o != null && o.name == name) return o;
        return null;
    }
}
