using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Job 12: two players over the Photon relay find each other for the same battle, swap profiles, play every
// question with their answers crossing over and both reach the result screen with the same scores, mirrored.
public class BattleTests
{
    static string Q(int first) => $"{{\"question\":\"Q\",\"options\":[{{\"options\":\"A\",\"correct_answer\":{first}}},{{\"options\":\"B\",\"correct_answer\":{1 - first}}}]}}";

    [Fact]
    public async Task TwoPlayersPlayABattleAndSeeTheSameResult()
    {
        using GameRun run1 = new GameRun(), run2 = new GameRun();
        foreach (var run in new[] { run1, run2 }) run.Reply("BattleQuestion.json", $"{{\"response\":{{\"status\":true,\"data\":{{\"english_data\":[{Q(1)},{Q(0)},{Q(1)}]}}}}}}");
        foreach (var f in new[] { "Login.json", "profile.json" })
            run2.Reply(f, File.ReadAllText(Path.Combine(run2.DataDir, f)).Replace("Rahul Sharma", "Priya Singh"));
        int port = GameRun.FreePort();
        var config = Path.GetRelativePath(Path.Combine(GameRun.Root, "tests"), AppContext.BaseDirectory);
        using var relay = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(GameRun.Root, "stubs/Relay", config, "Relay.dll")} {port}") { RedirectStandardOutput = true });
        var script = GameRun.Login + "toggle HomeScreen/BattleTab on\nwait 1\nclick HomeScreen/Content/BattleCard(Clone)\nwait 1\n"
            + "click BattleLeaderboard/PlayButton\nwait 1\nclick PaymentConfirmationScreen/PlayButton\n"
            + string.Concat(Enumerable.Repeat("click GamePlayScreen/OptionsContainer/AnsButton(Clone)\nwait 0.5\nshow\n", 100));
        var players = new List<Process> { relay };
        try
        {
            players.AddRange(new[] { run1, run2 }.Select(r => r.Start(script, "127.0.0.1:" + port)));
            var shown = await Task.WhenAll(players.Skip(1).Select(Result));
            int rahul = Score(shown[0], "Rahul Sharma"), priya = Score(shown[0], "Priya Singh");
            Assert.Equal(2 * (6 + 1 + 1), rahul + priya); // two rounds right on both sides: 6 to the faster, 1 to each
            Assert.Equal(new[] { Title(rahul, priya), Title(priya, rahul) }, shown.Select(s => s[0]));
            Assert.Equal(new[] { rahul, priya }, new[] { Score(shown[1], "Rahul Sharma"), Score(shown[1], "Priya Singh") });
            foreach (var (run, score) in new[] { (run1, rahul), (run2, priya) })
            {
                SpinWait.SpinUntil(() => run.Log.Contains("BattleResult"), 5000);
                Assert.Matches($"joinGameWalletAmount(.|\n)*JoinBattle(.|\n)*BattleResult .*\"score\":{score},", run.Log);
            }
            Assert.Contains("BattleQuestion", run1.Log + run2.Log);
        }
        finally
        {
            players.ForEach(p => p.Kill());
        }
    }

    static string Title(int my, int other) => my > other ? "You Win" : my < other ? "You Lose" : "Draw";

    static int Score(string[] result, string name) => int.Parse(result[Array.IndexOf(result, name) + 1]);

    // The result screen as the player shows it: the title, then name and score of either panel.
    static async Task<string[]> Result(Process player)
    {
        var seen = new StringBuilder();
        for (string line; (line = await player.StandardOutput.ReadLineAsync()) != null && !line.Contains("StartingBattleText");) seen.AppendLine(line);
        var text = seen.ToString();
        return Regex.Matches(text.Substring(Math.Max(0, text.LastIndexOf(" WinLoseText"))), " (?:WinLoseText|PlayerName|Score) \"(?:Score: )?(.*)\"")
            .Select(m => m.Groups[1].Value).ToArray();
    }
}
