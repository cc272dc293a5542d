/*
 * Confirms an entry fee before a battle or tournament. The screen shows the fee twice along with
 * the user's cash plus winning balance, and on Play it posts a join request and hands control back
 * through a callback. Which constructor ran decides the mode, since only that constructor's data
 * field is set. The two form classes are the JSON bodies of the join requests.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SufficientBalanceScreen : Screen
{
    protected override string ScreenName => "PaymentConfirmationScreen";

    /// <summary>
    /// Read from DataContainer on every access, so a login response must already be stored when
    /// this screen is built or clicked.
    /// </summary>
    private LoginData loginData => DataContainer.LoginResponse.response.data;
    private BattleCardData battledata;
    private TournamentCardData tournamentdata;

    private Button playButton;
    /// <summary>
    /// The join endpoints. Each one receives the matching form as a JSON body.
    /// </summary>
    private readonly string JOIN_BATTLE_URL = "https://quiz.backend.example/dev_quiz/WebServices/JoinBattle";
    private readonly string JOIN_TOURNAMENT_URL = "https://quiz.backend.example/dev_quiz/WebServices/JoinTournament";

    public Action OnClickPlayBattleButton = () => { };
    public Action OnClickPlayTournamentButton = () => { };

    public SufficientBalanceScreen(Transform screenContainer, BattleCardData battledata) : base(screenContainer)
    {
        this.battledata = battledata;
        screen.transform.Find("EntryFeeAmount", true).GetComponent<TextMeshProUGUI>().text =
            "Rs." + battledata.entry_fee;
        screen.transform.Find("ToPayAmount", true).GetComponent<TextMeshProUGUI>().text =
            "Rs." + battledata.entry_fee;
        // The two balances are shown as their sum as doubles: a cash balance of 120 and a winning
        // balance of 30.5 display as Rs.150.5.
        screen.transform.Find("WiiningPlusDepositAmount", true).GetComponent<TextMeshProUGUI>().text =
            "Rs."+(Convert.ToDouble(loginData.cash_balance) + Convert.ToDouble(loginData.winning_balance));
        playButton = screen.transform.Find("PlayButton", true).GetComponent<Button>();
    }
    
    public SufficientBalanceScreen(Transform screenContainer, TournamentCardData tournamentdata) : base(screenContainer)
    {
        this.tournamentdata = tournamentdata;
        screen.transform.Find("EntryFeeAmount", true).GetComponent<TextMeshProUGUI>().text =
            "Rs." + tournamentdata.entry_fee;
        screen.transform.Find("ToPayAmount", true).GetComponent<TextMeshProUGUI>().text =
            "Rs." + tournamentdata.entry_fee;
        screen.transform.Find("WiiningPlusDepositAmount", true).GetComponent<TextMeshProUGUI>().text =
            "Rs."+(Convert.ToDouble(loginData.cash_balance) + Convert.ToDouble(loginData.winning_balance));
        playButton = screen.transform.Find("PlayButton", true).GetComponent<Button>();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        // Only one data field is set by either constructor, so the play button gets at most one
        // join call. RemoveAllListners mirrors this with the same checks.
        if (tournamentdata != null)
        {
            playButton.onClick.AddListener(CallJoinTournamentAPI);
        }
        if (battledata != null)
        {
            playButton.onClick.AddListener(CallJoinBattleAPI);
        }
    }

    protected override void RemoveAllListners()
    {
        base.RemoveAllListners();
        if (tournamentdata != null)
        {
            playButton.onClick.RemoveListener(CallJoinTournamentAPI);
        }
        if (battledata != null)
        {
            playButton.onClick.RemoveListener(CallJoinBattleAPI);
        }
    }

    private void CallJoinBattleAPI()
    {
        JoinBattleForm battleForm = new JoinBattleForm(loginData.user_id, battledata.id);
        webRequestHandler.Post(JOIN_BATTLE_URL, JsonUtility.ToJson(battleForm), OnJoinBattleResponse);
    }

    private void OnJoinBattleResponse(string json, bool success)
    {
        // Calls back into ScreenController, which opens matchmaking and hides the leaderboard
        // under this overlay.
        OnClickPlayBattleButton();
    }

    private void CallJoinTournamentAPI()
    {
        JoinTournamentForm tournamentForm = new JoinTournamentForm(loginData.user_id, tournamentdata.id);
        webRequestHandler.Post(JOIN_TOURNAMENT_URL, JsonUtility.ToJson(tournamentForm), OnJoinTournamentResponse);
    }

    private void OnJoinTournamentResponse(string json, bool success)
    {
        Debug.Log("tournament paisa cut gaya: ");
        OnClickPlayTournamentButton();
    }
}

/// <summary>
/// JsonUtility turns the public fields into keys, so user 5 joining battle 9 is sent as
/// {"user_id":5,"battle_id":9}.
/// </summary>
[Serializable]
public class JoinBattleForm
{
    public int user_id;
    public int battle_id;

    public JoinBattleForm(int user_id, int battle_id)
    {
        this.user_id = user_id;
        this.battle_id = battle_id;
    }
}

[Serializable]
public class JoinTournamentForm
{
    public int user_id;
    public int tournament_id;

    public JoinTournamentForm(int user_id, int tournament_id)
    {
        this.user_id = user_id;
        this.tournament_id = tournament_id;
    }
}
