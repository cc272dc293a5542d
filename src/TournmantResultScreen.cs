/*
 * Shows the result of a tournament attempt. The constructor looks up the screen's widgets, sets
 * the remaining-chances label and the replay button from the card's attempt_left, then posts the
 * correct-answer count to the tournament score service. The reply is parsed into
 * TournamentResultData. Its first entry fills the player's rank, score, amount and picture, and
 * the whole list, sorted by rank, becomes one ResultCard per player. The replay button forwards
 * clicks to the public OnClickPlayAgain action, which starts as an empty delegate so it can be
 * invoked without a null check.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentResultScreen : Screen
{
    private GameObject resultCardPrefab;
    private Transform resultCardContainer;

    private TournamentCard card;
    LoginResponceData data;
    TextMeshProUGUI playWithText;
    TextMeshProUGUI closingTime;
    Button playWithButton;
    TextMeshProUGUI rank;
    TextMeshProUGUI score;
    TextMeshProUGUI amount;
    TextMeshProUGUI chanceLeft;
    Image playerImage;
    Button torunamentReplayButton;
    TournamentResult tournamentResult;
    private LoginData loginData => DataContainer.LoginResponse.response.data;

    private readonly string TOURNAMENT_RESULT_URL = "https://quiz.example/dev_quiz/WebServices/TournamentScore";

    public System.Action OnClickPlayAgain = () => { };

    public TournamentResultScreen(Transform screenContainer, TournamentCard card,TournamentResult tournamentResult) : base(screenContainer)
    {
        this.card = card;
        this.tournamentResult = tournamentResult;

        resultCardPrefab = Resources.Load<GameObject>("ResultCard");
        resultCardContainer = screen.transform.Find("ResultsCardsContainer", true);
        rank = screen.transform.Find("Rankvalue", true).GetComponent<TextMeshProUGUI>();
        score = screen.transform.Find("ScoreValue", true).GetComponent<TextMeshProUGUI>();
        amount = screen.transform.Find("AmountValue", true).GetComponent<TextMeshProUGUI>();
        torunamentReplayButton = screen.transform.Find("TorunamentReplayButton", true).GetComponent<Button>();
        chanceLeft = screen.transform.Find("ChanceLeft", true).GetComponent<TextMeshProUGUI>();
        // The label shows attempt_left minus one: attempt_left 3 displays 2, and attempt_left 1
        // displays 0.
        var attempt = card.CardData.TournamentCardData.attempt_left - 1;

        chanceLeft.text = card.CardData.TournamentCardData.attempt_left.ToString();
        chanceLeft.text = attempt.ToString();
        // For attempt_left 0 or less the subtraction would give a negative number, so the label is
        // forced to 0.
        if (card.CardData.TournamentCardData.attempt_left <= 0) {
            chanceLeft.text = "0";
            torunamentReplayButton.interactable =false;
        }

        // This assignment sets the button's final state and overrides the one in the block above.
        // The button is enabled only when attempt_left is at least 2, which is when the displayed
        // count is at least 1.
        torunamentReplayButton.interactable = card.CardData.TournamentCardData.attempt_left >1;

        playerImage = screen.transform.Find("Playerpic", true).GetComponent<Image>();

        FetchTournamentResultData();

    }

    private void FetchTournamentResultData() {
        // The room_id is a new GUID on every call, and the score is the number of correct answers
        // from the finished round.
        TournamentScoreForm form = new TournamentScoreForm(card.CardData.TournamentCardData.id,
            Guid.NewGuid().ToString(),
            loginData.user_id,
            tournamentResult.correctAnswerCounter);

        webRequestHandler.Post(TOURNAMENT_RESULT_URL, JsonUtility.ToJson(form),OnTournamentRequestProcessed);
    }

    private void OnTournamentRequestProcessed(string json, bool success) {
        // On failure nothing changes, so the result list and the player fields keep whatever the
        // prefab holds.
        if (!success) return;
        var data = JsonUtility.FromJson<TournamentResultData>(json);
        PopulateCards(data); 
    }

    protected override string ScreenName => "TournamentResultScreen";

     void PopulateCards(TournamentResultData data)
    {
        
        // Old cards are removed first so a repeated response does not duplicate entries. An empty
        // list therefore leaves the container empty and the player fields untouched.
        resultCardContainer.DestroyAllChildren();
        if (data.response.data.Count == 0) return;

        // The first entry is read before sorting and is treated as the current player's own row.
        PlayerData myData = data.response.data[0];

        webRequestHandler.DownloadImage(myData.image, OnDownLoadImageComplete);
        rank.text = myData.rank;
        score.text = myData.player_score;
        Debug.Log("player score: " + myData.player_score);
        amount.text = myData.winning_amount.ToString();
        // Sorting uses PlayerData.CompareTo, ascending by numeric rank, so ranks "3", "1", "2"
        // produce cards in the order 1, 2, 3.
        data.response.data.Sort();
        data.response.data.ForEach(x => {
            var cardInstance = UnityEngine.GameObject.Instantiate(resultCardPrefab, resultCardContainer);
            cardInstance.GetComponent<ResultCardScript>().SetData(x, webRequestHandler);
        });
    }

    private void OnDownLoadImageComplete(Sprite sprite) {
        playerImage.overrideSprite = sprite;
    }

    protected override void AddListeners() {
        base.AddListeners();
        // This must name the same method as the RemoveListener call below, so the handler is
        // detached when listeners are removed.
        torunamentReplayButton.onClick.AddListener(OnClickPlayAgainButton);
    }
    private void OnClickPlayAgainButton() {
        OnClickPlayAgain();
    }


    protected override void RemoveAllListners() {
        base.RemoveAllListners();
        torunamentReplayButton.onClick.RemoveListener(OnClickPlayAgainButton);
    }
}

[Serializable]
public class TournamentScoreForm {
    public int tournament_id;
    public string room_id;
    public int player_id;
    public int score;

    public TournamentScoreForm(int tournament_id, string room_id, int player_id, int score) {
        this.tournament_id = tournament_id;
        this.room_id = room_id;
        this.player_id = player_id;
        this.score = score;
    }
}


[Serializable]
public class TournamentResultData {
    public Response response;
}

[Serializable]
public class Response {
    public bool status;
    public string message;
    public List<PlayerData> data;
}

[Serializable]
public class PlayerData : IComparable<PlayerData> {
    public int player_id;
    public string name;
    public string image;
    public string player_score;
    public int winning_amount;
    public string rank;
    public int attempts;

    /// <summary>
    /// Ranks are compared as parsed integers, so "10" sorts after "9" rather than before it as text
    /// would. A rank that is not an integer string makes int.Parse throw.
    /// </summary>
    public int CompareTo(PlayerData other) {
        int myRank = int.Parse(this.rank);
        int otherRank = int.Parse(other.rank);
        return myRank - otherRank;
    }

}
