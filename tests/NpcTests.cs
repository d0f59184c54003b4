using System.Linq;
using Xunit;

// NPCs of chapter 1: talk, hearing, remarks on the player's weapon, witnesses and the teacher.
public class NpcTests
{
    // At the gate nobody is in hearing; by the yard circle (a plain one, where Eriko and Shinji say its phrases in
    // turns: at 20 s Eriko the third) her talk is heard, and Shinji answers each talk with his next dialog reply (his
    // level data holds one, so the turn comes back to it).
    [Fact]
    public void NpcsAnswerInTurnAndAreHeardOnlyNearby()
    {
        // After 6 s at the gate nobody is in hearing. Then Shinji is walked to, talked to twice,
        // and left for the weapon.
        string[] looks = PlayTests.Looks(HostRun.Play(HostRun.NewFolder(), "click NewGameButton", "click 1", "wait 3",
            "key Escape", "wait 6", "look", "walk Shinji", "wait 1", "look", "click ActionButton", "wait 1", "look",
            "wait 3", "look", "click ActionButton", "wait 1", "look", "walk Weapon", "wait 3", "look"));
        // Shinji's level data holds only this reply, so every talk gets the same one.
        const string reply = "bubble NPC-Default(Clone)Shinji: The club meets after lessons.";
        Assert.DoesNotContain("bubble NPC", looks[0]);
        Assert.Contains("action: dialog", looks[1]);
        Assert.Contains("label ActionLabel: Shinji", looks[1]);
        Assert.Contains("bubble NPC-Default(Clone)Eriko: Someone disappeared yesterday.", looks[1]);
        Assert.Contains(reply, looks[2]);
        // 3 s later the reply's bubble is gone.
        Assert.DoesNotContain(reply, looks[3]);
        // The second talk brings the same reply back, because his single reply comes round again.
        Assert.Contains(reply, looks[4]);
        // At the weapon the yard circle is out of hearing.
        Assert.DoesNotContain("bubble NPC", looks[5]);
    }

    // Armed before the class: the NPCs remark on the shovel; killing Shinji at his desk: his neighbours panic
    // and the teacher, who saw it, catches the player.
    [Fact]
    public void NpcsRemarkOnTheWeaponWitnessesPanicAndTheTeacherCatchesThePlayer()
    {
        string[] commands = { "click NewGameButton", "click 1", "wait 3", "key Escape", "walk Weapon", "click ActionButton",
            "wait 50", "walk TeachersPlace-1" };
        // Ten looks a second apart gather the remarks. Which NPC speaks, and which phrase, varies,
        // so the regex accepts any of them.
        for (int i = 0; i < 10; i++) commands = commands.Concat(new[] { "wait 1", "look" }).ToArray();
        string output = HostRun.Play(HostRun.NewFolder(), commands.Concat(new[] { "walk Shinji", "wait 1", "look",
            "click ActionButton", "wait 1", "look", "wait 2", "look", "wait 7", "look" }).ToArray());
        string[] looks = PlayTests.Looks(output);
        string remarks = string.Join("", looks.Take(10));
        Assert.Matches(@"bubble NPC-Default\(Clone\)\w+: (Why are you carrying that\?|Are you okay\?|You look strange today\.|Put that away!|Are you gardening\?)", remarks);
        Assert.Contains("action: takearms1", looks[10]);
        Assert.Contains("label ActionLabel: Shinji", looks[10]);
        // Either neighbour may panic, with any of the panic phrases.
        Assert.Matches(@"bubble NPC-Default\(Clone\)(Eriko|Takumi): (Help! Somebody help!|Don't kill me!|She's crazy!|Teacher! Teacher!)", looks[11]);
        Assert.Contains("bubble Player(Clone): You killed an innocent...", looks[12]);
        // The teacher saw the kill, so the day ends caught, with Resume disabled.
        Assert.Contains("label DialogLabelText: A teacher caught you!", looks[13]);
        Assert.Contains("disabled: ResumeButton", looks[13]);
    }

    // Rika killed on the roof after lessons and carried over the cafe: senpai, in the cafe a floor below, does not
    // see it through the roof; carried down into the cafe, she does.
    [Fact]
    public void NpcsDoNotSeeThroughFloors()
    {
        string[] looks = PlayTests.Looks(HostRun.Play(HostRun.NewFolder(), "click NewGameButton", "click 1", "wait 3",
            "key Escape", "walk Weapon", "click ActionButton", "walk Talk-Circle_Roof_id2", "wait 135", "walk Target",
            "wait 0.5", "click ActionButton", "wait 3.5", "click ActionButton", "wait 5", "walk camera-1", "wait 3", "look",
            "walk Cafe", "wait 1", "look"));
        // Only after lessons is Rika on the roof. Up there, senpai in the cafe below does not see
        // the body being dragged.
        Assert.Contains("afterLessons", looks[0]);
        Assert.Contains("action: dontdrag", looks[0]);
        Assert.DoesNotContain("Senpai saw everything", looks[0]);
        Assert.Contains("label DialogLabelText: Senpai saw everything and ran away!", looks[1]);
    }
}
