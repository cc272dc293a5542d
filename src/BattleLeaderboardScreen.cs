/*
 * Shows one battle's leaderboard and lets the player join it. The constructor clears old rows,
 * wires the menu, wallet and play buttons, fills in the entry fee and closing time from the battle
 * card, and fetches the leaderboard. The first three entries go into the fixed Rank1 to Rank3
 * slots, and every later entry gets a row instantiated from the RankCard prefab. Pressing play
 * posts a wallet check, and the reply's message text decides which public callback fires. Hide
 * destroys the instantiated rows and detaches the play handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattleLeaderboardScreen : Screen
{
    private LoginResponceData data => DataContainer.LoginResponse;

    readonly string LEADERBOARD_URL = "https://quiz.gardavo.com/dev_quiz/WebServices/BattleLeaderboard";
    readonly string CHECK_WALLET_URL = "https://quiz.gardavo.com/dev_quiz/WebServices/joinGameWalletAmount";
    const string BALANCE_MESSAGE = "Insufficient Balance";

    GameObject rankCardPrefab;
    Transform otherCardsContainer;

    PlayerRank rank1, rank2, rank3;

    BattleCard card;

    Button playWithButton, more, wallet;

    /// <summary>
    /// These callbacks start as empty delegates, so they can be invoked even when the owner assigns
    /// nothing.
    /// </summary>
    public System.Action<WalletCheckData> OnInsufficientBalance = (WalletCheckData a) => { };
    public System.Action OnClickWalletButton = () => { };
    public System.Action OnClickMoreButton = () => { };
    public System.Action OnSufficientBalance = () => { };

    public BattleLeaderboardScreen(Transform screenContainer, BattleCard card) : base(screenContainer)
    {
        this.card = card;
        rankCardPrefab = Resources.Load<GameObject>("RankCard");
        otherCardsContainer = screen.transform.Find("OtherRankContainer", true);
        // Rows left over from an earlier display are destroyed before the new ones are added.
        otherCardsContainer.DestroyAllChildren();

        rank1 = screen.transform.Find("Rank1", true).GetComponent<PlayerRank>();
        rank2 = screen.transform.Find("Rank2", true).GetComponent<PlayerRank>();
        rank3 = screen.transform.Find("Rank3", true).GetComponent<PlayerRank>();

        more = screen.transform.Find("Menu", true).GetComponent<Button>();
        more.onClick.AddListener(() =>
        {
            OnClickMoreButton();
        });
        wallet = screen.transform.Find("Wallet", true).GetComponent<Button>();
        wallet.onClick.AddListener(() =>
        {
            OnClickWalletButton();
        });

        playWithButton = screen.transform.Find("PlayButton", true).GetComponent<Button>();
        var playWithText = playWithButton.transform.Find("PlayWithText", true).GetComponent<TextMeshProUGUI>();
        var closingTime = screen.transform.Find("ClosingTime", true).GetComponent<TextMeshProUGUI>();

        playWithText.text = "Play With Rs." + card.CardData.BattleCardData.entry_fee;
        closingTime.text = "Closes at " + card.CardData.BattleCardData.battle_end_time;

        // The play handler is added as a method group so Hide can remove the same delegate.
        playWithButton.onClick.AddListener(OnClickPlayWithButton);

        FetchBattleLeaderboardData();
    }

    void OnClickPlayWithButton()
    {
        // Only the user id and battle id are sent; tournament_id is left null.
        CheckWalletForm form = new CheckWalletForm(data.response.data.user_id.ToString(), card.CardData.BattleCardData.id.ToString(), null);
        webRequestHandler.Post(CHECK_WALLET_URL, JsonUtility.ToJson(form), OnCheckWalletRequestProcessed);
    }

    protected override string ScreenName => "BattleLeaderboard";

    void FetchBattleLeaderboardData()
    {
        BattleLeaderboardForm form = new BattleLeaderboardForm(card.CardData.BattleCardData.id.ToString(), "en");
        webRequestHandler.Post(LEADERBOARD_URL, JsonUtility.ToJson(form), OnBattleLeaderboardRequestProcessed);
    }

    void OnBattleLeaderboardRequestProcessed(string json, bool success)
    {
        if (!success) return;
        BattleLeaderBoardResponseData responceData = JsonUtility.FromJson<BattleLeaderBoardResponseData>(json);
        PopulateBattleLeaderBoard(responceData);
    }

    void OnCheckWalletRequestProcessed(string json, bool success)
    {
        if (!success) return;
        JsonWalletCheckResponseData responceData = JsonUtility.FromJson<JsonWalletCheckResponseData>(json);
        // The choice rests on an exact match with the message text. Any other message, whatever
        // the status, leads to OnSufficientBalance.
        if (responceData.response.message == BALANCE_MESSAGE)
        {
            OnInsufficientBalance(responceData.response.data);
        }
        else
        {
            OnSufficientBalance();
        }
    }

    void PopulateBattleLeaderBoard(BattleLeaderBoardResponseData responceData)
    {
        // Entry indexes are zero-based and are passed on as they are. With five entries, indexes 0
        // to 2 fill the podium slots and 3 and 4 get new rows. With fewer than three entries, the
        // unused podium slots keep whatever they showed before.
        for (int i = 0; i < responceData.response.data.Count; i++)
        {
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
                // This local card is a new row object and hides the battle card field inside this
                // block.
                var card = GameObject.Instantiate(rankCardPrefab, otherCardsContainer);
                card.GetComponent<PlayerRank>().SetPlayerData(responceData.response.data[i], i, webRequestHandler);
            }
        }
    }

    public override void Hide()
    {
        base.Hide();
        // Destroying the rows means the next population starts from an empty container.
        otherCardsContainer.DestroyAllChildren();

        playWithButton.onClick.RemoveListener(OnClickPlayWithButton);
    }
}
public class CheckWalletForm
{
    public string user_id;
    public string battle_id;
    public string tournament_id;

    public CheckWalletForm(string user_id, string battle_id, string tournament_id)
    {
        this.user_id = user_id;
        this.battle_id = battle_id;
        this.tournament_id = tournament_id;
    }
}
public class BattleLeaderboardForm
{
    public string battle_id;
    public string language;

    public BattleLeaderboardForm(string battle_id, string language)
    {
        this.battle_id = battle_id;
        this.language = language;
    }
}

#region BattleLeaderBoard
[System.Serializable]
public class BattleLeaderBoardResponseData
{
    public BattleLeaderBoardResponse response;
}

[System.Serializable]
public class BattleLeaderBoardResponse
{
    public bool status;
    public string message;
    public int players;
    public List<BattleLeaderBoardData> data;
}

[System.Serializable]
public class BattleLeaderBoardData
{
    public string player_id;
    public string name;
    public string image;
    public int winning_amount;
}
#endregion

#region Wallet Check
[System.Serializable]
public class JsonWalletCheckResponseData
{
    public WalletCheckResponse response;
}

[System.Serializable]
public class WalletCheckResponse
{
    public bool status;
    public int code;
    public string message;
    public WalletCheckData data;
}

[System.Serializable]
public class WalletCheckData
{
    public string toPay;
}
#endregion
