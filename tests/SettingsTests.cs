using Xunit;

// Settings from the menu: the language, a rebound key and the volume are saved and read back after a restart;
// the key dialog's close button cancels a rebinding (its mouse press is not taken as the key).
public class SettingsTests
{
    [Fact]
    public void SettingsTakeEffectAndSurviveARestart()
    {
        string folder = HostRun.NewFolder();
        // Every setting is changed in the first run. Settings are closed before it ends, so they
        // are saved for the second run.
        string output = HostRun.Play(folder, "click SettingsButton", "select LanguagePopup French", "click KeyUseButton",
            "key F", "set VolumeBar 0.3", "look", "click SettingsCloseButton", "wait 2", "look");
        Assert.Contains("label KeyUse: F", output);
        Assert.Contains("label NewGameButton/Label: Nouvelle partie", output);

        // Mouse0 is held while the key dialog is closed, so the press must not become the new key.
        output = HostRun.Play(folder, "click SettingsButton", "look", "click KeyUseButton", "hold Mouse0",
            "click DialogButton1", "release Mouse0", "look");
        Assert.Contains("label NewGameButton/Label: Nouvelle partie", output);
        Assert.Contains("popup LanguagePopup: French", output);
        Assert.Contains("label KeyUse: F", output);
        Assert.Contains("bar VolumeBar: 0.3", output);
        // The key stays F after the cancel, and no dialog is left open.
        Assert.Contains("label KeyUse: F", PlayTests.Looks(output)[1]);
        Assert.DoesNotContain("dialog", PlayTests.Looks(output)[1]);
    }
}
