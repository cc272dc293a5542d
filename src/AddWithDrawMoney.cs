/*
 * Runs the withdraw screen: as soon as it is built, it requests the user's bank details and fills
 * in the bank name, account number and winning amount labels. The withdraw button and the amount
 * field are hooked up in AddListeners and unhooked in RemoveAllListners, so the typed amount lands
 * in a field. Pressing the button posts that amount as a "Bank" withdraw request, and the result
 * is shown in a dialog.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AddWithDrawMoney : Screen
{
    TextMeshProUGUI banknametext;
    TextMeshProUGUI accountnumbertext;
    TextMeshProUGUI winningamount;
    Button withdrawNowButton;
    TMP_InputField amountfield;
    string amount;
    LoginData loginData => DataContainer.LoginResponse.response.data;

    readonly string ADD_WITHDRAW_MONEY_URL = "https://quiz.gardavo.com/dev_quiz/WebServices/addWithdrawRequest";
    readonly string BANK_DETAILS_URL = "https://quiz.gardavo.com/dev_quiz/WebServices/bank_details";
    Dialog dialog;

    public AddWithDrawMoney(Transform screenContainer) : base(screenContainer)
    {

        BankDetailsForm bankDetailsForm = new BankDetailsForm(loginData.user_id, "en");
        webRequestHandler.Post(BANK_DETAILS_URL, JsonUtility.ToJson(bankDetailsForm), OnVerifyBankDetailsRequestProcessed);

        // A single dialog object is built here and reused for every message the screen shows.
        dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        banknametext = screen.transform.Find("banknametext", true).GetComponent<TextMeshProUGUI>();
        accountnumbertext = screen.transform.Find("accountnumbertext", true).GetComponent<TextMeshProUGUI>();
        winningamount = screen.transform.Find("winningamount", true).GetComponent<TextMeshProUGUI>();
        withdrawNowButton = screen.transform.Find("WithdrawNowButton", true).GetComponent<Button>();
        amountfield = screen.transform.Find("amountfield", true).GetComponent<TMP_InputField>();
    }
    void OnVerifyBankDetailsRequestProcessed(string json, bool success)
    {
        // A failed bank-details request shows nothing and leaves the labels unchanged.
        if (!success) return;
        JsonBankDetailsResponseData jsonBankDetailsResponseData = JsonUtility.FromJson<JsonBankDetailsResponseData>(json);
        // The winning amount is shown exactly as the server text, with no formatting.
        winningamount.text = jsonBankDetailsResponseData.response.data.winning_amount;
        banknametext.text = jsonBankDetailsResponseData.response.data.bank_name;
        accountnumbertext.text = jsonBankDetailsResponseData.response.data.account_no;
    }
    void OnAmountValueChange(string amount)
    {
        this.amount = amount;
        Debug.Log("userid : " + loginData.user_id +"amount : form  "+ amount);
    }
    void SendAmount()
    {
        Debug.Log("userid : " + loginData.user_id + "amount : " + amount);
        // The amount is sent as the raw field text.
        AddWithDrawAmountForm amountForm = new AddWithDrawAmountForm(loginData.user_id, amount , "Bank");
        webRequestHandler.Post(ADD_WITHDRAW_MONEY_URL, JsonUtility.ToJson(amountForm), OnVerifyRequestProcessed);
    }

    void OnVerifyRequestProcessed(string json, bool success)
    {
        // A transport failure shows a generic message, while a reply that arrives shows the
        // server's own message.
        if (!success)
        {
            dialog.Show("Something went wrong. Please try again.");
            return;
        }
        // The reply is parsed through the Response type, and only its message is read.
        JsonAddWithDrawResponseData jsonDataResponce = JsonUtility.FromJson<JsonAddWithDrawResponseData>(json);
        Debug.Log("Alex OnVerifyRequestProcessed :" + jsonDataResponce.response.message);
        dialog.Show(jsonDataResponce.response.message);
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        // Method groups are used here, rather than lambdas, so the matching RemoveListener calls
        // remove the same delegates.
        withdrawNowButton.onClick.AddListener(SendAmount);
        amountfield.onValueChanged.AddListener(OnAmountValueChange);
    }

    protected override void RemoveAllListners()
    {
        base.RemoveAllListners();
        withdrawNowButton.onClick.RemoveListener(SendAmount);
        amountfield.onValueChanged.RemoveListener(OnAmountValueChange);
    }

    protected override string ScreenName => "AddWithdrawMoney";
}

[System.Serializable]
public class AddWithDrawAmountForm
{
    public int user_id;
    public string withdraw_amount;
    public string type;
    public AddWithDrawAmountForm(int user_id, string withdraw_amount,string type)
    {
        this.user_id = user_id;
        this.withdraw_amount = withdraw_amount;
        this.type = type;
    }
}
[System.Serializable]
public class JsonAddWithDrawResponseData
{
    public Response response;
}
[System.Serializable]
public class AddWithDrawResponse
{
    public bool status;
    public string message;
    public AddWithDrawData data;
}

[System.Serializable]
public class AddWithDrawData
{
}
#region Bank Details
[System.Serializable]
public class BankDetailsForm
{
    public int user_id;
    public string language;

    public BankDetailsForm(int user_id, string language)
    {
        this.user_id = user_id;
        this.language = language;
    }
}
[System.Serializable]
public class JsonBankDetailsResponseData
{
    public BankDetailsResponse response;
}

[System.Serializable]
public class BankDetailsResponse
{
    public bool status;
    public System.Object message;
    public BankDetailsData data;
}

[System.Serializable]
public class BankDetailsData
{
    public string winning_amount;
    public string bank_name;
    public string account_no;
    public int min_withdraw_amount;
}
#endregion
