using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// Two players over the Photon relay find each other for the same battle, swap profiles, play every
// question with their answers crossing over and both reach the result screen with the same scores, mirrored; then
// one searches on from the result screen and the other, still connected, joins that room at once for a second battle,
// in which she lets the first question time out and clicks after it; then a third, whose questions fail to download.
public class BattleTests
{
    static string Q(int first) => $"{{\"question\":\"Q\",\"options\":[{{\"options\":\"A\",\"correct_answer\":{first}}},{{\"options\":\"B\",\"correct_answer\":{1 - first}}}]}}";

    [Fact]
    public void TwoPlayersPlayABattleAndSeeTheSameResult()
    {
        using GameRun run1 = new GameRun(), run2 = new GameRun();
        foreach (var run in new[] { run1, run2 }) run.Reply("BattleQuestion.json", $"{{\"response\":{{\"status\":true,\"data\":{{\"english_data\":[{Q(1)},{Q(0)},{Q(1)}]}}}}}}");
        foreach (var f in new[] { "Login.json", "profile.json" })
            run2.Reply(f, File.ReadAllText(Path.Combine(run2.DataDir, f)).Replace("Rahul Sharma", "Priya Singh"));
        int port = GameRun.FreePort();
        var config = Path.GetRelativePath(Path.Combine(GameRun.Root, "tests"), AppContext.BaseDirectory);
        using var relay = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(GameRun.Root, "stubs/Relay", config, "Relay.dll")} {port}") { RedirectStandardOutput = true });
        int rooms = 0;
        relay.OutputDataReceived += (s, e) => { if (e.Data?.Contains(" created by ") == true) Interlocked.Increment(ref rooms); };
        relay.BeginOutputReadLine();
        const string battle = "toggle HomeScreen/BattleTab on\nuntil HomeScreen/Content/BattleCard(Clone)\nclick HomeScreen/Content/BattleCard(Clone)\nwait 1\n"
            + "click BattleLeaderboard/PlayButton\nuntil PaymentConfirmationScreen\nclick PaymentConfirmationScreen/PlayButton\n";
        const string answer = "click GamePlayScreen/OptionsContainer/AnsButton(Clone)\nwait 0.5\nshow\n";
        // Rahul answers within half a second of each question; Priya 2 s after she sees it, so that he is the faster.
        string priyaAnswers = string.Concat(Enumerable.Range(1, 3).Select(i => $"shows until QuetionCounter \"{i}/3\"\nwait 2\n{answer}"))
            + "shows until StartingBattleText\n";
        string lateAnswers = priyaAnswers.Replace("1/3\"\nwait 2\n", "1/3\"\nshows until Timer \"0\"\nwait 1.5\n");
        var players = new List<Process> { relay };
        try
        {
            // Rahul searches on when the result's countdown ends; Priya cancels it and stays connected.
            var rahul = run1.Start(GameRun.Login + battle + Repeat(answer, 600), "127.0.0.1:" + port);
            var priya = run2.Start(GameRun.Login + battle + priyaAnswers + "click ResultScreen/Cancle\n", "127.0.0.1:" + port, true);
            players.AddRange(new[] { rahul.Process, priya.Process });
            var output = new[] { rahul, priya }.Select(Output).ToArray();
            string[][] Shown() => output.Select(o => { lock (o) return Battles(o.ToString()); }).ToArray();
            // Once Rahul waits in a room of his own, Priya starts the next battle and joins it at once.
            Assert.True(SpinWait.SpinUntil(() => rooms == 2 && Shown().All(b => b.Length == 1), 300000));
            priya.Send(battle + lateAnswers + "click ResultScreen/Cancle\n", false);
            Assert.True(SpinWait.SpinUntil(() => Shown().All(b => b.Length == 2), 300000));
            var battles = Shown();
            Assert.Contains("Playername2 \"Priya Singh\"", battles[0][0]);
            Assert.Contains("Playername2 \"Rahul Sharma\"", battles[1][0]);
            var scores = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                var shown = battles.Select(b => Result(b[i])).ToArray();
                int rahulScore = Score(shown[0], "Rahul Sharma"), priyaScore = Score(shown[0], "Priya Singh");
                Assert.Equal(2 * (6 + 1 + 1) - i, rahulScore + priyaScore); // two rounds right on both sides: 6 to the faster, 1 to each; Priya's late first question gives her none
                Assert.Equal(new[] { Title(rahulScore, priyaScore), Title(priyaScore, rahulScore) }, shown.Select(s => s[0]));
                Assert.Equal(new[] { rahulScore, priyaScore }, new[] { Score(shown[1], "Rahul Sharma"), Score(shown[1], "Priya Singh") });
                scores.AddRange(new[] { rahulScore, priyaScore });
            }
            foreach (var (run, score, next) in new[] { (run1, scores[0], scores[2]), (run2, scores[1], scores[3]) })
            {
                SpinWait.SpinUntil(() => Regex.Matches(run.Log, "BattleResult").Count == 2, 5000);
                Assert.Matches($"joinGameWalletAmount(.|\n)*JoinBattle(.|\n)*BattleResult .*\"score\":{score},(.|\n)*BattleResult .*\"score\":{next},", run.Log);
            }
            Assert.Contains("BattleQuestion", run1.Log + run2.Log);
            // Rahul, master of the third room, gets no questions: the battle ends as a draw.
            Assert.True(SpinWait.SpinUntil(() => rooms == 3, 300000));
            File.Delete(Path.Combine(run1.DataDir, "BattleQuestion.json"));
            priya.Send(battle, false);
            Assert.True(SpinWait.SpinUntil(() => Shown()[0].Length == 3, 300000));
            Assert.Equal(new[] { "Draw", "Rahul Sharma", "0", "Priya Singh", "0" }, Result(Shown()[0][2]));
        }
        finally
        {
            players.ForEach(p => p.Kill());
        }
    }

    static string Repeat(string commands, int times) => string.Concat(Enumerable.Repeat(commands, times));

    static string Title(int my, int other) => my > other ? "You Win" : my < other ? "You Lose" : "Draw";

    static int Score(string[] result, string name) => int.Parse(result[Array.IndexOf(result, name) + 1]);

    // What the player prints, as it prints it.
    static StringBuilder Output(PlayerProcess player)
    {
        var text = new StringBuilder();
        new Thread(() => { for (string line; (line = player.Output.ReadLine()) != null;) lock (text) text.AppendLine(line); }) { IsBackground = true }.Start();
        return text;
    }

    // Each battle as the player shows it: from its search screen to the first show of its result screen.
    static string[] Battles(string text)
    {
        var battles = new List<string>();
        for (int from = 0, end; (from = text.IndexOf("PlayerSearchScreen", from)) >= 0 && (end = text.IndexOf("StartingBattleText", from)) >= 0; from = end)
            battles.Add(text[from..end]);
        return battles.ToArray();
    }

    // The result screen: the title, then name and score of either panel.
    static string[] Result(string text) =>
        Regex.Matches(text.Substring(Math.Max(0, text.LastIndexOf(" WinLoseText"))), " (?:WinLoseText|PlayerName|Score) \"(?:Score: )?(.*)\"")
            .Select(m => m.Groups[1].Value).ToArray();
}
