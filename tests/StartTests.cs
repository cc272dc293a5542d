/*
 * Covers the app's start: the splash screen, the version check against getUpdatedVersion, and
 * language selection. Three runs check the normal path, a new-version profile that stops on the
 * download prompt, and a missing version reply that still reaches language selection. The second
 * test checks that the language toggles exclude each other, that the choice is stored, and that
 * Next leads to login.
 */
using System.IO;
using Xunit;

// The splash, the version check and the language selection.
public class StartTests
{
    [Fact]
    public void SplashThenVersionCheckThenLanguageSelectionOrOldVersion()
    {
        using var run = new GameRun();
        var screen = run.Play("show\nuntil LanguageSelectionScreen/NextButton\nshow\n");
        // The text before the first LanguageSelectionScreen must contain SplashScreen, so the
        // splash comes earlier.
        Assert.Contains("SplashScreen", screen.Split("LanguageSelectionScreen")[0]);
        Assert.Contains("NextButton", screen);
        Assert.Contains("getUpdatedVersion", run.Log);

        using var newer = new GameRun("new-version");
        screen = newer.Play("until OldVersion\nshow\nclick VersionCheckScreen/DownloadButton\n");
        Assert.Contains("OldVersion \"A new version is available.\"\n      DownloadButton [button]", screen);
        Assert.DoesNotContain("LanguageSelectionScreen", screen);
        // The download button's URL opening is recorded in the output as an OpenURL line.
        Assert.Contains("OpenURL https://quiz.example/", screen);

        using var failed = new GameRun();
        // Without the version reply the check fails, and the game must still go on to language
        // selection.
        File.Delete(Path.Combine(failed.DataDir, "getUpdatedVersion.json"));
        Assert.Contains("LanguageSelectionScreen \"Choose your language\"", failed.Play("until LanguageSelectionScreen/NextButton\nshow\n"));
    }

    [Fact]
    public void LanguageTogglesStoreTheKeyAndNextGoesToLogin()
    {
        using var run = new GameRun();
        var screen = run.Play("until LanguageSelectionScreen/NextButton\ntoggle LanguageSelectionScreen/English on\ntoggle LanguageSelectionScreen/Hindi on\nshow\n"
            + "click LanguageSelectionScreen/NextButton\nshow\n");
        // Turning Hindi on switches English off, and the stored Language Key is the last language
        // chosen.
        Assert.Contains("English [off] \"English\"\n    Hindi [on] \"Hindi\"", screen);
        Assert.Contains("\"Language Key\": \"Hindi\"", File.ReadAllText(Path.Combine(run.PhoneDir, "PlayerPrefs.json")));
        Assert.Contains("LoginScreen \"Login with your phone number\"\n    PhoneNumber [input \"\"]", screen);
    }
}
