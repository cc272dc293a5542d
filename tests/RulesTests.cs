/*
 * Checks the battle and tournament rules on plain objects, without starting the game. The tests
 * cover the round winner from two answers, the speed-banded score and ordering of an answer,
 * option lookup by text, the final message, tournament totals, round-tripping custom network data,
 * and Unicode-to-Kruti Dev conversion. An Answer is built from a response time in milliseconds,
 * the chosen Option and an index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Xunit;

// The rules the battle and the tournament rest on: no engine needed.
public class RulesTests
{
    /// <summary>
    /// correct_answer 1 marks the right option and 0 a wrong one. Each get builds a new Option.
    /// </summary>
    static Option Right => new Option { options = "Delhi", correct_answer = 1 };
    static Option Wrong => new Option { options = "Mumbai", correct_answer = 0 };

    /// <summary>
    /// Returns which callback fired. Evaluate runs first with only my answer, and any callback
    /// firing then is reported instead of a winner, which proves evaluation waits for both answers.
    /// </summary>
    static string Evaluate(Answer mine, Answer theirs)
    {
        var evaluator = new ResultEvaluator();
        string winner = "none";
        evaluator.OnMyPlayerWin = a => winner = "me";
        evaluator.OnOpponenePlayerWin = a => winner = "opponent";
        evaluator.OnBothWin = (a, b) => winner = "both";
        evaluator.OnNoOneWin = (a, b) => winner = "no one";
        evaluator.SetMyAnswer(mine);
        evaluator.Evaluate();
        if (winner != "none") return "evaluated with one answer";
        evaluator.SetOpponentAnswer(theirs);
        evaluator.Evaluate();
        return winner;
    }

    [Fact]
    public void ResultEvaluatorWaitsForBothAnswersAndPicksTheRoundsWinner()
    {
        // Both wrong gives no one. A sole right answer wins even when slower (900 vs 100 ms). With
        // both right the faster wins (300 beats 400), and equal times give both.
        Assert.Equal("no one", Evaluate(new Answer(100, Wrong, 1), new Answer(900, Wrong, 2)));
        Assert.Equal("me", Evaluate(new Answer(900, Right, 0), new Answer(100, Wrong, 1)));
        Assert.Equal("opponent", Evaluate(new Answer(400, Right, 0), new Answer(300, Right, 0)));
        Assert.Equal("both", Evaluate(new Answer(300, Right, 0), new Answer(300, Right, 0)));
    }

    [Fact]
    public void AnswerScoresBySpeedBandsAndRanksRightBeforeFast()
    {
        // As traced: 7499 ms scores 6, 7500 and 14999 score 4, 15000 scores 2, 22500 scores 1, and
        // 30000 scores 0.
        Assert.Equal(new[] { 6, 4, 4, 2, 1, 0 }, Array.ConvertAll(new[] { 7499, 7500, 14999, 15000, 22500, 30000 }, ms => new Answer(ms, Right, 0).Score));
        // Right outranks wrong, even at 20000 ms against 100 ms.
        Assert.True(new Answer(20000, Right, 0).CompareTo(new Answer(100, Wrong, 1)) > 0);
        // Between two right answers CompareTo returns the time difference, 900 - 400 = 500, so the
        // faster answer compares greater.
        Assert.Equal(500, new Answer(400, Right, 0).CompareTo(new Answer(900, Right, 0)));
        // Options compare by correct_answer: two wrong options give 0, and wrong against right
        // gives -1.
        Assert.Equal(0, Wrong.CompareTo(new Option { options = "Goa", correct_answer = 0 }));
        Assert.Equal(-1, Wrong.CompareTo(Right));
    }

    [Fact]
    public void IndexOfOptionMatchesByTextFirstMatchFirst()
    {
        // Delhi sits at index 1 and 2. The probe has only its text, so matching is by text, and
        // the first match, 1, is returned; an absent text gives -1.
        var question = new QuestionData { options = new List<Option> { Wrong, Right, Right } };
        Assert.Equal(1, question.IndexOfOption(new Option { options = "Delhi" }));
        Assert.Equal(-1, question.IndexOfOption(new Option { options = "Goa" }));
    }

    [Fact]
    public void GameResultMessageComparesTheScores()
    {
        // The first and fourth arguments are the two scores: 7 vs 6 wins, 6 vs 7 loses, and equal
        // scores draw.
        Assert.Equal("You Win", new GameResult(7, null, "A", 6, null, "B").GetMessage());
        Assert.Equal("You Lose", new GameResult(6, null, "A", 7, null, "B").GetMessage());
        Assert.Equal("Draw", new GameResult(7, null, "A", 7, null, "B").GetMessage());
    }

    [Fact]
    public void TournamentResultAddsUpRightAnswersAndTimes()
    {
        var result = new TournamentResult();
        result.Evaluate(new Answer(1200, Right, 0));
        result.Evaluate(new Answer(800, Wrong, 1));
        // Only right answers are counted, but every response time is summed: 1200 + 800 = 2000.
        Assert.Equal(1, result.correctAnswerCounter);
        Assert.Equal(2000, result.ResponsTimeInMillis);
    }

    [Fact]
    public void NetworkDataCrossesOverButForeignTypesAreRefused()
    {
        // The round trip keeps index 2, 1500 ms, the option text and CustomDataCode 2. A Hashtable
        // serializes, but reading it back throws SerializationException.
        var answer = (Answer)NetwrokLobbyManager.DeSerializeCustomData(NetwrokLobbyManager.SerializeCustomData(new Answer(1500, Right, 2)));
        Assert.Equal((2, 1500, "Delhi", 2), (answer.Index, answer.ResponsTimeInMillis, answer.SelectedOption.options, answer.CustomDataCode));
        var foreign = NetwrokLobbyManager.SerializeCustomData(new System.Collections.Hashtable { { "a", 1 } });
        Assert.Throws<SerializationException>(() => NetwrokLobbyManager.DeSerializeCustomData(foreign));
    }

    [Fact]
    public void KrutiDevMovesTheShortIAndTheRephAndMapsConjuncts()
    {
        // The short i sign moves before its consonant (कि gives fd), the reph moves after its
        // syllable as Z, and conjuncts such as ज्ञ, श्र, त्त and ष्ट्र get their own glyphs. Empty
        // input gives empty output.
        var pairs = new Dictionary<string, string>
        {
            ["किताब"] = "fdrkc", ["स्थिति"] = "fLFkfr", ["धर्म"] = "/keZ", ["धार्मिक"] = "/kkfeZd", ["प्रश्न"] = "iz'u",
            ["क्या है?"] = "D;k gS\\", ["ज्ञान"] = "Kku", ["श्री"] = "Jh", ["मैं"] = "eSa", ["।"] = "A", ["जगत्"] = "txr~",
            ["रुपये"] = "#i;s", ["लड़का"] = "yM+dk", ["राष्ट्र"] = "jk\"Vª", ["उत्तर"] = "mÙkj", [""] = ""
        };
        foreach (var pair in pairs) Assert.Equal(pair.Value, UnicodeToKrutidev.UnicodeToKrutiDev(pair.Key));
    }
}
