/*
 * Starts the host in fresh folders and checks the home menu. A new game leaves Continue and
 * chapters 2 to 5 locked, Escape asks before quitting, and the link, ads and achievements buttons
 * print what their services were asked to do.
 */
using Xunit;

// The home scene's main menu: what a fresh start shows, the chapter panel, and the menu's dialogs, links
// and services.
public class MenuTests
{
    [Fact]
    public void FreshStartLocksContinueAndOffersOnlyTheNextChapter()
    {
        string output = HostRun.Play(HostRun.NewFolder(), "look", "click NewGameButton", "look", "click 3", "wait 2", "look");
        Assert.Contains("screens: main menu", output);
        Assert.Contains("label CoinsLabel: 0", output);
        Assert.Contains("disabled: ContinueButton, 2, 3, 4, 5", output);
        Assert.Contains("label 5/Label: Chapter 5", output);
        Assert.DoesNotContain("6/Label", output);
        Assert.Contains("BuyUnlockButton", output);
        // A locked chapter only reports itself disabled, and no school scene is ever loaded.
        Assert.Contains("3 is disabled", output);
        Assert.DoesNotContain("scene: school", output);
    }

    [Fact]
    public void EscapeAsksBeforeQuitting()
    {
        string output = HostRun.Play(HostRun.NewFolder(), "key Escape", "look", "click DialogButton2", "look",
            "key Escape", "click DialogButton1", "look");
        Assert.Contains("screens: main menu, dialog", output);
        Assert.Contains("Application.Quit", output);
        int quit = output.IndexOf("Application.Quit");
        // Choosing the second dialog button must first return to the bare menu, before the second
        // Escape quits through the first button.
        Assert.True(output.IndexOf("screens: main menu\n") < quit);
        // After the quit the host stops reading commands, so the last look never echoes.
        Assert.DoesNotContain("> look", output.Substring(quit));
    }

    [Fact]
    public void LinksAdsAndAchievementsReachTheirServices()
    {
        string output = HostRun.Play(HostRun.NewFolder(), "click FacebookButton", "click BugReportButton",
            "click AdsButton", "click AchievementsButton", "look");
        Assert.Contains("Application.OpenURL https://www.facebook.com/SampleStudio", output);
        Assert.Contains("[Firebase] OnFacebook", output);
        Assert.Contains("[Ads] show rewardedVideo", output);
        // The rewarded video adds 50 coins to a fresh save's 0.
        Assert.Contains("label CoinsLabel: 50", output);
        Assert.Contains("[PlayGames]", output.Substring(output.IndexOf("> click AchievementsButton")));
    }
}
