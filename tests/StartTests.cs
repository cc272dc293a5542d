using Xunit;

// Jobs 1 and 2: the splash, the version check and the language selection.
public class StartTests
{
    [Fact]
    public void SplashThenVersionCheckThenLanguageSelection()
    {
        using var run = new GameRun();
        var screen = run.Play("show\nwait 4\nshow\n");
        Assert.Contains("SplashScreen", screen.Split("LanguageSelectionScreen")[0]);
        Assert.Contains("NextButton", screen);
        Assert.Contains("getUpdatedVersion", run.Log);
    }
}
