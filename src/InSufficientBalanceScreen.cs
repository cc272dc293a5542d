/*
 * Shows the not-enough-balance panel for either a battle or a tournament entry. Each constructor
 * writes the entry fee, the amount to pay and the player's cash plus winning balance (bonus is not
 * included) into named labels, then routes the add-cash button to OnClickAddCash. Both read the
 * same stored login data: one reads it directly and the other through loginData. For example, cash
 * "50" and winning "20" display as "Rs.70". The button listener is added in the constructor and
 * not removed by this class.
 */
using System;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class InSufficientBalanceScreen : Screen
{
    /// <summary>
    /// Re-reads the stored login data on each access.
    /// </summary>
    private LoginData loginData
    {
        get
        {
            return DataContainer.LoginResponse.response.data;
        }
    }
    public System.Action OnClickAddCash = () =>
    {

    };
    public InSufficientBalanceScreen(UnityEngine.Transform screenContainer, WalletCheckData data, BattleCard battleCard) : base(screenContainer)
    {
        screen.transform.Find("EntryFeeAmount", true).GetComponent<TextMeshProUGUI>().text = "Rs." + battleCard.CardData.BattleCardData.entry_fee.ToString();
        screen.transform.Find("ToPayAmount", true).GetComponent<TextMeshProUGUI>().text = "Rs." + data.toPay;

        double cash = Convert.ToDouble(DataContainer.LoginResponse.response.data.cash_balance);
        double winning = Convert.ToDouble(DataContainer.LoginResponse.response.data.winning_balance);

        screen.transform.Find("WiiningPlusDepositAmount", true).GetComponent<TextMeshProUGUI>().text = "Rs." + (cash + winning).ToString();
        screen.transform.Find("AddCashRegister", true).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickAddCash();
        });
    }
    public InSufficientBalanceScreen(UnityEngine.Transform screenContainer, TournamentWalletCheckData data, TournamentCard tournamentCard) : base(screenContainer)
    {
        screen.transform.Find("EntryFeeAmount", true).GetComponent<TextMeshProUGUI>().text = "Rs." + tournamentCard.CardData.TournamentCardData.entry_fee.ToString();
        screen.transform.Find("ToPayAmount", true).GetComponent<TextMeshProUGUI>().text = "Rs." + data.toPay;

        double cash = Convert.ToDouble(loginData.cash_balance);
        double winning = Convert.ToDouble(loginData.winning_balance);

        screen.transform.Find("WiiningPlusDepositAmount", true).GetComponent<TextMeshProUGUI>().text = "Rs." + (cash + winning).ToString();
        screen.transform.Find("AddCashRegister", true).GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickAddCash();
        });
    }

    protected override string ScreenName => "InsufficientBalanceScreen";
}
