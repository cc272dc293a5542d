/*
 * Checks the home screen after a full login, using the player's printed dumps split on "Canvas\n"
 * so that each show is one element. Element 0 is what came before the first dump. The first test
 * opens each header and footer screen in turn, matches each dump to its screen title, and looks
 * for a 200 on each endpoint in the backend log. The second test serves an update from the
 * "in-app-update" variant. It runs first without the package, to get the error page and a retry,
 * then with it, to get the download and the install intent.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The home screen, its buttons and the in-app update.
public class HomeTests
{
    [Fact]
    public void HomeShowsBalanceBannersAndCardsAndOpensItsScreens()
    {
        // Clicks a home button, waits a second, dumps the screen and goes Back, so each call adds
        // exactly one dump.
        static string Open(string button, string screen) => $"click HomeScreen/{button}\nwait 1\nshow\nclick {screen}/Back\n";
        using var run = new GameRun();
        // The wait lines hold the script until the player picture and both banner pictures have
        // loaded. The "\\n" in the banner text is read by PlayerProcess as a line break.
        var shows = run.Play(GameRun.Login + "wait until PlayerPic [button] <picture 8x8>\nshow until AdButton(Clone) <picture 8x8>\\n      AdButton(Clone) <picture 8x8>\n"
            + "toggle HomeScreen/BattleTab on\nuntil HomeScreen/Content/BattleCard(Clone)\nshow\n" + Open("NotificationBg", "NotificationScreen")
            + Open("PlayerPic", "ProfileScreen") + Open("AddMoney", "AddCashScreen") + Open("MyQuiz", "MyQuizScreen")
            + Open("LeaderBoard", "Leaderboard") + Open("Share", "Refer&EarnScreen") + "click HomeScreen/Menu\nwait 3\nshow\n").Split("Canvas\n");
        Assert.Contains("PlayerPic [button] <picture 8x8>\n    MoneyText \"80.956\"", shows[1]);
        Assert.Equal(2, Regex.Matches(shows[1], "AdButton\\(Clone\\) <picture 8x8>").Count);
        Assert.Equal(2, Regex.Matches(shows[^1], "AdButton\\(Clone\\)").Count);
        Assert.Matches("TournamentCard\\(Clone\\) \\[button\\]\n.*\n        Name \"Daily GK Tournament\"(.|\n)*Name \"Sports Special\"(.|\n)*Name \"Weekend Mega Quiz\"", shows[1]);
        Assert.Matches("BattleCard\\(Clone\\) \\[button\\]\n(.*\n){2}        Name \"Quick Battle\"(.|\n)*Name \"Cash Battle\"", shows[2]);
        Assert.DoesNotContain("TournamentCard", shows[2]);
        foreach (var line in new[] { "profile", "HomeBanners", "TournamentRooms", "BattleRooms", "notificationList", "myquiz", "GlobalLeaderboard" })
            Assert.Contains($"/{line} 200", run.Log);
        string[] screens = { "NotificationScreen \"Notifications\"", "ProfileScreen \"Profile\"", "AddCashScreen \"Add Cash\"",
            "MyQuizScreen \"My Quiz\"", "Leaderboard \"Leaderboard\"", "Refer&EarnScreen \"Refer & Earn\"", "MenuScreen \"Menu\"" };
        // Dumps 3 to 9 come from the six Open calls and the menu, in the order of screens. The "\n
        // " prefix matches a screen only at the top indent under Canvas.
        for (int i = 0; i < screens.Length; i++) Assert.Contains("\n  " + screens[i], "\n" + shows[i + 3]);
    }

    [Fact]
    public void NewerVersionCodeInTheProfileDownloadsAndInstallsTheUpdate()
    {
        using var run = new GameRun("in-app-update");
        var apk = Path.Combine(run.DataDir, "quizgame.apk");
        var package = File.ReadAllBytes(apk);
        // The package is removed so the download gets a 404. It is written back before the second
        // launch, which reuses the same phone directory.
        File.Delete(apk);
        // Retry is expected to request the package again, which is why the log holds two 404s.
        var screen = run.Play(GameRun.Login + "until ErrorPage\nshow\nclick UpdateScreen/Retry\nuntil ErrorPage\n");
        Assert.Contains("ErrorPage\n        ErrorMessage \"Failed to download Update\"\n        Retry [button]\n          Text \"RETRY\"", screen);
        Assert.Equal(2, Regex.Matches(run.Log, "GET /build/quizgame.apk 404").Count);

        File.WriteAllBytes(apk, package);
        // Relaunches with the saved login. "shows until" repeats the dump every half second until
        // the install call is printed, and keeps every dump.
        screen = run.Play("until LanguageSelectionScreen/NextButton\nclick LanguageSelectionScreen/NextButton\nshows until currentActivity.startActivity\nshow\n");
        Assert.Contains("UpdateScreen \"Updating the app\"\n      DownloadPage\n        Circle\n        Progress [slider", screen);
        Assert.Contains("AndroidJava android.content.Intent.setDataAndType(getUriForFile, \"application/vnd.android.package-archive\")", screen);
        Assert.Contains("AndroidJava currentActivity.startActivity(android.content.Intent)", screen);
        // The downloaded file in the phone directory must match the served package byte for byte.
        Assert.Equal(package, File.ReadAllBytes(Path.Combine(run.PhoneDir, "update.apk")));
    }
}
