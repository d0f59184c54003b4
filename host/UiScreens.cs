// Host: the "Screens/..." prefabs that ScreenController, HUD and ShopScreen load (dialogs, loading screen,
// bubbles and icons over heads, shop item and line, the exam sheet, the cut scenes).
using UnityEngine;

public static partial class Ui
{
    /// <summary>
    /// Every cut scene built below gets this many frame textures and stepFrames slots, so changing
    /// the value changes all of them at once.
    /// </summary>
    public const int CutSceneFrames = 3;

    /// <summary>
    /// Only delegates are stored here. BuildDialog and the other builders run later, each time the
    /// registered code invokes its delegate for that path.
    /// </summary>
    static void RegisterScreenPrefabs()
    {
        // One builder serves two paths, and the bool decides whether buttons are added.
        Resources.RegisterPrefab("Screens/DialogScreen", () => BuildDialog("DialogScreen", true));
        Resources.RegisterPrefab("Screens/DialogLabel", () => BuildDialog("DialogLabel", false));
        Resources.RegisterPrefab("Screens/LoadingScreen", BuildLoading);
        Resources.RegisterPrefab("Screens/SpeechBubble", () => BuildBubble("SpeechBubble", "speech"));
        Resources.RegisterPrefab("Screens/ThoughtBubble", () => BuildBubble("ThoughtBubble", "thought"));
        Resources.RegisterPrefab("Screens/TaskBubble", BuildTaskBubble);
        Resources.RegisterPrefab("Screens/TaskIcon", BuildTaskIcon);
        Resources.RegisterPrefab("Screens/ShopItem", BuildShopItem);
        Resources.RegisterPrefab("Screens/ShopLine", BuildShopLine);
        Resources.RegisterPrefab("Screens/Tests/Exam-Test-Screen", BuildExam);
        // Both bounds are inclusive. With LEVELS_QUANTITY at 9, for example, this registers 10 × 2
        // = 20 paths, from CutScene-0-1 to CutScene-9-2.
        for (int level = 0; level <= GameController.LEVELS_QUANTITY; level++)
            for (int id = 1; id <= 2; id++)
            {
                // The name is declared inside the loop body, so each lambda captures its own copy.
                // C# for-loop variables are shared across iterations, so capturing level or id
                // directly would make every lambda build the name from their final values.
                string name = "CutScene-" + level + "-" + id;
                Resources.RegisterPrefab("Screens/CutScenes/" + name, () => BuildCutScene(name));
            }
    }

    // A dialog window with one or two buttons ("DialogButton1" yes/ok, "DialogButton2" no), or (withButtons false)
    // a plain message (DialogLabel: day over, caught, ...).
    static GameObject BuildDialog(string name, bool withButtons)
    {
        GameObject go = Node(name, null);
        // Panel depths set in this file order the screens: loading 100, dialogs 50, exam 40, cut
        // scenes 30. In NGUI, a panel with a higher depth draws on top.
        go.AddComponent<UIPanel>().depth = 50;
        DialogScreen d = go.AddComponent<DialogScreen>();
        Texture("DialogBackground", go.transform, 900, 400);
        // The text label's name comes from the screen name, giving DialogScreenText or
        // DialogLabelText.
        d.textLabel = Label(name + "Text", go.transform, "");
        // Without buttons, button1Label and button2Label are left unassigned here.
        if (withButtons)
        {
            UIButton b1 = Button("DialogButton1", go.transform, d, "Button1Clicked");
            // The two buttons sit side by side, 400 units apart (x ±200), below the text at y
            // -120.
            b1.transform.localPosition = new Vector3(-200, -120, 0);
            d.button1Label = Label("DialogButton1Label", b1.transform, "");
            UIButton b2 = Button("DialogButton2", go.transform, d, "Button2Clicked");
            b2.transform.localPosition = new Vector3(200, -120, 0);
            d.button2Label = Label("DialogButton2Label", b2.transform, "");
        }
        return go;
    }

    static GameObject BuildLoading()
    {
        GameObject go = Node("LoadingScreen", null);
        go.AddComponent<UIPanel>().depth = 100;
        LoadingScreen l = go.AddComponent<LoadingScreen>();
        Texture("LoadingBackground", go.transform, 1920, 1080);
        Label("LoadingLabel", go.transform, "Loading...", "ui.loading");
        // The bar starts empty, with a fillAmount of 0.
        l.progressBar = Texture("LoadingProgress", go.transform, 800, 40);
        l.progressBar.fillAmount = 0;
        return go;
    }

    // SpeechBubble.Init finds its UILabel and UITexture among the children.
    static GameObject BuildBubble(string name, string sprite)
    {
        GameObject go = Node(name, null);
        go.AddComponent<SpeechBubble>();
        Texture(name + "Background", go.transform, 300, 120);
        Label(name + "Text", go.transform, "");
        return go;
    }

    // SpeechBubbleWithTask: after a few seconds its label moves into the HUD's task line (GoalLabelAnchor).
    static GameObject BuildTaskBubble()
    {
        GameObject go = Node("TaskBubble", null);
        SpeechBubbleWithTask b = go.AddComponent<SpeechBubbleWithTask>();
        // Unlike the plain bubbles, this one has its background, icon and label assigned directly
        // to fields.
        b.bubble = Texture("TaskBubbleBackground", go.transform, 360, 140);
        b.iconSprite = Sprite("TaskBubbleIcon", go.transform, "task-kill");
        b.label = Label("TaskLabel", go.transform, "");
        Fade(b.label.gameObject, 1f, 0f, 1f);
        return go;
    }

    static GameObject BuildTaskIcon()
    {
        GameObject go = Node("TaskIcon", null);
        go.AddComponent<TaskIcon>();
        Sprite("TaskIconSprite", go.transform, "");
        return go;
    }

    // One shop cell: click it (renamed "ShopItem-<id>" by the host once filled) to preview the item.
    static GameObject BuildShopItem()
    {
        GameObject go = Node("ShopItem", null);
        go.AddComponent<UISprite>().SetDimensions(360, 360);
        ShopItem item = go.AddComponent<ShopItem>();
        // Gives item.data a fresh ShopItemData, so data is not null before the cell is filled.
        item.data = new ShopItemData();
        UIButton b = go.AddComponent<UIButton>();
        // A click calls the item's OnSelected, named by string.
        b.onClick.Add(new EventDelegate(item, "OnSelected"));
        Transform t = go.transform;
        item.activeBgSprite = Sprite("ActiveBg", t, "selected", 360, 360);
        // The selection highlight starts switched off.
        item.activeBgSprite.enabled = false;
        item.itemIcon = Texture("ItemIcon", t, 200, 200);
        item.titleLabel = Label("ItemTitle", t, "");
        item.priceLabel = Label("ItemPrice", t, "");
        item.coinIcon = Sprite("ItemCoinIcon", t, "coin");
        // Both the coin and the money icon are created for every cell.
        item.realMoneyIcon = Sprite("ItemMoneyIcon", t, "dollar");
        return go;
    }

    static GameObject BuildShopLine()
    {
        GameObject go = Node("ShopLine", null);
        // A 1100x60 row used as a section heading between shop items.
        go.AddComponent<UIWidget>().SetDimensions(1100, 60);
        Label("ShopSection", go.transform, "");
        return go;
    }

    // Three pages; each "PageN/page" holds TitleLabel, QuestionLabel and Answer-1..3 (buttons with a "Label").
    static GameObject BuildExam()
    {
        GameObject go = Node("Exam-Test-Screen", null);
        go.AddComponent<UIPanel>().depth = 40;
        ExamScreen e = go.AddComponent<ExamScreen>();
        Transform t = go.transform;
        e.onScreenTransform = Node("OnScreen", t).transform;
        // Sits 2000 units to the left of OnScreen.
        e.outOfScreenTransform = Node("OutOfScreen", t, -2000, 0).transform;
        // The array size matches the loop's three pages.
        e.pages = new GameObject[3];
        // Button Answer-j calls method AnswerJ. With j counting from 1, the lookup uses answers[j
        // - 1], so Answer-2 calls Answer2.
        string[] answers = { "Answer1", "Answer2", "Answer3" };
        for (int i = 0; i < 3; i++)
        {
            GameObject page = Node("Page" + (i + 1), t);
            page.AddComponent<UIWidget>().SetDimensions(900, 1000);
            Tween<TweenTransform>(page, 0.5f);
            Fade(page, 1f, 0f, 0.5f);
            GameObject sheet = Node("page", page.transform);
            Label("TitleLabel", sheet.transform, "");
            Label("QuestionLabel", sheet.transform, "");
            for (int j = 1; j <= 3; j++)
            {
                UIButton a = Button("Answer-" + j, sheet.transform, e, answers[j - 1]);
                // The answers stack downward at y -100, -200 and -300.
                a.transform.localPosition = new Vector3(0, -100 * j, 0);
                Label("Label", a.transform, "");
            }
            e.pages[i] = page;
        }
        e.buttonPrev = Button("ExamPrevButton", t, e, "PrevPage", "ui.test.prev", "<").gameObject;
        e.buttonNext = Button("ExamNextButton", t, e, "NextPage", "ui.test.next", ">").gameObject;
        // Starts showing page "1".
        e.pageLabel = Label("ExamPageLabel", t, "1");
        e.markLabel = Label("ExamMarkLabel", t, "");
        UIButton done = Button("ExamDoneButton", t, e, "DoneTest");
        e.buttonDoneLabel = Label("ExamDoneLabel", done.transform, "Done", "ui.test.button_done");
        return go;
    }

    // A cut scene: frames shown one by one (NextButton or Space/Enter), SkipButton (or Escape) closes it.
    static GameObject BuildCutScene(string name)
    {
        GameObject go = Node(name, null);
        go.tag = "CutSceneScreen";
        go.AddComponent<UIPanel>().depth = 30;
        CutSceneScreen c = go.AddComponent<CutSceneScreen>();
        // The cut scene's own AudioSource, kept in audioSource.
        c.audioSource = go.AddComponent<AudioSource>();
        Fade(go, 1f, 0f, 1f);
        Transform t = go.transform;
        // The loop fills stepFrames with Frame1 to Frame3 (for CutSceneFrames = 3), each a
        // full-screen 1920x1080 texture.
        c.stepFrames = new GameObject[CutSceneFrames];
        for (int i = 0; i < CutSceneFrames; i++)
        {
            UITexture frame = Texture("Frame" + (i + 1), t, 1920, 1080, false);
            Fade(frame.gameObject, 1f, 0f, 1f);
            c.stepFrames[i] = frame.gameObject;
        }
        // The text sits near the bottom, at y -400, on its own nested UIPanel, which is stored as
        // textPanel.
        GameObject text = Node("TextPanel", t, 0, -400, false);
        c.textPanel = text.AddComponent<UIPanel>();
        c.textLabel = Label("CutSceneText", text.transform, "");
        // Next is placed bottom-right at (850, -480), and Skip top-right at (850, 480).
        Button("NextButton", t, c, "OnNextStep", "ui.cutscene.next", "Next").transform.localPosition = new Vector3(850, -480, 0);
        Button("SkipButton", t, c, "OnSkip", "ui.cutscene.skip", "Skip").transform.localPosition = new Vector3(850, 480, 0);
        return go;
    }
}
