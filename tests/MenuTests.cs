using Xunit;

public class MenuTests
{
    [Fact]
    public void FreshStartShowsMenuWithContinueLocked()
    {
        string output = HostRun.Play(HostRun.NewFolder(), "look");
        Assert.Contains("screens: main menu", output);
        Assert.Contains("disabled: ContinueButton", output);
    }
}
