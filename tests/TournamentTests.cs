/*
 * Plays the tournament and battle flows end to end, checking the printed screens and the logged
 * requests. Rooms reorders the stub tournament list so that a chosen sample becomes the first
 * card, which is the one Entry clicks. PlayFailing removes one reply and checks that the game
 * survives the failed request without an unexpected exception. The tests cover refused entry, the
 * wallet check before each join, a full three-question tournament in Hindi with a timeout and the
 * result screen, and the battle leaderboard with its per-player last-seen requests.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// Tournament entry, the wallet check, the tournament game and the battle leaderboard.
public class TournamentTests
{
    /// <summary>
    /// Clicks the entry button on the first cloned tournament card, which is the card Rooms moved
    /// to the top.
    /// </summary>
    const string Entry = "click HomeScreen/Content/TournamentCard(Clone)/EntryFreeBtn\nwait 1\n";

    // The sample tournaments with the one at `first` moved to the top of the list, and its timer.
    static string Rooms(int first, int timer = 10)
    {
        // Reads the sample from the repository stubs rather than the run's data dir, so every call
        // starts from the unchanged list. first must be a valid index into it.
        var rooms = JsonNode.Parse(File.ReadAllText(Path.Combine(GameRun.Root, "stubs/Backend/data/TournamentRooms.json")));
        var cards = rooms["response"]["data"].AsArray();
        var card = cards[first];
        cards.RemoveAt(first);
        // Removing and then inserting at 0 rotates only that card: with first 2, the order a, b, c
        // becomes c, a, b.
        cards.Insert(0, card);
        // The same node is now in the array, so setting its timer changes the returned JSON.
        card["timer"] = timer;
        return rooms.ToJsonString();
    }

    // Plays the script with the reply `name` missing: its request fails, and the game's log (stderr) shows no exception
    // but the probes' (`select PATH ~` on a PATH that is there).
    internal static string PlayFailing(GameRun run, string name, string script)
    {
        // Deleting the reply file is what makes the request fail.
        File.Delete(Path.Combine(run.DataDir, name + ".json"));
        var player = run.Start(script);
        var shown = player.Output.ReadToEnd();
        player.Process.WaitForExit();
        Assert.Contains($"/{name} failed", player.Log);
        // The lookahead lets through only the FormatException that a probe's '~' argument raises.
        // Any other line starting with Exception fails the test.
        Assert.DoesNotMatch("(?m)^Exception: (?!System.FormatException: The input string '~')", player.Log);
        return shown;
    }

    [Fact]
    public void EntryRefusesNotStartedOrUsedUpTournamentsElseShowsTheLeaderboard()
    {
        using var run = new GameRun();
        // Rooms(2) puts the third sample first, and entering it must be refused as not yet
        // started.
        run.Reply("TournamentRooms.json", Rooms(2));
        Assert.Contains("GenricDialogue\n    Message \"Tournament is yet to start\"", run.Play(GameRun.Login + Entry + "show\n"));

        // The second sample goes first and is refused because its chances are used up. After
        // dismissing that, the prize list opens its leaderboard.
        run.Reply("TournamentRooms.json", Rooms(1));
        // Splitting on Canvas gives one part per show: [1] is the refusal, [2] the leaderboard,
        // and [3] the view after switching to the leaderboard tab.
        var shows = run.Play(GameRun.Relaunch + Entry + "show\nclick GenricDialogue/Hide\nclick HomeScreen/Content/TournamentCard(Clone)/PrizeList\nuntil TournamentLeaderBoard/ResultCard(Clone)\nwait 1\nshow\n"
            + "toggle TournamentLeaderBoard/leaderboardTab on\nshow\n").Split("Canvas\n");
        Assert.Contains("GenricDialogue\n    Message \"You have no more chances left to play\"", shows[1]);
        Assert.Contains("TournamentCard [button]\n      CardImage <picture 8x8>\n      Name \"Sports Special\"", shows[2]);
        Assert.Contains("IndexContainer(Clone)\n          Rank \"3-10\"\n          Amount \"Rs.50\"", shows[2]);
        // With no chances left, the play button is shown off and the amount is 0.
        Assert.Contains("PlayButton [button off] \"Play Rs.\"\n      PlayWithAmount \"0\"", shows[2]);
        Assert.Contains("TournamentLeaderboard 200 {\"tournament_id\":12,", run.Log);
        // The player's own rank 3, score 2 and amount 50 appear above the result cards, and Priya
        // ranks first.
        Assert.Matches("Rankvalue \"3\"\n      ScoreValue \"2\"\n      AmountValue \"50\"\n      ResultsCardsContainer\n        ResultCard\\(Clone\\)\n          Rank \"1\"\n.*\n          Name \"Priya\"", shows[3]);
    }

    [Fact]
    public void PlayChecksTheWalletThenJoinsAndStartsOrAsksForCash()
    {
        using var run = new GameRun();
        // Joins a battle first, then cancels the search and goes home to enter the tournament, so
        // each join can be checked to follow its own wallet check.
        var shows = run.Play(GameRun.Login + "toggle HomeScreen/BattleTab on\nuntil HomeScreen/Content/BattleCard(Clone)\nclick HomeScreen/Content/BattleCard(Clone)\nwait 1\nclick BattleLeaderboard/PlayButton\n"
            + "until PaymentConfirmationScreen\nshow\nclick PaymentConfirmationScreen/PlayButton\nuntil PlayerSearchScreen\nshow\nclick PlayerSearchScreen/Cancle\n" + GameRun.Home + Entry
            + "click TournamentLeaderBoard/PlayButton\nuntil PaymentConfirmationScreen\nshow\nclick PaymentConfirmationScreen/PlayButton\nuntil TournamentGamePlayScreen/OptionsContainer/AnsButton(Clone)\nshow\n").Split("Canvas\n");
        // The wallet request sends the ids as strings with the unused one empty, while the join
        // requests send numbers.
        Assert.Contains("joinGameWalletAmount 200 {\"user_id\":\"25\",\"battle_id\":\"1\",\"tournament_id\":\"\"}", run.Log);
        Assert.Contains("PaymentConfirmationScreen \"Confirm Payment\"\n    Back [button] \"Back\"\n    EntryFeeAmount \"Rs.0\"\n    ToPayAmount \"Rs.0\"\n    WiiningPlusDepositAmount \"Rs.70.5\"", shows[1]);
        Assert.Contains("JoinBattle 200 {\"user_id\":25,\"battle_id\":1}", run.Log);
        Assert.Contains("PlayerSearchScreen \"Searching for an opponent...\"", shows[2]);
        Assert.Contains("joinGameWalletAmount 200 {\"user_id\":\"25\",\"battle_id\":\"\",\"tournament_id\":\"11\"}", run.Log);
        Assert.Contains("EntryFeeAmount \"Rs.10\"\n    ToPayAmount \"Rs.10\"\n    WiiningPlusDepositAmount \"Rs.70.5\"", shows[3]);
        Assert.Contains("JoinTournament 200 {\"user_id\":25,\"tournament_id\":11}", run.Log);
        Assert.Contains("Quetion \"What is the capital of India?\"", shows[4]);

        // In the insufficient profile, ToPay is 40 against a fee of 10. The game offers Add Cash
        // instead of confirmation and never sends JoinTournament.
        using var poor = new GameRun("insufficient");
        shows = poor.Play(GameRun.Login + Entry + "click TournamentLeaderBoard/PlayButton\nuntil InsufficientBalanceScreen\nshow\nclick InsufficientBalanceScreen/AddCashRegister\nshow\n").Split("Canvas\n");
        Assert.Contains("InsufficientBalanceScreen \"Insufficient Balance\"\n    Back [button] \"Back\"\n    EntryFeeAmount \"Rs.10\"\n    ToPayAmount \"Rs.40\"\n    WiiningPlusDepositAmount \"Rs.70.5\"", shows[1]);
        Assert.StartsWith("  AddCashScreen \"Add Cash\"", shows[2]);
        Assert.DoesNotContain("PaymentConfirmationScreen", shows[1]);
        Assert.DoesNotContain("JoinTournament", poor.Log);

        // A failed wallet check starts no game: the battle stays on its leaderboard, the tournament says so.
        var failed = PlayFailing(run, "joinGameWalletAmount", GameRun.Relaunch + "toggle HomeScreen/BattleTab on\nuntil HomeScreen/Content/BattleCard(Clone)\n"
            + "click HomeScreen/Content/BattleCard(Clone)\nwait 1\nclick BattleLeaderboard/PlayButton\nwait until /joinGameWalletAmount failed\nclick BattleLeaderboard/Back\n"
            + GameRun.Home + Entry + "click TournamentLeaderBoard/PlayButton\nshow until Message \"Something went wrong. Please try again.\"\n");
        // The battle path waits for the failure and then goes back by hand. The tournament path
        // must show the generic dialogue.
        Assert.Contains("GenricDialogue\n    Message \"Something went wrong. Please try again.\"", failed);
    }

    [Fact]
    public void TournamentGameAsksTheQuestionsInHindiMarksTheAnswersAndShowsTheResult()
    {
        using var run = new GameRun();
        // Rooms(0, 5) keeps the first sample in place and sets its timer to 5.
        run.Reply("TournamentRooms.json", Rooms(0, 5));
        // The first and third questions are answered with their first option (right, wrong) as soon as they show; the second
        // one's time runs out, watched until the third shows, its first option clicked too late (questions show at about 0, 9
        // and 18 s).
        const string answer = "click TournamentGamePlayScreen/OptionsContainer/AnsButton(Clone)\nshow\nwait 0.5\n";
        // Swapping English for Hindi in the login script selects Hindi, so the questions come in
        // Kruti Dev text. Eight answer rounds cover the first question, and "shows" prints each
        // frame while the second question runs out.
        var screen = run.Play(GameRun.Login.Replace("English", "Hindi") + Entry + "click TournamentLeaderBoard/PlayButton\nuntil PaymentConfirmationScreen\nclick PaymentConfirmationScreen/PlayButton\n"
            + "until TournamentGamePlayScreen/OptionsContainer/AnsButton(Clone)\n" + string.Concat(Enumerable.Repeat(answer, 8)) + "shows until Set Ansewer bg.....2\n"
            + "click TournamentGamePlayScreen/OptionsContainer/AnsButton(Clone)\nshows until QuetionCounter \"3/3\"\n"
            + string.Concat(Enumerable.Repeat(answer, 12)) + "until TournamentResultScreen/ResultCard(Clone)\nshow\nclick TournamentResultScreen/TorunamentReplayButton\nshow\n");
        // Frames of the timed-out second question must mark the right option but show no wrong or
        // lock mark.
        var second = screen.Split("Canvas\n").Where(s => s.Contains("QuetionCounter \"2/3\"")).ToArray();
        Assert.Contains(second, s => s.Contains("<question_right_btn>"));
        Assert.DoesNotContain(second, s => s.Contains("<question_wrong_btn>") || s.Contains("<question_lock_btn>"));
        Assert.Contains("Quetion \"Hkkjr dh", screen);
        Assert.DoesNotContain("What is the capital", screen);
        Assert.Contains("QuetionCounter \"3/3\"\n    Timer \"2\"", screen);
        Assert.Contains("MyPlayerScore \"1\"", screen);
        foreach (var mark in new[] { "lock", "right", "wrong" }) Assert.Contains($"AnsButton(Clone) [button] <question_{mark}_btn>", screen);
        // Joins the banner digits in order, and collapsing repeats turns 333222111 into 321, so
        // the banner must count down 3, 2, 1.
        var banner = string.Concat(Regex.Matches(screen, "Next Question coming in\"\n    Timer \"(\\d)\"").Select(m => m.Groups[1].Value));
        Assert.Contains("321", Regex.Replace(banner, "(\\d)\\1+", "$1"));
        // Score 1 comes from one right answer out of three: the first right, the second timed out,
        // the third wrong.
        Assert.Matches("TournamentScore 200 \\{\"tournament_id\":11,\"room_id\":\"[-0-9a-f]+\",\"player_id\":25,\"score\":1\\}", run.Log);
        // The part after the last result title holds the result and the screen reached by replay.
        var result = screen.Split("TournamentResultScreen \"Result\"").Last();
        Assert.Contains("Rankvalue \"3\"\n    ScoreValue \"2\"\n    AmountValue \"50\"\n    ChanceLeft \"2\"\n    TorunamentReplayButton [button]", result);
        Assert.Matches("Name \"Priya\"(.|\n)*Name \"Amit\"(.|\n)*Name \"Rahul Sharma\"", result);
        // Replay leads back to HomeScreen.
        Assert.Contains("\n  HomeScreen", result);

        // Questions that fail to download leave the game behind its cover, without an exception.
        PlayFailing(run, "TournamentQuestion", GameRun.Relaunch + Entry + "click TournamentLeaderBoard/PlayButton\nuntil PaymentConfirmationScreen\n"
            + "click PaymentConfirmationScreen/PlayButton\nwait until /TournamentQuestion failed\n");
    }

    [Fact]
    public void BattleLeaderboardShowsPodiumCardsLastSeenFeeAndClosingTime()
    {
        using var run = new GameRun();
        // Waits separately for each podium picture and last-seen text, which fill in after the
        // list itself.
        var screen = run.Play(GameRun.Login + "toggle HomeScreen/BattleTab on\nuntil HomeScreen/Content/BattleCard(Clone)\nclick HomeScreen/Content/BattleCard(Clone)\nuntil BattleLeaderboard/RankCard(Clone)\n"
            + "wait until BL1Image <picture 8x8>\nwait until BL1LastSeen \"5 minutes ago\"\nwait until BL3LastSeen \"5 minutes ago\"\n"
            + "show until Picture <picture 8x8>\\n        Name \"Vikram\"\\n        Amount \"Rs.54\"\\n        LastSeen \"5 minutes ago\"\n");
        Assert.Contains("BattleLeaderboard 200 {\"battle_id\":\"1\",\"language\":\"en\"}", run.Log);
        Assert.Contains("Rank1\n      BL1Image <picture 8x8>\n      BL1Name \"Priya\"\n      BL1Amount \"Rs.125\"\n      BL1Rank \"1\"\n      BL1LastSeen \"5 minutes ago\"", screen);
        Assert.Contains("BL3Name \"Sneha\"\n      BL3Amount \"Rs.76\"\n      BL3Rank \"3\"\n      BL3LastSeen \"5 minutes ago\"", screen);
        Assert.Contains("RankCard(Clone)\n        Rank \"4\"\n        Picture <picture 8x8>\n        Name \"Vikram\"\n        Amount \"Rs.54\"\n        LastSeen \"5 minutes ago\"", screen);
        // The test expects exactly four lastSeennew requests, each with a user id in the thirties,
        // a username and method get.
        Assert.Equal(4, Regex.Matches(run.Log, "lastSeennew 200 \\{\"user_id\":3\\d,\"language\":\"en\",\"username\":\"\\w+\",\"method\":\"get\"\\}").Count);
        Assert.Contains("ClosingTime \"Closes at 23:59\"\n    PlayButton [button]\n      PlayWithText \"Play With Rs.0\"", screen);
    }
}
