using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Chapters played as a user plays them: chapter 1 passed (shovel, kill, bury, confess), the ways to lose
// it (an innocent killed before a teacher: NpcTests), the nightmare chapter 2 once chapter 1 is passed, and chapter 5.
public class ChapterTests
{
    /// <summary>
    /// The shared opening of a chapter-1 run: a new game, chapter 1, Escape after the cut scene's
    /// first 3 s to reach play, then the weapon is taken up.
    /// </summary>
    static readonly string[] Start = { "click NewGameButton", "click 1", "wait 3", "key Escape", "walk Weapon", "click ActionButton" };

    // Chapter 1 passed once for the tests that need it: Rika is alone on the roof after lessons (senpai is
    // in the cafe), grave_04 by the stairwell is dug open beforehand; the day ends at about 276 s.
    static readonly Lazy<string[]> ChapterOne = new Lazy<string[]>(() =>
    {
        // Runs only once, however many tests read it, because each play through chapter 1 takes
        // minutes of game time.
        string folder = HostRun.NewFolder();
        string output = HostRun.Play(folder, Concat(Start, "wait 1", "walk grave_04", "click ActionButton", "wait 5",
            "walk Talk-Circle_Roof_id2", "wait 112", "walk Target", "wait 0.5", "look", "click ActionButton", "wait 3.5",
            "look", "click ActionButton", "wait 5", "look", "walk grave_04", "click ActionButton", "wait 2", "look",
            "click ActionButton", "walk Senpai", "look", "click ActionButton", "wait 16", "look", "click SkipButton", "wait 5", "look"));
        // Element 0 is the folder with the saved progress and element 1 is the printed output; the
        // tests index the array this way.
        return new[] { folder, output };
    });

    static string[] Concat(string[] a, params string[] b)
    {
        return a.Concat(b).ToArray();
    }

    // a copy of the chapter-1 folder, for a test that changes the saved progress
    static string CopyOfChapterOne()
    {
        // The shared folder is only read here, so a test that plays on from the copy leaves
        // ChapterOne's saved progress as it was.
        string from = ChapterOne.Value[0], to = HostRun.NewFolder();
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // This keeps the path relative to the folder, with its leading separator. For example,
            // "/tmp/a/x/p.json" from "/tmp/a" becomes to + "/x/p.json".
            string copy = to + file.Substring(from.Length);
            // File.Copy does not create missing directories, so each subfolder is made first.
            // Empty subfolders are not copied.
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return to;
    }

    [Fact]
    public void ChapterOnePassedByKillingBuryingAndConfessingIsRewardedAndKept()
    {
        string output = ChapterOne.Value[1];
        Assert.Contains("action: takearms1", output);
        Assert.Contains("action: dragicon", output);
        Assert.Contains("bubble Player(Clone): Hide the body!", output);
        Assert.Contains("action: dontdrag", output);
        Assert.Contains("action: dig", output);
        Assert.Contains("label TaskLabel: Now confess to Senpai!", output);
        Assert.Contains("action: love", output);
        Assert.Contains("Chapter 1 passed: +100 coins", output);
        // The "\n" makes the screens line come right after the progress line, not just somewhere
        // in the output.
        Assert.Contains("coins 100, chapters passed 1\nscreens: HUD, cut scene CutScene-1-2", output);
        Assert.Contains("scene: home, coins 100, chapters passed 1", output);

        // This is a fresh host run on the same folder, so the coins and the enabled Continue must
        // come from saved progress.
        output = HostRun.Play(ChapterOne.Value[0], "look");
        Assert.Contains("label CoinsLabel: 100", output);
        Assert.Contains("buttons: ContinueButton", output);
    }

    [Fact]
    public void NightmareChapterTwoIsPassedByKillingItsTargetAndChapterThreeFollows()
    {
        // This plays on from a copy, because passing chapter 2 rewrites the progress that other
        // tests read from ChapterOne.
        string output = HostRun.Play(CopyOfChapterOne(), "click ContinueButton", "wait 3", "look", "click ActionButton",
            "wait 3", "look", "key Escape", "walk Weapon", "click ActionButton", "wait 1", "walk Target", "wait 0.5",
            "click ActionButton", "wait 8", "look", "click SkipButton", "wait 5", "look",
            "click ActionButton", "wait 3", "key Escape", "wait 90", "walk Senpai", "wait 0.5", "look");
        Assert.Contains("action: continueicon", output);
        Assert.Contains("scene: school, chapter 2", output);
        Assert.Contains("label TargetNameLabel: Koichi", output);
        Assert.Contains("Chapter 2 passed: +200 coins", output);
        Assert.Contains("cut scene CutScene-2-2", output);
        // 100 coins from chapter 1 plus 200 from chapter 2 gives 300.
        Assert.Contains("scene: home, coins 300, chapters passed 2", output);
        // chapter 3: in the lesson, the rival calls out when the girl comes close to senpai
        Assert.Contains("bubble NPC-Default(Clone)Angelina: Senpai! Wait for me!", output);
    }

    // Chapter 5 within the day: grave_04 dug before lessons end, Sakura killed on the roof after lessons and buried,
    // the grave dug open again for Kyoko, killed as she waits to go home; the storm is remarked on at 301 s.
    [Fact]
    public void ChapterFivePassedInTheDayWithBothRivalsBuried()
    {
        string folder = HostRun.NewFolder();
        // Saved progress is written before the first run, so Continue leads into chapter 5 without
        // playing chapters 1 to 4.
        File.WriteAllText(Path.Combine(folder, "playerprefs.json"), "{\"ints\":{\"levelsPassed\":4}}");
        string output = HostRun.Play(folder, "click ContinueButton", "wait 3", "click ActionButton", "wait 3", "click SkipButton",
            "walk Weapon-shovel(Clone)", "click ActionButton", "walk grave_04", "click ActionButton", "wait 5",
            "walk Talk-Circle_Roof_id2", "wait 5", "walk Sakura", "wait 3", "walk Sakura", "click ActionButton", "wait 3.5",
            "click ActionButton", "wait 2", "walk grave_04", "click ActionButton", "wait 2.5", "click ActionButton", "wait 5",
            "click ActionButton", "wait 5", "walk Kyoko", "click ActionButton", "wait 3.5", "click ActionButton", "wait 2",
            "walk grave_04", "click ActionButton", "wait 2.5",
            // a step away, or the action would take up Sakura's body again instead of closing the grave
            "touch Joystick 640 360", "drag Joystick 440 360", "wait 1", "untouch Joystick", "walk grave_04",
            "click ActionButton", "wait 5", "look", "walk Senpai", "click ActionButton", "look");
        // The storm remark is made at 301 s, so the run has reached the late part of the day.
        Assert.Contains("bubble Player(Clone): Nobody goes out in this rain.", output);
        Assert.Contains("bubble Player(Clone): Now confess to Senpai!", output);
        // The folder starts with no coins, so the coins-500 line checked below can only come from
        // this chapter's award.
        Assert.Contains("Chapter 5 passed: +500 coins", output);
        // passed with the confession's 4 s to spare before the day's 360 s
        Assert.True(int.Parse(Regex.Match(output, @"day time (\d+) s \(not in progress\), coins 500, chapters passed 5").Groups[1].Value) < 356);
    }

    [Fact]
    public void TheDayRunningOutEndsTheGame()
    {
        // 370 s is past the day's 360 s. No weapon is taken and nothing is done, so the day only
        // runs out.
        string output = HostRun.Play(HostRun.NewFolder(), "click NewGameButton", "click 1", "wait 3", "key Escape", "wait 370", "look");
        Assert.Contains("label DialogLabelText: The day is over. Senpai went home...", output);
        Assert.Contains("screens: HUD, pause, message", output);
        // With Resume disabled, the ended day cannot be taken up again from the pause screen.
        Assert.Contains("disabled: ResumeButton", output);
    }

    // Rika killed beside senpai as they go in to the lessons
    [Fact]
    public void SenpaiSeeingTheKillRunsAway()
    {
        string output = HostRun.Play(HostRun.NewFolder(), Concat(Start, "walk Target", "wait 0.5", "click ActionButton", "wait 3", "look"));
        Assert.Contains("label DialogLabelText: Senpai saw everything and ran away!", output);
        // A lost chapter leaves coins and chapters passed at zero.
        Assert.Contains("(not in progress), coins 0, chapters passed 0", output);
    }
}
