using System.Linq;
using Xunit;

// Chapter 1's extras as a user finds them: the president's quest (QuestDistractEriko), the tea desk,
// a kill in the toilet, and pushing Rika off the roof with empty hands.
public class ExtrasTests
{
    /// <summary>
    /// Unlike ChapterTests' Start, no weapon is taken here. The roof push needs empty hands.
    /// </summary>
    static readonly string[] Start = { "click NewGameButton", "click 1", "wait 3", "key Escape" };

    static string[] With(params string[] more)
    {
        return Start.Concat(more).ToArray();
    }

    // Takumi asks for Eriko, the girl tells her, Eriko answers; then a cup of tea upstairs
    [Fact]
    public void ThePresidentsQuestTalksAndTeaUnlocksItsAchievement()
    {
        string output = HostRun.Play(HostRun.NewFolder(), With("walk Takumi", "wait 0.5", "look", "click ActionButton",
            "wait 1", "look", "wait 5", "look", "wait 5", "walk Eriko", "wait 0.5", "click ActionButton", "wait 1", "look",
            "wait 5", "look", "walk TeaDesk", "look", "click ActionButton", "wait 1"));
        // The action button turns to dialog and names Takumi before he is talked to.
        Assert.Contains("action: dialog\nlabel ActionLabel: Takumi", output);
        Assert.Contains("bubble NPC-Default(Clone)Takumi: Eriko? Tell her to come and see me.", output);
        Assert.Contains("bubble NPC-Default(Clone)Takumi: I need her at the council.", output);
        Assert.Contains("bubble Player(Clone): The president wants to see you.", output);
        Assert.Contains("bubble NPC-Default(Clone)Eriko: Really? I'll go right away.", output);
        Assert.Contains("action: chair", output);
        // Sitting at the tea desk is what unlocks this achievement.
        Assert.Contains("[PlayGames] achievement unlocked achievement_drink_tea", output);
    }

    // after lessons Shinji smokes on the bench in the toilet: killed there, he unlocks both achievements
    [Fact]
    public void KillingTheSmokerInTheToiletUnlocksBothAchievements()
    {
        // 150 s reaches the time after lessons. The 30 s on the bench give Shinji time to come to
        // smoke.
        string output = HostRun.Play(HostRun.NewFolder(), With("walk Weapon", "click ActionButton", "wait 150",
            "walk Bench-Smoke", "wait 30", "walk Shinji", "wait 0.5", "click ActionButton", "wait 1"));
        Assert.Contains("Player enter toilet", output);
        Assert.Contains("[PlayGames] achievement unlocked achievement_kill_in_toilet", output);
        Assert.Contains("[PlayGames] achievement unlocked achievement_smoking_kills", output);
    }

    // after lessons Rika stands alone at the roof's edge: unarmed, the action button pushes her off
    [Fact]
    public void PushingTheTargetOffTheRoofKillsHerAndUnlocksTheAchievement()
    {
        string output = HostRun.Play(HostRun.NewFolder(), With("walk Talk-Circle_Roof_id2", "wait 170", "walk Target",
            "wait 0.5", "look", "click ActionButton", "wait 6", "look"));
        // Even unarmed, the action near Rika offers takearms1.
        Assert.Contains("action: takearms1\nlabel ActionLabel: Rika", output);
        // No weapon line appears anywhere, so the kill was made with empty hands.
        Assert.DoesNotContain("weapon:", output);
        Assert.Contains("[PlayGames] achievement unlocked achievement_push_off_the_roof", output);
        Assert.Contains("label TaskLabel: Hide the body!", output);
    }
}
