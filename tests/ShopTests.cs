/*
 * Plays the shop and the full-game unlock. A second HostRun.Play on the same folder reads back the
 * saved coins, items and unlock state. The last test instead boots the game in this process and
 * sends commands with Game.Execute. It sets static state such as GameController.LevelIndex and
 * Account directly.
 */
using Prime31;
using UnityEngine;
using Xunit;

// The shop and the full-game unlock: coins, owned items, and billing that answers unpaid.
public class ShopTests
{
    [Fact]
    public void BuyingTakesCoinsAndTheItemStaysOwnedAfterARestart()
    {
        string folder = HostRun.NewFolder();
        // The first purchase fails for lack of coins. AdsButton is then pressed before the same
        // item is bought again, and that purchase is reported to Firebase.
        string output = HostRun.Play(folder, "click CustomizeButton", "click ShopItem-30", "click ShopBuyButton", "look",
            "click DialogButton1", "click AdsButton", "click CustomizeButton", "click ShopItem-30", "click ShopBuyButton", "look");
        Assert.Contains("label DialogScreenText: Not enough coins.", output);
        Assert.Contains("label CoinsLabel: 10", output);
        Assert.Contains("[Firebase] ItemBought ItemIndex=30", output);

        // The restart reads the saved file: the coin count stays at 10 and the owned item shows no
        // 40 price.
        output = HostRun.Play(folder, "click CustomizeButton", "click ShopItem-30", "look");
        Assert.Contains("label CoinsLabel: 10", output);
        Assert.DoesNotContain("label BuyPriceLabel: 40", output);
    }

    [Fact]
    public void CompleteGameItemsCannotBeBought()
    {
        string output = HostRun.Play(HostRun.NewFolder(), "click CustomizeButton", "click ShopItem-13", "look");
        Assert.Contains("label BuyCenterLabel: Finish the game to unlock", output);
        // A fresh save cannot continue, and this item's buy button stays disabled.
        Assert.Contains("disabled: ContinueButton, ShopBuyButton", output);
    }

    // The shop opened from the menu closes back to the menu (by its button or Escape); opened at the home's
    // mirror, it closes back to play.
    [Fact]
    public void ShopClosesBackToWhereItWasOpened()
    {
        string folder = HostRun.NewFolder();
        // Seeding one passed level makes ContinueButton usable, so play can reach the home's shop
        // zone.
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "playerprefs.json"), "{\"ints\":{\"levelsPassed\":1}}");
        string output = HostRun.Play(folder, "click CustomizeButton", "click ShopCloseButton", "look", "click CustomizeButton",
            "key Escape", "look", "click ContinueButton", "wait 1", "walk ShopZone", "click ActionButton", "look",
            "click ShopCloseButton", "look");
        string[] looks = PlayTests.Looks(output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("screens: main menu\n", looks[0]);
        Assert.Contains("screens: main menu\n", looks[1]);
        Assert.Contains("screens: shop\n", looks[2]);
        Assert.Contains("screens: HUD\n", looks[3]);
        // After the shop closes, play resumes next to the mirror, so the action offered is
        // "change".
        Assert.Contains("action: change", looks[3]);
    }

    [Fact]
    public void UnpaidUnlockLeavesChaptersSixToNineLocked()
    {
        string folder = HostRun.NewFolder();
        string output = HostRun.Play(folder, "click CustomizeButton", "click ShopItem-4", "click ShopBuyButton",
            "click CustomizeButton", "click NewGameButton", "click BuyUnlockButton", "look");
        // Billing answers unpaid, so the unlock button is still shown and chapter 6 gets no label.
        Assert.Contains("purchase failed", output);
        Assert.Contains("BuyUnlockButton", output);
        Assert.DoesNotContain("6/Label", output);

        // After a restart the chapters stay locked, so no unlock was saved.
        output = HostRun.Play(folder, "click NewGameButton", "look");
        Assert.DoesNotContain("6/Label", output);
    }

    // The only test that runs the game in the test process: the stand-in's purchase approval is a test's own call.
    [Fact]
    public void BoughtUnlockOpensChaptersSixToNineAndEachChapterLoads()
    {
        // Saves go to a new folder so this in-process run starts with no earlier progress.
        PlayerPrefs.FilePath = System.IO.Path.Combine(HostRun.NewFolder(), "playerprefs.json");
        Game.Boot();
        GameController.LevelIndex = 7;
        // Before the unlock, any higher level index is clamped to the free chapters.
        Assert.Equal(GameController.FREE_LEVELS_QUANTITY, GameController.LevelIndex);
        // Only the next purchase is approved, so BuyUnlockButton succeeds here.
        GoogleIAB.ApproveNextPurchaseForTest();
        Game.Execute("click NewGameButton");
        Game.Execute("click BuyUnlockButton");
        string output = Game.Execute("look");
        Assert.Contains("label 9/Label: Chapter 9", output);
        // Buying the unlock also turns ads off.
        Assert.False(Account.IsAdsEnabled);
        GameController.LevelIndex = 7;
        // After the unlock, index 7 is kept as set.
        Assert.Equal(7, GameController.LevelIndex);
        // the last chapter passed unlocks the 'completegame' items: the shop offers to put them on
        Account.LevelsPassed = GameController.LEVELS_QUANTITY;
        Game.Execute("click CustomizeButton");
        Game.Execute("click ShopItem-23");
        Assert.Contains("label BuyCenterLabel: Put on", Game.Execute("look"));

        // with the unlock, every chapter's school loads its level data and spawns its NPCs
        var errors = new System.IO.StringWriter();
        System.IO.TextWriter stderr = System.Console.Error;
        // Anything the scene loads write to standard error is captured here, so the final
        // assertion can require that nothing was written.
        System.Console.SetError(errors);
        try
        {
            for (int level = 1; level <= GameController.LEVELS_QUANTITY; level++)
            {
                GameController.LevelIndex = level;
                // Loads scene 1 for the chosen chapter, then runs the engine loop before counting.
                EngineLoop.LoadScene(1);
                EngineLoop.Run(1);
                LevelMeta meta = GameController.Instance().levelMeta;
                int spawned = 0;
                // Only tagged objects that carry an NpcController count, and the total must equal
                // the chapter's npcs entries.
                foreach (string tag in new[] { "NPC", "Teacher", "Target", "Senpai" })
                    foreach (GameObject npc in GameObject.FindGameObjectsWithTag(tag))
                        if (npc.GetComponent<NpcController>() != null) spawned++;
                Assert.Equal(meta.npcs.Length, spawned);
            }
        }
        finally
        {
            // Standard error is restored even when an assertion fails, so later code writes to the
            // real console again.
            System.Console.SetError(stderr);
        }
        // The loads of all chapters wrote nothing to standard error.
        Assert.Equal("", errors.ToString());
    }
}
