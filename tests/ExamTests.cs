/*
 * Plays chapter 1 through the host up to the player's desk and sits the exam. It checks, look by
 * look, the exam screen, the hand-in dialog, and the mark with its coins. It then checks paging
 * back and forth with chosen and correct answers labelled, and the player standing up again to a
 * bare HUD.
 */
using Xunit;

// The exam of an odd chapter: sitting at the player's desk in chapter 1.
public class ExamTests
{
    // The seeded engine draws the questions "Which gas...?" (answer 3), "Romeo and Juliet" (1) and "hexagon" (2);
    // the answers given are 3, 1, 1: a mark of 2 of 3.
    [Fact]
    public void TheDeskOpensTheExamOnceItsMarkGivesCoinsAndThePlayerStandsUp()
    {
        string output = HostRun.Play(HostRun.NewFolder(), "click NewGameButton", "click 1", "wait 3", "key Escape", "wait 2",
            "walk PlayersDesk", "click ActionButton", "wait 2", "where", "look",
            "click Answer-3", "wait 2", "click Answer-1", "wait 2", "click Answer-1", "wait 2", "look",
            "click DialogButton1", "wait 1", "look", "click ExamPrevButton", "wait 2", "look", "click ExamNextButton", "wait 2", "look",
            "click ExamDoneButton", "click DialogButton1", "wait 1", "click ActionButton", "wait 2", "where", "look",
            "click ActionButton", "wait 2", "look", "click ActionButton", "wait 1", "walk Talk-Circle_id5");
        // The indices used below follow the look commands in order: 0 open exam, 1 hand-in dialog,
        // 2 mark, 3 and 4 after Prev and Next, 5 and 6 after the two action clicks.
        string[] looks = PlayTests.Looks(output);
        // The where command reports the seated position at z 13.6, then 12.7 once the player has
        // stood up.
        Assert.Contains("player at 5 0 13.6", output);
        Assert.Contains("screens: HUD, exam\n", looks[0]);
        Assert.Contains("label QuestionLabel: Which gas do plants take in from the air?", looks[0]);
        Assert.Contains("label ExamPageLabel: 1", looks[0]);
        Assert.Contains("label DialogScreenText: Hand in your test?", looks[1]);
        Assert.Contains("label ExamMarkLabel: Mark: 2/3", looks[2]);
        // Two right answers from a fresh save at 0 coins give a total of 2, so the coin count and
        // the plus label both read 2.
        Assert.Contains("coins 2,", looks[2]);
        Assert.Contains("label HudCoinsLabel: 2", looks[2]);
        Assert.Contains("label HudCoinsPlusLabel: +2", looks[2]);
        Assert.Contains("label ExamPageLabel: 2", looks[3]);
        Assert.Contains("label ExamPageLabel: 3", looks[4]);
        Assert.Contains("label Answer-1/Label: Five (chosen)", looks[4]);
        Assert.Contains("label Answer-2/Label: Six (correct)", looks[4]);
        Assert.Contains("player at 5 0 12.7", output);
        Assert.Contains("screens: HUD\n", looks[5]);
        Assert.Contains("screens: HUD\n", looks[6]);
        Assert.Contains("walked to Talk-Circle_id5", output);
    }
}
