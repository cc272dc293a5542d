/*
 * Runs the add-cash screen: the constructor wires every input and button once, and the typed
 * amount and coupon code are kept in fields as the user edits them. Applying a coupon posts the
 * code with this screen's order id, and the returned coupon data is kept only when the server
 * reports success; editing the code clears it again. Adding cash opens a payment URL built from
 * the user id, amount and order id, either in a web view started through the scene's
 * CoroutineRunner or, in the editor, in the system browser. PostPayment then either posts a
 * transaction update carrying the coupon details or only refreshes the shown balance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

public class AddCashScreen : Screen
{
    string couponCode;
    string amount;
    TextMeshProUGUI StatusText;

    readonly string COUPON_CODE_URL = "https://quiz.gardavo.com/dev_quiz/WebServices/applyCouponCode";
    readonly string UPDATE_TRANSACTION = "https://quiz.gardavo.com/dev_quiz/WebServices/updateTransactions";
    readonly string URL = "https://quiz.gardavo.com/dev_quiz/Home/addMoney?";
    readonly string order_id;
    TextMeshProUGUI currentBalance;
    readonly System.Random _random = new System.Random();

    CouponCodeData couponData;

    ProfileData profileData => DataContainer.ProfileData;
    LoginData loginData => DataContainer.LoginResponse.response.data;
    public AddCashScreen(Transform screenContainer) : base(screenContainer)
    {

        // The order id is fixed once per screen instance and is shared by the coupon request and
        // the payment URL. It is the login id followed by a five-digit draw: Next(10000, 99999)
        // excludes its upper bound, so the draw is 10000 to 99998. For example, id 42 with a draw
        // of 12345 gives "4212345".
        order_id = loginData.id + OrderIdRandomNumber(10000, 99999).ToString();
        var addAmount = screen.transform.Find("AmountToAdd", true).GetComponent<TMP_InputField>();

        StatusText = screenContainer.Find(ScreenName).Find("statusText", true).GetComponent<TextMeshProUGUI>();
        StatusText.text = null;
        // Clearing the listeners before adding one means a screen built again on the same UI
        // objects ends up with a single handler.
        addAmount.onValueChanged.RemoveAllListeners();
        // The amount is kept as the raw field text, with no parsing. It goes into the payment URL
        // and the transaction form exactly as typed.
        addAmount.onValueChanged.AddListener((x) => amount = x);
        var rs50Button = screen.transform.Find("Rs50Button", true).GetComponent<Button>();
        rs50Button.onClick.RemoveAllListeners();
        // The preset buttons only set the field text. TMP_InputField raises onValueChanged for
        // that change, so the listener above updates amount.
        rs50Button.onClick.AddListener(() => addAmount.text = "50");
        var rs100Button = screen.transform.Find("Rs100Button", true).GetComponent<Button>();
        rs100Button.onClick.RemoveAllListeners();
        rs100Button.onClick.AddListener(() => addAmount.text = "100");
        var rs500Button = screen.transform.Find("Rs500Button", true).GetComponent<Button>();
        rs500Button.onClick.RemoveAllListeners();
        rs500Button.onClick.AddListener(() => addAmount.text = "500");

        double cashBalance = System.Convert.ToDouble(profileData.total_cash_amount);
        double winBalance = System.Convert.ToDouble(profileData.total_winning_amount);
        double bonus = System.Convert.ToDouble(profileData.cash_bonus_amount);

        currentBalance = screen.transform.Find("CurrentBalanceAmount", true).GetComponent<TextMeshProUGUI>();
        // The balance shown is the sum of the three parts. For example, 100 + 20.5 + 5 displays
        // "125.5".
        currentBalance.text = (cashBalance + winBalance + bonus).ToString();


        TMP_InputField codeField = screen.transform.Find("EnterCouponCode", true).GetComponent<TMP_InputField>();
        codeField.onValueChanged.RemoveAllListeners();
        // Any edit drops the coupon data, so a coupon validated for earlier text cannot reach
        // PostPayment, and the old status message is cleared.
        codeField.onValueChanged.AddListener((x) =>
        {
            couponCode = x;
            couponData = null;
            StatusText.text = null;
        });

        var applyButton = screen.transform.Find("ApplyCode", true).GetComponent<Button>();
        applyButton.onClick.RemoveAllListeners();
        applyButton.onClick.AddListener(() =>
        {
            OnClickApplyCodeButton();
        });

        var addMoneyButton = screen.transform.Find("AddCashButton", true).GetComponent<Button>();
        addMoneyButton.onClick.RemoveAllListeners();
        addMoneyButton.onClick.AddListener(() =>
        {
            string url = URL + "user_id=" + loginData.user_id + "&amount=" + amount + "&order_id=" + order_id;
            // On a device, the web view's coroutine runs on the CoroutineRunner object found by
            // name, and PostPayment is passed to it as OnFinishCallback.
            if (!Application.isEditor)
            {
                var sampleWebView = new SampleWebView
                {
                    Url = url,
                    OnFinishCallback = PostPayment
                };

                var coroutineRunner = GameObject.Find("CoroutineRunner").GetComponent<CoroutineRunner>();
                coroutineRunner.StartCoroutine(sampleWebView.Start());
            }
            else
            {
                Application.OpenURL(url);
            }
        });

        // In the editor the browser gives no callback, so this button lets PostPayment be
        // triggered by hand.
        if (Application.isEditor)
        {
            Button editorButton = screen.transform.Find("EditorButton", true).GetComponent<Button>();
            editorButton.gameObject.SetActive(true);

            editorButton.onClick.RemoveAllListeners();
            editorButton.onClick.AddListener(() =>
            {
                PostPayment();
            });
        }
    }

    void PostPayment()
    {
        // Without an accepted coupon, no transaction update is posted; only the balance is
        // reloaded.
        if (couponData == null)
        {
            Debug.LogError("No coupon is applied. refreshing");
            RefreshMoney();
            return;
        }

        Debug.LogError("OrderID: " + couponData.order_id + "\nAmount" + amount);
        // The order id here is the one returned with the coupon data, not the order_id field.
        UpdateTransactionForm updateTransactionForm = new UpdateTransactionForm(loginData.user_id, couponData.order_id, amount, 22363060, couponData.coupon_code_id, couponData.discount_amount);
        
        Debug.LogError("Payment update\n" + JsonUtility.ToJson(updateTransactionForm));
        // The balance is refreshed whatever the response message or status is.
        webRequestHandler.Post(UPDATE_TRANSACTION, JsonUtility.ToJson(updateTransactionForm), (string message, bool status) =>
        {
            Debug.LogError("Transaction update response");
            Debug.LogError(message);
            RefreshMoney();
        });
    }

    void RefreshMoney()
    {
        // The callback receives the new balance as text and writes it straight into the label.
        DataContainer.UpdateProfile((money) => currentBalance.text = money);
    }

    public int OrderIdRandomNumber(int min, int max)
    {
        return _random.Next(min, max);
    }
    void OnClickApplyCodeButton()
    {
        // The order id is sent along so the coupon is checked against this screen's order.
        ApplyCouponForm applyCouponForm = new ApplyCouponForm(loginData.user_id.ToString(), couponCode, loginData.language, order_id);
        webRequestHandler.Post(COUPON_CODE_URL, JsonUtility.ToJson(applyCouponForm), OnApplyCodeProcessed);
    }

    void OnApplyCodeProcessed(string json, bool success)
    {
        // A failed request leaves the status text and the coupon data as they were.
        if (!success) return;
        CouponCodeResponceData couponCodeResponce = JsonUtility.FromJson<CouponCodeResponceData>(json);
        StatusText.text = couponCodeResponce.response.message;
        // The server message is shown in both cases, but coupon data is kept only when status is
        // true. Otherwise it is set to null, so PostPayment skips the transaction update.
        couponData = couponCodeResponce.response.status ? couponCodeResponce.response.data : null;
    }

    protected override string ScreenName => "AddCashScreen";
}

[System.Serializable]
public class ApplyCouponForm
{
    public string user_id;
    public string language;
    public string coupon_code;
    public string order_id;

    /// <summary>
    /// When they are not passed, language defaults to "en" and order_id to "0".
    /// </summary>
    public ApplyCouponForm(string user_id, string coupon_code, string language = "en", string order_id = "0")
    {
        this.user_id = user_id;
        this.language = language;
        this.coupon_code = coupon_code;
        this.order_id = order_id;
    }
}

[System.Serializable]
public class UpdateTransactionForm
{
    /// <summary>
    /// JsonUtility writes these public fields under their own names, so renaming a field changes
    /// the key sent to the server.
    /// </summary>
    public int user_id;
    public string order_id;
    public string txn_amount;
    public int txn_id;
    public int coupon_id;
    public int discount_amount;
    /// <summary>
    /// The date is taken when the form is built, in local time, using the current culture's format.
    /// </summary>
    public string txn_date = DateTime.Now.ToString();
    public string gateway_name = "CASH_FREE";
    public string banktxn_id = "BANKTXNID100001702";
    public string currency = "INR";
    public string checksum = "CHECKSUM30000799";

    public UpdateTransactionForm(int userid , string orderid,string amount, int tx_id, int couponid, int disc_amount)
    {
        user_id = userid;
        order_id = orderid;
        txn_amount = amount;
        txn_id = tx_id;
        coupon_id = couponid;
        discount_amount = disc_amount;
    }
}

/// <summary>
/// This matches a reply shaped as a top-level "response" object holding status, message and data.
/// </summary>
[System.Serializable]
public class CouponCodeResponceData
{
    public CouponCodeResponce response;
}

[System.Serializable]
public class CouponCodeResponce
{
    public bool status;
    public string message;
    public CouponCodeData data;
}

/// <summary>
/// Of these fields, the screen reads only coupon_code_id, order_id and discount_amount, when it
/// builds the transaction update.
/// </summary>
[System.Serializable]
public class CouponCodeData
{
    public int coupon_code_id;
    public int user_id;
    public string order_id;
    public string applied_on;
    public int min_amount;
    public bool in_percentage;
    public string created;
    public int discount_amount;
    public string max_discount;
    public int id;
    public int coupon_id;
}
