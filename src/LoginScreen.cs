/*
 * Handles phone-number login: each edit of the phone field is stored, and the OTP button posts
 * that number as user_name with language "en" to the login service. Whatever JSON comes back is
 * parsed into LoginResponceData and passed to OnRecieveOTPResponce, so the owner decides what a
 * failed status means. OnInvalidMobileNumber is public so the owner can show a message in the
 * shared dialog. All listeners are attached once in the constructor rather than in AddListeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoginScreen : Screen
{
    private TMP_InputField phoneNumber;
    private Button otpButton;
    private Button registerButton;
    private Dialog dialog;
    private string mobileNumber;
    public System.Action<LoginResponceData> OnRecieveOTPResponce = (LoginResponceData a) =>
    {

    };
    public System.Action OnClickRegisterButton = () =>
    {

    };

    private readonly string OTP_URL = "https://quiz.triviahost.example/dev_quiz/WebServices/Login";
    public LoginScreen(Transform screenContainer) : base(screenContainer)
    {
        dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        phoneNumber = screen.transform.Find("PhoneNumber", true).GetComponent<TMP_InputField>();

        otpButton = screen.transform.Find("OTPButton", true).GetComponent<Button>();
        registerButton = screen.transform.Find("RegisterButton", true).GetComponent<Button>();

        phoneNumber.onValueChanged.AddListener(OnValueChange);

        // The lambdas read the Action fields at click time, so handlers the owner assigns after
        // construction are still used.
        otpButton.onClick.AddListener(()=>{OnClickOTPButton();});
        registerButton.onClick.AddListener(()=>{OnClickRegisterButton();});
    }

    protected override string ScreenName => "LoginScreen";

    void OnValueChange(string value)
    {
        // Keeps the latest text, which is null until the first edit.
        mobileNumber = value;
    }
    public void OnInvalidMobileNumber(string msg)
    {
        Debug.Log(msg);
        dialog.Show(msg);
    }
    void OnClickOTPButton()
    {
        LoginForm form = new LoginForm(mobileNumber, "en");
        webRequestHandler.Post(OTP_URL, JsonUtility.ToJson(form), OnLoginRequestProcessed);

    }

    /// <summary>
    /// The success flag is not checked, so the callback always receives whatever JsonUtility parses
    /// from the reply.
    /// </summary>
    private void OnLoginRequestProcessed(string json, bool success)
    {
        
        LoginResponceData responceData = JsonUtility.FromJson<LoginResponceData>(json);

        OnRecieveOTPResponce(responceData);
    }
}
[System.Serializable]
public class LoginForm
{
    public string user_name;
    public string language;

    /// <summary>
    /// The language defaults to "en", the same value the OTP button passes.
    /// </summary>
    public LoginForm(string userName, string language = "en")
    {
        this.user_name = userName;
        this.language = language;
    }
}
[System.Serializable]
public class LoginResponceData
{
    public LoginResponce response;
}
[System.Serializable]
public class LoginResponce
{
    public bool status;
    public string message;
    public LoginData data;
}
[System.Serializable]
public class LoginData
{
    public int id;
    public string first_name;
    public string last_name;
    public int role_id;
    public string email;
    public string phone;
    public string password;
    public string team_name;
    public string date_of_bith;
    public int gender;
    public string country;
    public string state;
    public string city;
    public string postal_code;
    public string address;
    public string image;
    public string fb_id;
    public string google_id;
    public string refer_id;
    public string otp;
    public string otp_time;
    public int is_login;
    public string last_login;
    public string device_id;
    public string device_type;
    public string module_access;
    public string current_password;
    public string language;
    public string cash_balance;
    public string winning_balance;
    public string bonus_amount;
    public int status;
    public int is_updated;
    public int email_verified;
    public string verify_string;
    public int sms_notify;
    public string createdby;
    public string created;
    public string modified;
    public int user_id;
    public string full_name;
}
