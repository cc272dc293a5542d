/*
 * Runs the one-time-code step after login. The constructor shows the phone number, starts a
 * 30-second countdown that enables resend when it ends, sets a ten-minute expiry and subscribes to
 * incoming SMS so a code can be filled in automatically; Hide drops that subscription. Submit
 * checks for a non-blank code and the expiry locally, then posts code, device token, language and
 * user id. Success is decided by comparing the reply message with a fixed string, after which
 * OnVerificationSuccess runs and the reply is saved under LOGIN_DATA_FILE_PATH.
 */
using System;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class OTPScreen : Screen {
    private TextMeshProUGUI phoneNumberText;
    private TMP_InputField otp;
    private Button resendCode;
    private Button submit;
    /// <summary>
    /// Sent as device_id in the verify request.
    /// </summary>
    public String fcmtoken;

    /// <summary>
    /// Replaced by the resend reply, so later submits use the user id and language from that reply.
    /// </summary>
    private LoginResponceData data;

    private Timer timer;
    private TextMeshProUGUI timerText;

    private Dialog dialog;
    private readonly string RESEND_URL = "https://quiz.example/dev_quiz/WebServices/resendOtp";
    private readonly string SUBMIT_URL = "https://quiz.example/dev_quiz/WebServices/verifyOtp";
    private readonly string OTP_VERIFICATION_MESSAGE = "OTP verified successfully.";
    public static readonly  string LOGIN_DATA_FILE_PATH = "LoginData";

    private string otpNumber;
    private DateTime ExpiryTime;

    public Action OnVerificationSuccess = () => { };
    public Action OnVerificationFailed = () => { };

    public OTPScreen(Transform screenContainer, LoginResponceData data, string fcmtoken) : base(screenContainer) {

        this.fcmtoken = fcmtoken;
        this.data = data;

        dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        phoneNumberText = screen.transform.Find("PhoneNumber", true).GetComponent<TextMeshProUGUI>();
        otp = screen.transform.Find("OTP", true).GetComponent<TMP_InputField>();
        resendCode = screen.transform.Find("ResendOTP", true).GetComponent<Button>();
        submit = screen.transform.Find("Submit", true).GetComponent<Button>();
        timerText = screen.transform.Find("ResendOTPCount", true).GetComponent<TextMeshProUGUI>();

        // The resend listener is only added in OnTimerFinish, so the resend button does nothing
        // until the countdown ends.
        timer = new Timer(30);
        timer.OnTimerStart = OnTimerStart;
        timer.OnTimerFinish = OnTimerFinish;
        timer.OnTimerUpdate = OnTimeUpdate;
        timer.StartTimer();
        Init();
        // The expiry is counted from screen creation and reset on each resend; a code submitted
        // ten minutes and one second later is refused without a request.
        ExpiryTime = DateTime.Now.AddMinutes(10);
        UnitySMSReceiver.OnSMSReceiveHandler += OnSMSReceive;
    }


    public override void Hide() {
        base.Hide();
        // The SMS event is static, so without this unsubscribe it would keep calling into this
        // screen after it closes.
        UnitySMSReceiver.OnSMSReceiveHandler -= OnSMSReceive;

    }

    /// <summary>
    /// Takes the first space-separated word of the SMS and copies it to the field only if int.Parse
    /// accepts it; e.g. "482913 is your code" fills 482913, while a message starting with a word is
    /// dropped by the empty catch. Setting otp.text fires onValueChanged, which also updates
    /// otpNumber.
    /// </summary>
    private void OnSMSReceive(object o, UnitySMSReceiver.SMSReceiveEventArgs arg)
    {
        try
        {
            var otpString = arg.Message.Split(' ')[0];
            int.Parse(otpString);
            otp.text = otpString;
        }
        catch  {


        }



    }



    private void Init() {
        SetData();
        // otpNumber changes only through this listener, so submit uses whatever the field last
        // held.
        otp.onValueChanged.AddListener(value => { otpNumber = value; });
        submit.onClick.AddListener(OnClickSubmitButton);
    }

    private void OnTimerStart(float totalTime) {

    }

    private void OnTimerFinish() {
        // Added once per finished countdown and removed on the first resend click, so each
        // countdown allows one resend.
        resendCode.onClick.AddListener(OnClickResendButton);
    }

    private void OnTimeUpdate(float remainingTime, float timeElapssed, float totalTime) {
        // Shows whole seconds with two digits, e.g. 7.6 remaining becomes "00:07"; the minutes
        // part is fixed at 00, which fits a countdown shorter than a minute.
        timerText.text = "00:" + ((int)remainingTime).ToString("00");
    }

    private void SetData() {
        // The +91 prefix is added for display only; the stored phone number is unchanged.
        phoneNumberText.text = "+91 " + data.response.data.phone;
    }

    protected override string ScreenName => "OTPScreen";


    private void OnClickResendButton() {
        resendCode.onClick.RemoveListener(OnClickResendButton);
        // long.Parse throws a FormatException if the stored phone contains anything other than
        // digits; the number is sent as a JSON number.
        var form = new ResendOTPForm(long.Parse(data.response.data.phone));
        webRequestHandler.Post(RESEND_URL, JsonUtility.ToJson(form), OnRecieveResendResponce);

        timer.StartTimer();
        ExpiryTime = DateTime.Now.AddMinutes(10);
    }

    private void OnRecieveResendResponce(string json, bool success) {
        if (!success) return;
        data = JsonUtility.FromJson<LoginResponceData>(json);
        SetData();
    }

    private void OnClickSubmitButton() {
        // Blank or whitespace-only input is rejected before any request is made.
        if (string.IsNullOrWhiteSpace(otpNumber)) {
            dialog.Show("Please enter the OTP");
            return;
        }

        if (DateTime.Now > ExpiryTime) {
            dialog.Show("OTP has expired.\nKindly request a new OTP");
            return;
        }

        // The server checks the code entered.
        var form = new OTPForm();

        form.otp = otpNumber;
        form.device_id = fcmtoken;
        form.device_type = "Android";
        form.language = data.response.data.language;
        form.user_id = data.response.data.user_id;
        // This screen always sends is_signup as true.
        form.is_signup = true;

        webRequestHandler.Post(SUBMIT_URL, JsonUtility.ToJson(form), OnRecieveSubmitOTPResponce);
    }
    private void OnRecieveSubmitOTPResponce(string json, bool success) {
        if (!success) {
            dialog.Show("Something went wrong. Please try again.");
            return;
        }
        LoginResponceData data = JsonUtility.FromJson<LoginResponceData>(json);
        Debug.Log(OTP_VERIFICATION_MESSAGE);
        Debug.Log(data.response.message);
        // Success depends on the exact reply message, so any other message, even on a valid reply,
        // takes the wrong-code branch.
        if (OTP_VERIFICATION_MESSAGE == data.response.message) {
            OnVerificationSuccess();
            // The success callback runs before the reply is written, so code it triggers runs
            // before this write call.
            SaveDataController.Instance.WriteData(data, LOGIN_DATA_FILE_PATH);
        }
        else {
            Debug.Log("Wrong OTP entered.");
            dialog.Show("Wrong OTP entered.");
            OnVerificationFailed();
        }
    }

}

[Serializable]
public class OTPForm {
    public string otp;
    public string device_id;
    public string device_type;
    public string language;
    public int user_id;
    public bool is_signup;
}

[Serializable]
public class ResendOTPForm {
    public long mobile_number;

    public ResendOTPForm(long mobileNumber) {
        mobile_number = mobileNumber;
    }
}
