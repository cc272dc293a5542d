/*
 * Lists the user's transaction history. TransactionsScreen posts the user id and language taken
 * from the stored login response, parses the reply into the nested response classes, and
 * instantiates one Transaction prefab per entry. Each card's TransactionCardScript colours and
 * labels itself by whether the amount string starts with '+'.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TransactionCardScript : MonoBehaviour
{
    public TMPro.TextMeshProUGUI amount;
    public TMPro.TextMeshProUGUI amountLabel;
    public TMPro.TextMeshProUGUI amountLabelDeducted;
    public TMPro.TextMeshProUGUI txntype;
    public TMPro.TextMeshProUGUI transaction_id;
    public TMPro.TextMeshProUGUI txn_date;

    public void SetData(TransactionInfo transactionInfo)
    {
        amount.text = transactionInfo.amount;
        // The first character of amount decides credit or debit. "+50" gives green text with
        // amountLabel shown, while "-20", or any other leading character, gives red text with
        // amountLabelDeducted shown. An empty amount string makes the index throw.
        amountLabel.color = transactionInfo.amount[0] == '+' ? Color.green : Color.red ;
        amountLabel.gameObject.SetActive( transactionInfo.amount[0] == '+');
        amountLabelDeducted.gameObject.SetActive(transactionInfo.amount[0] != '+');

        amount.color = transactionInfo.amount[0] == '+' ? Color.green : Color.red;
        txntype.text = transactionInfo.txn_type.ToString();
        txntype.color = transactionInfo.amount[0] == '+' ? Color.green : Color.red;
        transaction_id.text = transactionInfo.transaction_id;
        txn_date.text = transactionInfo.txn_date;
    }
}

public class TransactionsScreen : Screen
{
    private GameObject transactionPrefab;
    private Transform cardsContainer;

    private LoginResponceData data => DataContainer.LoginResponse;

    private readonly string TRANSACTION_URL = "https://quiz.example/dev_quiz/WebServices/transactionHistory";

    public TransactionsScreen(Transform screenContainer) : base(screenContainer)
    {
        transactionPrefab = Resources.Load<GameObject>("Transaction");
        cardsContainer = screen.transform.Find("CardsContainer", true);
        FetchTransactionData();
    }

    private void FetchTransactionData() {
        MyQuizForm myQuizForm = new MyQuizForm(data.response.data.user_id, data.response.data.language);
        Debug.Log("json = " + JsonUtility.ToJson(myQuizForm));
        webRequestHandler.Post(TRANSACTION_URL, JsonUtility.ToJson(myQuizForm), OnTransactionRequestProcessed);
    }

    private void OnTransactionRequestProcessed(string json, bool success) {
        if (!success) return;
        Debug.Log("json = " + json);

        var data = JsonUtility.FromJson<JsonTransactionResponseData>(json);
        PopulateCards(data);
    }


    void PopulateCards(JsonTransactionResponseData responceData) {
       
        // Clearing first means a second response replaces the list instead of appending to it.
        cardsContainer.DestroyAllChildren();
        
        // Entries arrive grouped by date. The groups are flattened, so cards appear group by group
        // in response order, and the group's own date field is not shown.
        responceData.response.data.ForEach(transactionData =>
        {
            transactionData.info.ForEach(transactionInfo =>
            {
                var cardInstance = UnityEngine.GameObject.Instantiate(transactionPrefab, cardsContainer);
                cardInstance.GetComponent<TransactionCardScript>().SetData(transactionInfo);
            });
        });
       
    }

    protected override string ScreenName => "TransactionScreen";

}

/// <summary>
/// JsonUtility maps JSON keys to these public field names, so renaming a field stops it from being
/// filled.
/// </summary>
[Serializable]
public class JsonTransactionResponseData
{
    public TransactionResponse response;
}

[Serializable]
public class TransactionResponse
{
    public bool status;
    public string message;
    public List<TransactionData> data;
}

[Serializable]
public class TransactionData
{
    public string date;
    public List<TransactionInfo> info;
}

[Serializable]
public class TransactionInfo
{
    public string amount;
    public string txn_type;
    public string transaction_id;
    public string txn_date;
    public object team_name;
}
