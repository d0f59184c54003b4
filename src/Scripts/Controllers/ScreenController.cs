/*
 * Creates and toggles the game's UI screens from prefabs under Resources, and routes the Escape
 * key to whichever screen should consume it. Screens loaded on demand are cached in private
 * fields. The dialog is reused until HideDialogScreen destroys it; after that, Unity's null check
 * makes the next ShowDialogScreen load a fresh copy. Update checks the dialog, pause, shop and
 * exam screens in that fixed order and handles Escape on at most one of them per press, raising
 * OnEscapePressed only when none of them is open.
 */
#region

using System;
using UnityEngine;

#endregion

public class ScreenController : MonoBehaviour
{
    public event Action OnEscapePressed;

    private GameObject dialogScreen;
    private GameObject dialogLabel;
    private GameObject loadingScreen;
    private GameObject examScreen;

    public GameObject mainScreen;
    public GameObject pauseScreen;

    /// <summary>
    /// Looks the controller up by object name on every call and caches nothing, so the scene must
    /// contain an object named ScreenController that carries this component.
    /// </summary>
    public static ScreenController Instance()
    {
        return GameObject.Find("ScreenController").GetComponent<ScreenController>();
    }

    /// <summary>
    /// Hiding only deactivates the screen. When showing, onClose is added to
    /// PauseScreen.OnCloseCallback alongside any handlers that were attached earlier.
    /// </summary>
    public void ShowPauseScreen(bool isEnabled, bool canBeClosed = true, Action onClose = null)
    {
        pauseScreen.SetActive(isEnabled);
        if (isEnabled)
        {
            PauseScreen cmp = pauseScreen.GetComponent<PauseScreen>();
            cmp.CanBeClosed = canBeClosed;
            cmp.OnCloseCallback += onClose;
        }
    }

    public void ShowDialogScreen(bool isEnabled, string text = "",
                                 string button1Text = "", string button2Text = "",
                                 Action OnButton1Clicked = null, Action OnButton2Clicked = null, DialogScreen.WindowButtonNumber windowButtonNumber = DialogScreen.WindowButtonNumber.two)
    {
        if (dialogScreen == null)
        {
            dialogScreen = LoadScreen("Screens/DialogScreen");
        }

        var cmp = dialogScreen.GetComponent<DialogScreen>();
        // Handlers from the previous use are cleared before new ones are attached, and also when
        // hiding, so a reused dialog never fires stale callbacks.
        cmp.ClearEvents();
        if (isEnabled)
        {
            cmp.textLabel.text = text;
            cmp.button1Label.text = button1Text;
            cmp.button2Label.text = button2Text;

            cmp.OnButton1Clicked += OnButton1Clicked;
            cmp.OnButton2Clicked += OnButton2Clicked;

            cmp.SetNumberOfButtons(windowButtonNumber);
        }

        dialogScreen.SetActive(isEnabled);
    }

    public void ShowDialogLabel(string text = "")
    {
        // Loads a new instance on every call, and the reference to any earlier label is
        // overwritten.
        dialogLabel = LoadScreen("Screens/DialogLabel");
        var cmp = dialogLabel.GetComponent<DialogScreen>();
        cmp.ClearEvents();
        cmp.textLabel.text = text;
        dialogLabel.SetActive(true);
    }

    public void HideDialogScreen()
    {
        Destroy(dialogScreen);
    }

    public GameObject ShowLoadingScreen()
    {
        if (loadingScreen == null)
        {
            loadingScreen = LoadScreen("Screens/LoadingScreen");
        }

        return loadingScreen;
    }

    public GameObject LoadScreen(string path)
    {
        // The screen is parented to this controller's parent with scale one and position zero, so
        // it sits at the origin of the same UI container whatever the prefab's own transform was.
        var screen = Instantiate(Resources.Load(path) as GameObject);
        screen.transform.parent = transform.parent;
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;

        return screen;
    }

    public void LoadExamScreen()
    {
        examScreen = LoadScreen("Screens/Tests/Exam-Test-Screen");
    }

    public ExamScreen GetExamScreen()
    {
        return examScreen == null ? null : examScreen.GetComponent<ExamScreen>();
    }

    private void Update()
    {
        // Escape is ignored while no UI camera exists.
        if (!UICamera.mainCamera)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (dialogScreen && dialogScreen.active)
            {
                var cmp = dialogScreen.GetComponent<DialogScreen>();
                cmp.Button2Clicked();
            }
            else
                if (pauseScreen && pauseScreen.active)
                {
                    var cmp = pauseScreen.GetComponent<PauseScreen>();
                    cmp.OnClose();
                }
                else
                    if (mainScreen && mainScreen.GetComponent<MainScreen>().shopPanel.active)
                    {
                        var cmp = mainScreen.GetComponent<MainScreen>();
                        cmp.StopShopping();
                    }
                    else
                        if (examScreen && examScreen.active)
                        {
                            var cmp = examScreen.GetComponent<ExamScreen>();
                            cmp.DoneTest();
                        }
                        else
                        {
                            if (OnEscapePressed != null)
                                OnEscapePressed();
                        }
        }
    }
}
