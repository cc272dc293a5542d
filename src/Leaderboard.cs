/*
 * Loads the global leaderboard once, when the screen is constructed, and lays it out. The first
 * three entries fill the fixed Rank1 to Rank3 slots, and each further entry becomes a new RankCard
 * prefab under OtherRankContainer; every entry receives its zero-based index and the web handler,
 * so it can fetch its own data. The Menu and Wallet buttons forward to public callbacks, attached
 * in AddListeners and detached in RemoveAllListners.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardScreen : Screen
{
    private Button more;
    private Button wallet;
    private GameObject rankCardPrefab;
    private Transform otherCardsContainer;
    private PlayerRank rank1;
    private PlayerRank rank2;
    private PlayerRank rank3;

    public System.Action OnClickMoreButton = () =>
    {

    };

    public System.Action OnClickWalletButton = () =>
    {

    };

    private readonly string LEADERBOARD_URL = "https://quiz.triviahost.example/dev_quiz/WebServices/GlobalLeaderboard";
    public LeaderboardScreen(Transform screenContainer) : base(screenContainer)
    {
        rankCardPrefab = Resources.Load<GameObject>("RankCard");
        otherCardsContainer = screen.transform.Find("OtherRankContainer", true);
        rank1 = screen.transform.Find("Rank1", true).GetComponent<PlayerRank>();
        rank2 = screen.transform.Find("Rank2", true).GetComponent<PlayerRank>();
        rank3 = screen.transform.Find("Rank3", true).GetComponent<PlayerRank>();
        more = screen.transform.Find("Menu", true).GetComponent<Button>();
        wallet = screen.transform.Find("Wallet", true).GetComponent<Button>();
        FetchLeaderboardData();
    }

    private void OnClickMore()
    {
        OnClickMoreButton();
    }

    private void OnClickWallet()
    {
        OnClickWalletButton();
    }

    protected override string ScreenName => "Leaderboard";

    private void FetchLeaderboardData()
    {
        LeaderboardForm form = new LeaderboardForm("en");
        string json = JsonUtility.ToJson(form);
        webRequestHandler.Post(LEADERBOARD_URL, json, OnLeaderboardRequestProcessed);
    }

    private void OnLeaderboardRequestProcessed(string json, bool success)
    {
        // On failure the board keeps whatever it showed before.
        if (!success) return;
        JSONLeaderBoardScreenData responceData = JsonUtility.FromJson<JSONLeaderBoardScreenData>(json);

        PopulateLeaderBoard(responceData);

    }

    private void PopulateLeaderBoard(JSONLeaderBoardScreenData responceData)
    {
        // Only the extra cards are destroyed; the three podium slots are overwritten, so with
        // fewer than three entries the unfilled slots keep their earlier content.
        otherCardsContainer.DestroyAllChildren();
        for (int i = 0; i < responceData.response.data.Count; i++)
        {
            // Index 0 goes to Rank1, 1 to Rank2 and 2 to Rank3; for example a list of five entries
            // fills all three slots and creates two cards, with indices 3 and 4.
            if (i == 0)
            {
                rank1.SetPlayerData(responceData.response.data[i], i, webRequestHandler);
            }
            else if (i == 1)
            {
                rank2.SetPlayerData(responceData.response.data[i], i, webRequestHandler);
            }
            else if (i == 2)
            {
                rank3.SetPlayerData(responceData.response.data[i], i, webRequestHandler);
            }
            else
            {
                GameObject rankCardObj = GameObject.Instantiate(rankCardPrefab, otherCardsContainer);
                PlayerRank rankCard = rankCardObj.GetComponent<PlayerRank>();
                rankCard.SetPlayerData(responceData.response.data[i], i, webRequestHandler);
            }

        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        more.onClick.AddListener(OnClickMore);
        wallet.onClick.AddListener(OnClickWallet);
    }

    protected override void RemoveAllListners()
    {
        base.RemoveAllListners();
        more.onClick.RemoveListener(OnClickMore);
        wallet.onClick.RemoveListener(OnClickWallet);
    }
}
/// <summary>
/// Request body for the leaderboard call; only the language is sent.
/// </summary>
public class LeaderboardForm
{
    public string language;

    public LeaderboardForm(string language)
    {
        this.language = language;
    }
}
[System.Serializable]
public class Score
{
    public int player_id;
    public int score;
}
[System.Serializable]
public class TournamentResultForm
{
    public string tournament_id;
    public List<Score> score;

    public TournamentResultForm() { }

    public TournamentResultForm(string tournamentId)
    {
        tournament_id = tournamentId;
        score = new List<Score>();
        // The constructor seeds the list with a single Score entry.
        score.Add(new Score() { score = 50, player_id = 25 });
    }
}

[System.Serializable]
public class JSONLeaderBoardScreenData
{
    public LeaderBoardScreenResponse response;
}

[System.Serializable]
public class LeaderBoardScreenResponse
{
    public bool status;
    public string message;
    public List<LeaderBoardData> data;
}

[System.Serializable]
public class LeaderBoardData
{
    public int player_id;
    public string name;
    public string image;
    /// <summary>
    /// The amount arrives as a string and is passed to PlayerRank as-is.
    /// </summary>
    public string total_winning_amount;
}
