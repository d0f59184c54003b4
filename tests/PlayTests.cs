/*
 * Runs the game from scripted commands through HostRun.Play and checks the text that each `look`
 * printed. Looks keeps those printouts in script order, and DayTime reads the day clock from one
 * of them. The assertions pick looks by position, so adding or removing a `look` in a script moves
 * every later index.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Chapter 1 from a fresh game: the pause screen, the cut scene and the tutorial hints.
public class PlayTests
{
    // what each `look` printed, in order
    public static string[] Looks(string output)
    {
        // Each command's echo follows a "\n> " prompt, so a chunk starting with "look\n" holds one
        // look's text up to the next prompt.
        return output.Split(new[] { "\n> " }, System.StringSplitOptions.None).Where(c => c.StartsWith("look\n")).ToArray();
    }

    static int DayTime(string look)
    {
        // A look without "day time N s" leaves the group empty, and int.Parse then throws, which
        // fails the test.
        return int.Parse(Regex.Match(look, @"day time (\d+) s").Groups[1].Value);
    }

    [Fact]
    public void PauseStopsTheDayAndItsButtonsResumeRestartOrLeave()
    {
        // This script prints eight looks: before pausing, paused, resumed, the restart question,
        // after declining it, after accepting it, the main-menu question, and after accepting
        // that.
        string[] looks = Looks(HostRun.Play(HostRun.NewFolder(), "click NewGameButton", "click 1", "wait 3", "key Escape",
            "wait 2", "look", "key Escape", "wait 3", "look", "click ResumeButton", "wait 3", "look",
            "click PauseButton", "click RestartButton", "look", "click DialogButton2", "look",
            "click RestartButton", "click DialogButton1", "wait 3", "look",
            "key Escape", "wait 2", "click PauseButton", "click MainMenuButton", "look", "click DialogButton1", "wait 3", "look"));
        Assert.Contains("screens: HUD\n", looks[0]);
        Assert.Contains("screens: HUD, pause\n", looks[1]);
        // The two waits while paused leave the day time where it was.
        Assert.Equal(DayTime(looks[0]), DayTime(looks[1]));
        // The 3 s wait after ResumeButton should add at least 2 s to the clock.
        Assert.True(DayTime(looks[2]) >= DayTime(looks[1]) + 2);
        Assert.DoesNotContain("paused", looks[2]);
        Assert.Contains("label DialogScreenText: Restart the day?", looks[3]);
        // DialogButton2 turns down the restart, so the game stays paused.
        Assert.Contains("screens: HUD, pause\n", looks[4]);
        // Accepting the restart sets the day time back to 0 and starts the chapter's opening cut
        // scene again.
        Assert.Contains("scene: school, chapter 1, beforeLessons, day time 0 s", looks[5]);
        Assert.Contains("cut scene CutScene-1-1", looks[5]);
        Assert.Contains("label DialogScreenText: Go back to the main menu?", looks[6]);
        Assert.Contains("scene: home", looks[7]);
        Assert.Contains("screens: main menu", looks[7]);
    }

    [Fact]
    public void CutSceneStepsInFrenchAndHintsFollowTheTutorialUntilTurnedOff()
    {
        // This script prints seven looks: the first cut-scene line, after NextButton, after two
        // Space presses, a wait, after the Weapon action, the pause menu with hints off, and a
        // final wait.
        string[] looks = Looks(HostRun.Play(HostRun.NewFolder(), "click SettingsButton", "select LanguagePopup French",
            "click SettingsCloseButton", "wait 3", "click NewGameButton", "click 1", "wait 3", "look",
            "click NextButton", "wait 1", "look", "key Space", "key Space", "wait 2", "look", "wait 46", "look",
            "walk Weapon", "click ActionButton", "wait 46", "look",
            "click PauseButton", "click HintsButton", "look", "click ResumeButton", "wait 45", "look"));
        Assert.Contains("label CutSceneText: Un nouveau jour. Aujourd'hui, Senpai sera à moi.", looks[0]);
        Assert.Contains("cut scene CutScene-1-1", looks[1]);
        Assert.DoesNotContain("CutSceneText", looks[1]);
        Assert.Contains("screens: HUD\n", looks[2]);
        Assert.Contains("bubble Player(Clone): Il me faut quelque chose de tranchant...", looks[3]);
        Assert.Contains("bubble Player(Clone): Où se cache-t-elle ?", looks[4]);
        Assert.Contains("toggles: HintsButton off", looks[5]);
        // The 45 s wait with hints off produces no player bubble.
        Assert.DoesNotContain("bubble Player(Clone)", looks[6]);
    }
}
