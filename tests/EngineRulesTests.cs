/*
 * Tests engine rules inside one scene that is shared by every test in the "engine" collection.
 * SceneFixture starts a GameRun backend, points the game at it through environment variables,
 * loads scene 0 and runs one frame. Tests wait on asynchronous work with FramesUntil, then check
 * callbacks, saved files, PlayerPrefs or UI text. PlayerPrefs, saved files and reply files that
 * one test writes stay visible to the others.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main scene loaded in this process, with the backend stand-in serving the sample data.
public sealed class SceneFixture : IDisposable
{
    public readonly GameRun Run = new GameRun();

    public SceneFixture()
    {
        // These are set before LoadScene, so anything read during the load and the first frame
        // sees this run's phone directory and backend port.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Run.PhoneDir);
        Environment.SetEnvironmentVariable("WEB_BASE_URL", "http://127.0.0.1:" + Run.Port);
        SceneManager.LoadScene(0);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Each pass runs one engine frame and sleeps 5 ms. A condition that never comes true returns
    /// after about ten seconds without failing, and the caller's assertion reports it.
    /// </summary>
    public static void FramesUntil(Func<bool> done)
    {
        var stop = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < stop) { EngineLoop.Frame(); System.Threading.Thread.Sleep(5); }
    }

    public void Dispose() => Run.Dispose();
}

[CollectionDefinition("engine")]
public class EngineCollection : ICollectionFixture<SceneFixture> { }

// Rules that need the engine: timers, saved data, preferences, the profile's sums and the cards.
[Collection("engine")]
public class EngineRulesTests
{
    readonly SceneFixture scene;
    public EngineRulesTests(SceneFixture scene) { this.scene = scene; }

    [Fact]
    public void TimerCountsDownAndFinishesUnlessStopped()
    {
        // Starts at 1, so the assertion passes only if OnTimerUpdate reported a remaining time of
        // zero or below.
        float lastRemaining = 1;
        bool finished = false, stopped = false;
        var timer = new Timer(0.3f) { OnTimerUpdate = (remaining, elapsed, total) => lastRemaining = remaining, OnTimerFinish = () => finished = true };
        timer.StartTimer();
        SceneFixture.FramesUntil(() => finished);
        Assert.True(finished && lastRemaining <= 0);

        bool forcedFinished = false;
        var forced = new Timer(0.3f) { OnTimerFinish = () => forcedFinished = true, OnStopTimerForcefully = () => stopped = true };
        forced.StartTimer();
        // Frames run for 0.5 s after the stop, longer than the 0.3 s duration. So the assertion
        // shows that a forced stop calls OnStopTimerForcefully and keeps OnTimerFinish from
        // firing.
        forced.StopTimerForcefully();
        var until = DateTime.Now.AddSeconds(0.5);
        SceneFixture.FramesUntil(() => DateTime.Now > until);
        Assert.True(stopped && !forcedFinished);
    }

    [Fact]
    public void SavedLoginSurvivesARoundTripAndIsDeleted()
    {
        // Status, phone and user id are all compared after reading back, so the nested objects and
        // each field type must survive the save.
        var login = new LoginResponceData { response = new LoginResponce { status = true, data = new LoginData { phone = "9876543210", user_id = 7 } } };
        SaveDataController.Instance.WriteData(login, "RoundTrip");
        var read = (LoginResponceData)SaveDataController.Instance.ReadData("RoundTrip");
        Assert.Equal(("9876543210", 7, true), (read.response.data.phone, read.response.data.user_id, read.response.status));
        SaveDataController.Instance.DeleteFile("RoundTrip");
        Assert.Null(SaveDataController.Instance.ReadData("RoundTrip"));
    }

    [Fact]
    public void QuestionsFollowTheStoredLanguage()
    {
        // Each language list holds one distinct question, so the first element shows which list
        // GetQuestionsList picked.
        var data = new Data { english_data = new() { new QuestionData { question = "Capital?" } }, hindi_data = new() { new QuestionData { question = "राजधानी?" } } };
        PlayerPrefs.SetString(LanguageSelectionScreen.LANGUAGE_KEY, "Hindi");
        Assert.Equal("राजधानी?", data.GetQuestionsList()[0].question);
        // A stored language with no list of its own is expected to give the English questions.
        PlayerPrefs.SetString(LanguageSelectionScreen.LANGUAGE_KEY, "Marathi");
        Assert.Equal("Capital?", data.GetQuestionsList()[0].question);
    }

    [Fact]
    public void ProfileBalanceIsCashPlusWinningsPlusBonus()
    {
        // This overwrites profile.json in DataDir, so the next profile request gets these amounts.
        // 50 + 20.5 + 10 = 80.5.
        scene.Run.Reply("profile.json", "{\"response\":{\"status\":true,\"data\":{\"total_cash_amount\":\"50\",\"total_winning_amount\":\"20.5\",\"cash_bonus_amount\":\"10\"}}}");
        DataContainer.LoginResponse = new LoginResponceData { response = new LoginResponce { data = new LoginData { user_id = 7, language = "en" } } };
        string total = null;
        // The callback fires on a later frame, after the web reply, so frames are run until total
        // is set.
        DataContainer.UpdateProfile(t => total = t);
        SceneFixture.FramesUntil(() => total != null);
        Assert.Equal("80.5", total);
    }

    [Fact]
    public void ProfileAmountsAreRoundedToTwoPlacesOrShownTrimmed()
    {
        var profileScreen = GameObject.Find("Canvas").transform.Find("ProfileScreen");
        var ui = new ProfileUI(profileScreen);
        // "3.14159" is expected to be rounded to "3.14". " n/a " is not a number and is expected
        // to be shown trimmed as "n/a".
        ui.UpdateProfile(new ProfileData { total_cash_amount = "3.14159", total_winning_amount = " n/a ", cash_bonus_amount = "2" }, new LoginData());
        Assert.Equal("3.14", profileScreen.Find("TotalDepositamount", true).GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("n/a", profileScreen.Find("TotalWinningamount", true).GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void TournamentCardCapsLivePlayersAtTheSize()
    {
        var card = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TournamentCard"), GameObject.Find("Canvas").transform).GetComponent<TournamentCard>();
        // 120 live players against a size of 100 is expected to show "100 / 100". The second
        // update on the same card shows that a count under the size is kept and the counter is
        // rewritten.
        card.UpdateData(new CardData(new TournamentCardData { players = 120, tournament_size = "100", image = "card.png" }));
        Assert.Equal("100 / 100", card.transform.Find("PlayerCounter", true).GetComponent<TMPro.TextMeshProUGUI>().text);
        card.UpdateData(new CardData(new TournamentCardData { players = 42, tournament_size = "100", image = "card.png" }));
        Assert.Equal("42 / 100", card.transform.Find("PlayerCounter", true).GetComponent<TMPro.TextMeshProUGUI>().text);
    }
}
