/*
 * Checks the leaderboard, my quiz, notifications and refer & earn screens after a full login,
 * using the printed dumps and the backend request log. Three tests end with
 * TournamentTests.PlayFailing on a relaunch. Each passes it the endpoint name and a script that
 * waits for the printed failure of that request. The notification test switches to Hindi through
 * the menu and reopens the list, expecting the Hindi strings the sample data holds.
 */
using System.Text.RegularExpressions;
using Xunit;

// The global leaderboard, my quiz, the notifications in English and Hindi, refer & earn.
public class LeaderboardQuizNotificationReferTests
{
    [Fact]
    public void GlobalLeaderboardShowsPodiumAndCards()
    {
        using var run = new GameRun();
        // Each podium picture is waited for before the single show, so the dump holds all three
        // loaded pictures.
        var screen = run.Play(GameRun.Login + "click HomeScreen/Footer/LeaderBoard\nuntil Leaderboard/RankCard(Clone)\nwait until GL1Image <picture 8x8>\n"
            + "wait until GL2Image <picture 8x8>\nshow until GL3Image <picture 8x8>\nclick Leaderboard/Menu\nclick MenuScreen/AboutUS\n"
            + "click MenuScreen/Back\nclick Leaderboard/MyQuiz\nshow\n");
        // The About Us click from the leaderboard's menu opens one WebView, and it must appear
        // exactly once in the whole output.
        Assert.Single(Regex.Matches(screen, "WebView "));
        // The last dump must start with My Quiz at the top level, reached from the leaderboard's
        // own button.
        Assert.StartsWith("  MyQuizScreen", screen.Split("Canvas\n")[^1]);
        // Ranks 1 to 3 fill the podium with a picture, name, amount and rank each. Rank 4 onward
        // appear as RankCard clones.
        for (int i = 0; i < 3; i++)
            Assert.Contains($"GL{i + 1}Image <picture 8x8>\n      GL{i + 1}Name \"{new[] { "Priya", "Amit", "Sneha" }[i]}\"\n"
                + $"      GL{i + 1}Amount \"Rs.{new[] { 1250, 980, 760 }[i]}\"\n      GL{i + 1}Rank \"{i + 1}\"", screen);
        Assert.Matches("RankCard\\(Clone\\)\n        Rank \"4\"\n.*\n        Name \"Vikram\"\n        Amount \"Rs.540\"(.|\n)*Rank \"5\"\n.*\n        Name \"Anjali\"", screen);
        Assert.Contains("GlobalLeaderboard 200", run.Log);
        // The saved login from the first play lets Relaunch go straight home before the failing
        // request.
        TournamentTests.PlayFailing(run, "GlobalLeaderboard", GameRun.Relaunch + "click HomeScreen/Footer/LeaderBoard\nwait until /GlobalLeaderboard failed\n");
    }

    [Fact]
    public void MyQuizShowsACardPerQuiz()
    {
        using var run = new GameRun();
        var screen = run.Play(GameRun.Login + "click HomeScreen/Footer/MyQuiz\nuntil MyQuizScreen/MyquizCard(Clone)\nshow\nclick MyQuizScreen/Share\nshow\n");
        // Share on My Quiz is expected to open Refer & Earn, checked on the last dump.
        Assert.StartsWith("  Refer&EarnScreen", screen.Split("Canvas\n")[^1]);
        Assert.Contains("MyquizCard(Clone)\n        Kind \"Tournament\"\n        Name \"Daily GK Tournament\"\n        Date \"2024-01-01 18:30\"\n"
            + "        Type \"Tournament\"\n        Won \"Won Rs.50\"\n        Rank \"Rank #3\"\n      MyquizCard(Clone)\n        Kind \"Battle\"\n"
            + "        Name \"Quick Battle\"", screen);
        // The request body carries the user id 25 and the language "en".
        Assert.Contains("myquiz 200 {\"user_id\":25,\"language\":\"en\"}", run.Log);
        TournamentTests.PlayFailing(run, "myquiz", GameRun.Relaunch + "click HomeScreen/Footer/MyQuiz\nwait until /myquiz failed\n");
    }

    [Fact]
    public void NotificationsInEnglishThenHindiThroughKrutiDev()
    {
        using var run = new GameRun();
        // The language is changed through Menu, LanguageChange, Hindi and Next. Reopening
        // notifications then requests the list again.
        var shows = run.Play(GameRun.Login + "click HomeScreen/NotificationBg\nuntil NotificationScreen/NotificationCard(Clone)\nshow\nclick NotificationScreen/Back\nclick HomeScreen/Footer/Menu\n"
            + "click MenuScreen/LanguageChange\nclick LanguageSelectionScreen/Hindi\nclick LanguageSelectionScreen/NextButton\nwait 1\n"
            + "click HomeScreen/NotificationBg\nuntil NotificationScreen/NotificationCard(Clone)\nshow\n").Split("Canvas\n");
        Assert.Contains("Title \"Welcome\"\n        Text \"Your account is ready. Play your first quiz!\"\n        Date \"2024-01-01\"\n"
            + "        Time \"10:00\"\n      NotificationCard(Clone)\n        Title \"You won Rs.50\"", shows[1]);
        // The Hindi titles and texts are matched exactly as stored strings. The date is the same
        // in both languages.
        Assert.Contains("Title \"Lokxr gS\"\n        Text \"vkidk [kkrk rS;kj gSA\"\n        Date \"2024-01-01\"", shows[2]);
        Assert.Contains("Title \"vkius ipkl #i;s thrs\"\n        Text \"vki rhljs LFkku ij jgsA\"", shows[2]);
        // Both openings send the same body, holding only the user id, so the request is logged
        // twice.
        Assert.Equal(2, Regex.Matches(run.Log, "notificationList 200 \\{\"user_id\":25\\}").Count);
        TournamentTests.PlayFailing(run, "notificationList", GameRun.Relaunch + "click HomeScreen/NotificationBg\nwait until /notificationList failed\n");
    }

    [Fact]
    public void ReferAndEarnShowsTheCodeAndSharesIt()
    {
        using var run = new GameRun();
        var screen = run.Play(GameRun.Login + "click HomeScreen/Footer/Share\nshow\nclick Refer&EarnScreen/InviteFriendButton\n");
        Assert.Contains("Code \"RAHUL25\"\n    MoneyLine \"For every Refer you both will get Rs 50 for FREE\"", screen);
        // The share calls are printed by the player as AndroidJava lines.
        Assert.Contains("AndroidJava android.content.Intent.setType(\"text/plain\")", screen);
        // The shared text embeds the same invite code that the screen shows.
        Assert.Contains("AndroidJava android.content.Intent.putExtra(null, \"Join me for a quiz battle! Use my invite code RAHUL25 when you sign up "
            + "and we both get Rs 50 for FREE.\")\n", screen);
        Assert.Contains("AndroidJava currentActivity.startActivity(android.content.Intent)", screen);
    }
}
