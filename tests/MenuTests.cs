/*
 * Walks the whole menu in one script: the player details, the version, each info page as a
 * WebView, sound and vibration turned off, and a change to Hindi followed by entering a free
 * tournament. A relaunch on the same phone directory then checks that both settings were kept. It
 * also checks that sign out removes the saved login and PlayerPrefs.json.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The menu, its pages, the settings, the language change and signing out.
public class MenuTests
{
    [Fact]
    public void MenuShowsThePlayerOpensPagesKeepsSettingsChangesLanguageAndSignsOut()
    {
        using var run = new GameRun();
        // Page names in the order their menu buttons are clicked. Each is expected as a WebView
        // line under the same base address.
        var pages = new[] { "aboutus", "refund_return_and_cancellation_policy", "legality", "gethelp", "terms_and_conditions", "privacy_policy", "rules" };
        var screen = run.Play(GameRun.Login + "click HomeScreen/Footer/Menu\nshow\nclick MenuScreen/AboutUS\nclick MenuScreen/Refund\n"
            + "click MenuScreen/Legality\nclick MenuScreen/Gethelp\nclick MenuScreen/T&C\nclick MenuScreen/Privacy\nclick MenuScreen/Rules\nwait 0.5\n"
            + "click MenuScreen/Settings\nclick SettingsScreen/SoundButton\nclick SettingsScreen/VibrationButton\nshow\nclick SettingsScreen/Back\n"
            + "click HomeScreen/Footer/Menu\nclick MenuScreen/LanguageChange\ntoggle LanguageSelectionScreen/Hindi on\nclick LanguageSelectionScreen/NextButton\n" + GameRun.Home
            + "click HomeScreen/Content/TournamentCard(Clone)/EntryFreeBtn\nwait 1\nclick TournamentLeaderBoard/PlayButton\nuntil PaymentConfirmationScreen\n"
            + "click PaymentConfirmationScreen/PlayButton\nuntil TournamentGamePlayScreen\nshow\n");
        Assert.Contains("PlayerName \"Rahul Sharma\"\n    Mobile \"9876543210\"", screen);
        Assert.Contains("Version \"Version 1.5\"", screen);
        foreach (var page in pages) Assert.Contains("WebView https://quiz.example/" + page + ".html\n", screen);
        // Exactly seven WebView lines, one per page, so no page opens twice.
        Assert.Equal(7, Regex.Matches(screen, "WebView ").Count);
        Assert.Contains("SoundText \"OFF\"", screen);
        Assert.Contains("VibrationText \"OFF\"", screen);
        // Turning sound off is expected to mute the game's audio source.
        Assert.Contains("GameAudioSource [muted]", screen);
        // Entering the tournament after the language change is expected to request its leaderboard
        // once.
        Assert.Single(Regex.Matches(run.Log, "TournamentLeaderboard 200"));
        // The chosen language is kept in PlayerPrefs.json in the phone directory.
        Assert.Contains("\"Hindi\"", File.ReadAllText(Path.Combine(run.PhoneDir, "PlayerPrefs.json")));

        screen = run.Play(GameRun.Relaunch + "click HomeScreen/Footer/Menu\n"
            + "click MenuScreen/Settings\nshow\nclick SettingsScreen/Back\nclick HomeScreen/Footer/Menu\nclick MenuScreen/SignOutButton\nuntil LanguageSelectionScreen/NextButton\nshow\n");
        Assert.Contains("SoundText \"OFF\"", screen);
        Assert.Contains("VibrationText \"OFF\"", screen);
        Assert.StartsWith("  LanguageSelectionScreen", screen.Split("Canvas\n")[^1]);
        // The login file is looked up under the name OTPScreen.LOGIN_DATA_FILE_PATH gives.
        Assert.False(File.Exists(Path.Combine(run.PhoneDir, OTPScreen.LOGIN_DATA_FILE_PATH)));
        Assert.False(File.Exists(Path.Combine(run.PhoneDir, "PlayerPrefs.json")));
    }
}
