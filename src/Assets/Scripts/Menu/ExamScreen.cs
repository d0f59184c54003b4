/*
 * Runs a three-question exam with questions read once from an XML resource and drawn at random
 * from the account's pool. Pages slide and fade as the player moves between them, and input is
 * locked during each flip. Answering marks a choice orange, then moves to the first unanswered
 * page or, once every page has a choice, asks to submit. Submitting scores the answers, awards
 * coins and shows the result; a second confirmation closes the screen and returns control to the
 * player.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System;

public class ExamScreen : MonoBehaviour
{
    /// <summary>
    /// Static, so the XML is parsed only on the first load for all instances.
    /// </summary>
    static ExamMeta examMeta;
    private bool isDone;
    private bool isTestFinished = false;
    private bool CanNext { get { return currentPage < pages.Length - 1; } }
    private bool CanPrev { get { return currentPage > 0; } }

    public int currentPage;
    public GameObject[] pages;
    /// <summary>
    /// Sized to 3 in CreatePages and indexed by page; answer numbers are 1-based, matching the
    /// Answer-1 to Answer-3 label names, and realAnswers stays 0 on unanswered pages.
    /// </summary>
    public int[] correctAnswers;
    public int[] realAnswers;
    public Transform outOfScreenTransform;
    public Transform onScreenTransform;
    public GameObject buttonNext;
    public GameObject buttonPrev;
    public UILabel pageLabel;
    public UILabel markLabel;
    public UILabel buttonDoneLabel;
    private Color orange = new Color(1f, 2f / 3f, 0f);
    private Color green = new Color(0, 0.8f, 0.105882353f);
    private bool isInputEnabled = true;
    /// <summary>
    /// Holds page indices still without an answer, starting as 0, 1, 2; SetAnswer removes pages and
    /// goes to the first remaining one.
    /// </summary>
    List<int> doneAnswers = new List<int>();

    static void LoadTestData()
    {
        if (examMeta == null)
        {
            TextAsset bindata = (TextAsset)Resources.Load("Screens/Tests/ExamData", typeof(TextAsset));
            StringReader stringReader = new StringReader(bindata.text);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ExamMeta));
            examMeta = (ExamMeta)xmlSerializer.Deserialize(stringReader);
        }
    }

    private void CreatePages()
    {
        LoadTestData();

        int i =0;

        correctAnswers = new int[3];
        realAnswers = new int[3];

        foreach (var page in pages)
        {
            // Each pick is removed from the pool, which is refilled whenever fewer than three
            // entries remain before a draw.
            if (Account.AvailableExamAnswers.Count < 3)
            {
                Account.FillExamQuestions();
            }

            int index = UnityEngine.Random.Range(0, Account.AvailableExamAnswers.Count);
            int select = Account.AvailableExamAnswers[index];
            Account.AvailableExamAnswers.RemoveAt(index);
            
            page.transform.FindChild("page/TitleLabel").GetComponent<UILabel>().text = string.Format("{0:yyyy/MM/dd}\n", DateTime.Now) + I18n.GetString("npc.name.id0");
            page.transform.FindChild("page/QuestionLabel").GetComponent<UILabel>().text = I18n.GetString(examMeta.examItemData[select].question);
            correctAnswers[i] = examMeta.examItemData[select].correctAnswer;

            // Label j shows answer[j - 1], so answer index 0 goes to Answer-1.
            for (int j = 1; j < 4; j++)
            {
                page.transform.FindChild(string.Format("page/Answer-{0}/Label", j)).GetComponent<UILabel>().text = I18n.GetString(examMeta.examItemData[select].answer[j - 1]);
            }

            doneAnswers.Add(i);
            i++;
        }
    }

	// Use this for initialization
	void Start ()
    {
        GameController.ShowCursor(true);
        CreatePages();
        // Starting past the last page, one PrevPage per page brings pages 2, 1 and 0 back on
        // screen and leaves currentPage at 0; canIgnoreInput lets each flip run although the
        // previous one locked input.
        currentPage = pages.Length;
        foreach (var item in pages)
        {
            PrevPage(true);
        }
        // Player input stays off until CloseTest.
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().IsInputEnabled = false;
	}

    public void Answer1()
    {
        SetAnswer(1);
    }

    public void Answer2()
    {
        SetAnswer(2);
    }

    public void Answer3()
    {
        SetAnswer(3);
    }

    void SetAnswer(int answerIndex)
    {
        if (!isInputEnabled)
        {
            return;
        }
        realAnswers[currentPage] = answerIndex;
        if (doneAnswers.Contains(currentPage))
        {
            doneAnswers.Remove(currentPage);
        }

        if (isInputEnabled)
        {
            SetLabelColor(currentPage, answerIndex, orange);

            // Waits 0.5 seconds so the orange mark shows before pages move.
            StartCoroutine(Actions.DelayCall(() =>
            {
                if (CheckIfDone())
                {
                    // isDone stops later answer changes from reopening the submit dialog.
                    if (!isDone)
                    {
                        isDone = true;
                        DoneTest();
                    }
                }
                else if (doneAnswers.Count > 0)
                {
                    // Answering page 2 while page 0 is open gives n = -2, so two forced PrevPage
                    // flips; from page 0 with page 1 open, n = 1 and one NextPage.
                    int n = doneAnswers[0] - currentPage;
                    for (int i = 0; i < Mathf.Abs(n); i++)
                    {
                        if (n < 0)
                        {
                            PrevPage(true);
                        }
                        else
                        {
                            NextPage(true);
                        }
                    }
                }
            }, 0.5f));
        }
    }

    bool CheckIfDone()
    {
        int count = 0;

        foreach (var page in pages)
        {
            for (int i = 1; i < 4; i++)
            {
                if (page.transform.FindChild(string.Format("page/Answer-{0}/Label", i)).GetComponent<UILabel>().color == orange)
                {
                    count++;
                }
            }
            
        }

        // SetLabelColor leaves at most one orange label per page, so three orange labels mean
        // every page has an answer; this relies on exact Color equality with the orange field.
        return count == 3;
    }

    void SetLabelColor(int pageIndex, int answerIndex, Color c)
    {
        for (int i = 1; i < 4; i++)
        {
            pages[pageIndex].transform.FindChild(string.Format("page/Answer-{0}/Label", i)).GetComponent<UILabel>().color = 
                i == answerIndex ? c : Color.black;
        }
    }

    public void NextPage(bool canIgnoreInput = false)
    {
        if (CanNext)
        {
            if (isInputEnabled || canIgnoreInput)
            {
                // Locks answering and flipping during the animation; each flip starts its own
                // timer, and whichever ends first turns input back on. PrevPage locks for 1 second
                // instead of 0.5.
                isInputEnabled = false;
                StartCoroutine(Actions.DelayCall(() =>
                {
                    isInputEnabled = true;
                }, 0.5f));
                FlipPage(true); 
            }

        }
    }

    public void PrevPage(bool canIgnoreInput = false)
    {
        if (CanPrev)
        {
            if (isInputEnabled || canIgnoreInput)
            {
                isInputEnabled = false;
                StartCoroutine(Actions.DelayCall(() =>
                {
                    isInputEnabled = true;
                }, 1f));
                FlipPage(false); 
            }

        }
    }

    void FlipPage(bool isNext)
    {
        

        // Pages are stacked: forward moves the current page out, back brings the page before it
        // in. From page 1, Next moves page 1 out and currentPage becomes 2, while Prev moves page
        // 0 in and currentPage becomes 0.
        int pageIndex = isNext ? currentPage : currentPage - 1;
        currentPage += isNext ? 1 : -1;
        var tween = pages[pageIndex].GetComponent<TweenTransform>();
        var tweenA = pages[pageIndex].GetComponent<TweenAlpha>();

        tween.from = isNext ? onScreenTransform : outOfScreenTransform;
        tween.to = !isNext ? onScreenTransform : outOfScreenTransform;

        tween.ResetToBeginning();
        tween.PlayForward();
        tween.enabled = true;

        tweenA.from = isNext ? 1 : 0;
        tweenA.to = !isNext ? 1 : 0;

        tweenA.ResetToBeginning();
        tweenA.PlayForward();
        tweenA.enabled = true;

        CheckButtons();

    }

    void CheckButtons()
    {
        pageLabel.text = (currentPage + 1).ToString();
        buttonNext.GetComponent<UIButton>().isEnabled = CanNext;
        buttonNext.GetComponent<UIButton>().SetState(CanNext ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
        buttonPrev.GetComponent<UIButton>().isEnabled = CanPrev;
        buttonPrev.GetComponent<UIButton>().SetState(CanPrev ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
    }

    public void DoneTest()
    {
        // Before scoring this confirms submitting; afterwards the same call asks to close the
        // screen.
        if (!isTestFinished)
        {
            ScreenController.Instance().ShowDialogScreen
                (
                true,
                I18n.GetString("ui.test.message_has_done"),
                I18n.GetString("ui.dialog.yes"),
                I18n.GetString("ui.dialog.no"),
                () =>
                {
                    SetMarkForTest();
                },
                () => {
                    ScreenController.Instance().HideDialogScreen();
                },
                DialogScreen.WindowButtonNumber.two
                ); 
        }
        else
        {
            ScreenController.Instance().ShowDialogScreen
                (
                true,
                I18n.GetString("ui.test.message_close"),
                I18n.GetString("ui.dialog.yes"),
                I18n.GetString("ui.dialog.no"),
                () =>
                {
                    CloseTest();
                },
                () =>
                {
                    ScreenController.Instance().HideDialogScreen();
                },
                DialogScreen.WindowButtonNumber.two
                ); 
        }
        
    }

    void SetMarkForTest()
    {
        int mark = 0;
        isTestFinished = true;
        buttonDoneLabel.text = I18n.GetString("ui.test.button_close");
        ScreenController.Instance().HideDialogScreen();

        // Turns each correct answer green, replacing the orange mark where the player chose it.
        for (int i = 0; i < 3; i++)
        {
            pages[i].transform.FindChild(string.Format("page/Answer-{0}/Label", correctAnswers[i])).GetComponent<UILabel>().color = green;
        }

        for (int j = 0; j < 3; j++)
        {
            if (realAnswers[j] == correctAnswers[j])
            {
                mark++;
            }
        }

        // One coin per correct answer, so 0 to 3 coins.
        Account.Coins += mark;

        if (mark > 0)
        {
            HUD.Instance().ShowAddCoins(mark);
        }

        // Each mark from 0 to 3 picks a result text, and the NPC with this id replies if still
        // alive.
        int scientistId = 14;
        NpcController scientist = Quest.FindNpcById(scientistId);

        switch (mark)
        {
            case 0:
                markLabel.text = I18n.GetString("ui.dialogreplies.180");
                if (scientist.IsAlive)
                    scientist.Talk("ui.dialogreplies.176", SpeechBubble.white);
                break;
            case 1:
                markLabel.text = I18n.GetString("ui.dialogreplies.181");
                if (scientist.IsAlive)
                    scientist.Talk("ui.dialogreplies.177", SpeechBubble.white);
                break;
            case 2:
                markLabel.text = I18n.GetString("ui.dialogreplies.182");
                if (scientist.IsAlive)
                    scientist.Talk("ui.dialogreplies.178", SpeechBubble.white);
                break;
            case 3:
                markLabel.text = I18n.GetString("ui.dialogreplies.183");
                if (scientist.IsAlive)
                    scientist.Talk("ui.dialogreplies.179", SpeechBubble.white);
                break;
        }
    }

    public void CloseTest()
    {
        // Undoes what Start set by turning player input back on and hiding the cursor.
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().IsInputEnabled = true;
        ScreenController.Instance().HideDialogScreen();
        gameObject.SetActive(false);
        GameController.ShowCursor(false);
    }
}
