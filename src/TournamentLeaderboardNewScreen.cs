/*
 * Shows a tournament's details and standings, and starts a paid entry into it. The constructor
 * fills the header from the card's TournamentCardData, builds one row per prize_list entry, and
 * sets up two tab toggles with their panels. It enables Play only while attempts remain, then
 * posts the leaderboard request. In the reply, the first entry fills the player's own rank, score,
 * amount and picture, and all entries become result cards sorted by rank. Play posts a wallet
 * check, and the reply message decides which of the two balance events is raised. The classes
 * below are the JSON request and response shapes for those calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class TournamentLeaderBoardNewScreen : Screen
{

    TournamentCard card;
    GameObject resultCardPrefab;
    Transform resultCardContainer;
    TextMeshProUGUI rank;
    TextMeshProUGUI score;
    TextMeshProUGUI amount;
    TextMeshProUGUI chanceLeft;
    Image playerImage;
    Toggle winningTab;
    Toggle leaderboardTab;
    Transform leaderBoardTournament;
    Transform winningList;

    private LoginResponceData data
    {
        get
        {
            return DataContainer.LoginResponse;
        }
    }
    readonly string CHECK_WALLET_URL = "https://quiz.example/dev_quiz/WebServices/joinGameWalletAmount";
    readonly string TOURNAMENT_LEADERBOARD_URL = "https://quiz.example/dev_quiz/WebServices/TournamentLeaderboard";

    /// <summary>
    /// Compared for exact equality with the server's message. Any other message is treated as
    /// enough balance.
    /// </summary>
    private const string BALANCE_MESSAGE = "Insufficient Balance";

    TextMeshProUGUI playWithAmount;
    TextMeshProUGUI closingTime;
    Button playWithButton;
    Button more;
    Button wallet;
    Transform prizeRankHolder;
    GameObject randPrizePrefab;
    /// <summary>
    /// The four events start as empty delegates so they can be invoked without subscribers.
    /// </summary>
    public System.Action OnClickMore = delegate { };
    public System.Action OnClickWallet = delegate { };
    public System.Action<TournamentWalletCheckData> OnInsufficientBalanceTournament = delegate { };
    public System.Action OnSufficientBalanceTournament = delegate { };

    Dialog dialog;
    public TournamentLeaderBoardNewScreen(Transform screenContainer, TournamentCard card,bool showWinning) : base(screenContainer)
    {
        // The dialog is attached to the scene object found by the name DialogueContainer.
        dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        this.card = card;
        randPrizePrefab = Resources.Load<GameObject>("IndexContainer");

        resultCardPrefab = Resources.Load<GameObject>("ResultCard");
        resultCardContainer = screen.transform.Find("ResultsCardsContainer", true);
        rank = screen.transform.Find("Rankvalue", true).GetComponent<TextMeshProUGUI>();
        score = screen.transform.Find("ScoreValue", true).GetComponent<TextMeshProUGUI>();
        amount = screen.transform.Find("AmountValue", true).GetComponent<TextMeshProUGUI>();
        playerImage = screen.transform.Find("Playerpic", true).GetComponent<Image>();
        winningTab = screen.transform.Find("winningTab", true).GetComponent<Toggle>();
        leaderboardTab = screen.transform.Find("leaderboardTab", true).GetComponent<Toggle>();
        leaderBoardTournament = screen.transform.Find("LeaderBoardTournament", true).GetComponent<Transform>();
        winningList = screen.transform.Find("WinningList", true).GetComponent<Transform>();
        // Removing the listeners before setting isOn keeps the initial state from firing handlers.
        // RegisterUIEvents adds the real ones afterwards.
        winningTab.onValueChanged.RemoveAllListeners();
        leaderboardTab.onValueChanged.RemoveAllListeners();
        // With showWinning true, the leaderboard tab is on and its panel is shown, while the
        // winning tab is off and its list hidden. With false, the reverse holds.
        winningTab.isOn = !showWinning;
        winningList.gameObject.SetActive(!showWinning);
        leaderboardTab.isOn = showWinning;
        leaderBoardTournament.gameObject.SetActive(showWinning);
        more = screen.transform.Find("Menu", true).GetComponent<Button>();
        wallet = screen.transform.Find("Wallet", true).GetComponent<Button>();
        playWithButton = screen.transform.Find("PlayButton", true).GetComponent<Button>();
        playWithAmount = playWithButton.transform.Find("PlayWithAmount", true).GetComponent<TextMeshProUGUI>();
        closingTime = screen.transform.Find("TournamentEndTime", true).GetComponent<TextMeshProUGUI>();
        Debug.Log("entery fee : " + card.CardData.TournamentCardData.entry_fee);
        playWithAmount.text = card.CardData.TournamentCardData.entry_fee.ToString();
        closingTime.text = card.CardData.TournamentCardData.end_date;
        screen.transform.Find("prizepooltamount",true).GetComponent<TextMeshProUGUI>().text = 
            "Rs." + card.CardData.TournamentCardData.winning_amount.ToString();
        screen.transform.Find("numofplayers",true).GetComponent<TextMeshProUGUI>().text = 
            card.CardData.TournamentCardData.players.ToString();        
        screen.transform.Find("TournamentCard",true).GetComponent<TournamentCard>().UpdateData(card.CardData);

        prizeRankHolder = screen.transform.Find("Rank&Prize", true);
        // Clearing first ensures each prize entry gives exactly one row.
        prizeRankHolder.DestroyAllChildren();
        var prizeList = card.CardData.TournamentCardData.prize_list;        
        for (int i = 0; i < prizeList.Count; i++)
        {
            Transform RankPrize = GameObject.Instantiate(randPrizePrefab, prizeRankHolder).transform;
            SetData(RankPrize, prizeList[i]);
        }

        // With attempt_left at 0 the button is disabled, and the click handler also returns early.
        playWithButton.interactable = card.CardData.TournamentCardData.attempt_left > 0;
        RegisterUIEvents();
        // The leaderboard request is sent from the constructor, before Show.
        FetchTournamentResultData();
    }

    private void SetData(Transform obj,PrizeObject prizeObj)
    {
        obj.Find("Rank", true).GetComponent<TextMeshProUGUI>().text = prizeObj.rank;
        obj.Find("Amount", true).GetComponent<TextMeshProUGUI>().text = "Rs." + prizeObj.prize.ToString();        
    }

    private void FetchTournamentResultData() {
        TournamentLeaderBoardForm requestForm = new TournamentLeaderBoardForm(data.response.data.user_id, card.CardData.TournamentCardData.id, data.response.data.language);
        webRequestHandler.Post(TOURNAMENT_LEADERBOARD_URL, JsonUtility.ToJson(requestForm), OnTournamentRequestProcessed);
    } 
    private void OnTournamentRequestProcessed(string json, bool success)
    {        
        // A failed request leaves the existing cards and header values as they are.
        if (!success) return;
        JsonTournamentLeaderBoardResponseData data = JsonUtility.FromJson<JsonTournamentLeaderBoardResponseData>(json);       
        PopulateCards(data);
    }
    private void PopulateCards(JsonTournamentLeaderBoardResponseData data) {
        resultCardContainer.DestroyAllChildren();
        List<TournamentLeaderBoardData> sortedList = null;
        // An empty list leaves the header fields untouched, and the card container stays empty
        // because it was already cleared.
        if (data.response.data.Count > 0)
        {
            // The server's first entry is taken as the current user's own standing, whatever its
            // rank.
            TournamentLeaderBoardData currentUserScore = data.response.data[0];
            webRequestHandler.DownloadImage(currentUserScore.image, OnDownLoadImageComplete);
            rank.text = currentUserScore.rank.ToString();
            score.text = currentUserScore.player_score.ToString();          
            amount.text = currentUserScore.winning_amount.ToString();
            // Sorts ascending by rank; for example, ranks 3, 1, 2 become 1, 2, 3. Ties keep the
            // server's order, because OrderBy is stable.
            sortedList = data.response.data.OrderBy(x => x.rank).ToList();  
        }

        if(sortedList != null)sortedList.ForEach(x => {
            // Each card receives the web request handler so it can load its own image.
            GameObject.Instantiate(resultCardPrefab, resultCardContainer).GetComponent<ResultCardScript>().SetData(x, webRequestHandler);
        });
    }
    
    private void OnDownLoadImageComplete(Sprite sprite)
    {       
        playerImage.overrideSprite = sprite;
    }  

    protected override void AddListeners()
    {
        base.AddListeners();
        more.onClick.AddListener(OnClickMoreButton);      
        wallet.onClick.AddListener(OnClickWalletButton);
        playWithButton.onClick.AddListener(OnClickPlayWithButtonTournament);   
    }
    void OnClickMoreButton() {
        OnClickMore.Invoke();
    } 
    void OnClickWalletButton() {
        OnClickWallet.Invoke();
    }
    void OnClickPlayWithButtonTournament()
    {
        Debug.Log("attempts" + card.CardData.TournamentCardData.attempt_left);
        if (!playWithButton.interactable) return;
        // Tournaments send a null battle_id, because this form is shared with battle entry.
        TournamentCheckWalletForm form = new TournamentCheckWalletForm(data.response.data.user_id.ToString(), null, card.CardData.TournamentCardData.id.ToString());
        webRequestHandler.Post(CHECK_WALLET_URL, JsonUtility.ToJson(form), OnCheckWalletRequestProcessed);
    }
    private void OnCheckWalletRequestProcessed(string json, bool success)
    {
        if (!success)
        {
            dialog.Show("Something went wrong. Please try again.");
            return;
        }
        JsonTournamentWalletCheckResponseData response = JsonUtility.FromJson<JsonTournamentWalletCheckResponseData>(json);
        if (response.response.message == BALANCE_MESSAGE)
        {
            // Passes the server's data, including toPay, so the subscriber can ask for the missing
            // amount.
            OnInsufficientBalanceTournament.Invoke(response.response.data);
        }
        else
        {
            OnSufficientBalanceTournament.Invoke();
        }
    }

    /// <summary>
    /// These tab listeners are not removed in RemoveAllListners, which removes only the three
    /// buttons' handlers.
    /// </summary>
    void RegisterUIEvents() {
        winningTab.onValueChanged.AddListener((isON) => {
            winningList.gameObject.SetActive(isON);
        });
        leaderboardTab.onValueChanged.AddListener((isON) => {
            leaderBoardTournament.gameObject.SetActive(isON); 
        });
    }
    protected override string ScreenName { get { return "TournamentLeaderBoard"; } }
    protected override void RemoveAllListners()
    {
        base.RemoveAllListners();
        more.onClick.RemoveListener(OnClickMoreButton);        
        wallet.onClick.RemoveListener(OnClickWalletButton);
        playWithButton.onClick.RemoveListener(OnClickPlayWithButtonTournament);
    }
    
}

/// <summary>
/// Wallet-check request body. All ids are sent as strings.
/// </summary>
public class TournamentCheckWalletForm
{
    public string user_id;
    public string battle_id;
    public string tournament_id;

    public TournamentCheckWalletForm(string user_id, string battle_id , string tournament_id)
    {
        this.user_id = user_id;
        this.battle_id = battle_id;
        this.tournament_id = tournament_id;
    }
}
[System.Serializable]
public class JsonTournamentWalletCheckResponseData
{
    public TournamentWalletCheckResponse response;
}
[System.Serializable]
public class TournamentWalletCheckResponse
{
    public bool status;
    public int code;
    public string message;
    public TournamentWalletCheckData data;
}
[System.Serializable]
public class TournamentWalletCheckData
{
    /// <summary>
    /// Amount still to pay, kept as the string the server sent.
    /// </summary>
    public string toPay;
}

[System.Serializable]
public class TournamentLeaderBoardForm
{
    /// <summary>
    /// Field names match the JSON keys, because JsonUtility uses them directly.
    /// </summary>
    public int tournament_id;
    public string language;
    public int user_id;

    public TournamentLeaderBoardForm(int user_id, int tournament_id, string language)
    {
        this.tournament_id = tournament_id;
        this.language = language;
        this.user_id = user_id;
    }
}

[System.Serializable]
public class JsonTournamentLeaderBoardResponseData
{
    public TournamentLeaderBoardResponse response;
}
[System.Serializable]
public class TournamentLeaderBoardResponse
{
    public bool status;
    public string message;
    public List<TournamentLeaderBoardData> data;
}
[System.Serializable]
public class TournamentLeaderBoardData
{
    public int player_id;
    public string name;
    public string image;
    public int player_score;
    public int winning_amount;
    public int rank;
}
