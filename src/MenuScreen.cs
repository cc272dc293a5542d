/*
 * Builds the side menu from the screen object held by the Screen base class. The constructor finds
 * each button and text by name anywhere under that object, fills the player's name, phone and
 * version from the login data in DataContainer, and hands the invite code to the share component.
 * AddListeners and RemoveAllListners pair each of the eleven buttons with one handler, so both
 * lists must be kept in step when a button is added. Seven buttons open a web page through
 * ShowWebView, while settings, share, language and sign-out only raise public Action fields that
 * the owning code assigns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class MenuScreen : Screen {
    /// <summary>
    /// Assigned once in the constructor from child objects looked up by name, so these fields
    /// depend on the exact object names in the screen prefab.
    /// </summary>
    private readonly Button aboutUs;
    private readonly Button refund;
    private readonly Button legality;
    private readonly Button settings;
    private readonly Button getHelp;
    private readonly Button shareAndEarn;
    private readonly Button languageChange;
    private readonly Button signOutButton;
    private readonly Button tAndC;
    private readonly Button privacy;
    private readonly Button rules;
    private readonly TextMeshProUGUI playerName;
    private readonly TextMeshProUGUI mobile;
    private readonly TextMeshProUGUI version;


    /// <summary>
    /// Start as empty delegates so Invoke works before any handler has been assigned.
    /// </summary>
    public Action OnClickSettings = () => { };
    public Action OnClickShareAndEarn = () => { };
    public Action OnClickLanguageChange = () => { };
    public Action OnClickSignOut = () => { };
    public Action OnClickTnC = () => { };

    /// <summary>
    /// Reads DataContainer.LoginResponse and DataContainer.ProfileData, so both must be loaded
    /// before the menu is built; the texts are set only here, so later changes to that data are not
    /// shown by this instance.
    /// </summary>
    public MenuScreen(Transform screenContainer) : base(screenContainer) {
        aboutUs = screen.transform.Find("AboutUS", true).GetComponent<Button>();
        refund = screen.transform.Find("Refund", true).GetComponent<Button>();
        legality = screen.transform.Find("Legality", true).GetComponent<Button>();
        settings = screen.transform.Find("Settings", true).GetComponent<Button>();
        getHelp = screen.transform.Find("Gethelp", true).GetComponent<Button>();
        shareAndEarn = screen.transform.Find("Shareandearn", true).GetComponent<Button>();
        languageChange = screen.transform.Find("LanguageChange", true).GetComponent<Button>();
        signOutButton = screen.transform.Find("SignOutButton", true).GetComponent<Button>();
        tAndC = screen.transform.Find("T&C", true).GetComponent<Button>();
        privacy = screen.transform.Find("Privacy", true).GetComponent<Button>();
        rules = screen.transform.Find("Rules", true).GetComponent<Button>();
        playerName = screen.transform.Find("PlayerName", true).GetComponent<TextMeshProUGUI>();
        mobile = screen.transform.Find("Mobile", true).GetComponent<TextMeshProUGUI>();
        version = screen.transform.Find("Version", true).GetComponent<TextMeshProUGUI>();

        // The text is the fixed prefix followed by Application.version, e.g. a version of "4.2"
        // shows "Version 1.4.2".
        version.text = "Version 1." + Application.version;
        playerName.text = DataContainer.LoginResponse.response.data.full_name;
        mobile.text = DataContainer.LoginResponse.response.data.phone;

        // The share button's NativeAndroidTextSharingInUnity component receives the invite code;
        // it is found again by name rather than through the shareAndEarn field.
        screen.transform.Find("Shareandearn", true).GetComponent<NativeAndroidTextSharingInUnity>().couponcode = DataContainer.ProfileData.invite_friend_code;
    }


    /// <summary>
    /// Calls the base first and then wires each button to a method group; RemoveAllListners can
    /// remove these later because delegates for the same method on the same instance compare equal.
    /// </summary>
    protected override void AddListeners() {
        base.AddListeners();

        aboutUs.onClick.AddListener(OnClickAboutUSButton);
        refund.onClick.AddListener(OnClickRefundButton);
        legality.onClick.AddListener(OnClickLegalityButton);
        privacy.onClick.AddListener(OnClickPrivacyButton);
        tAndC.onClick.AddListener(OnClickTnCButton);
        getHelp.onClick.AddListener(OnClickGetHelpButton);
        rules.onClick.AddListener(OnClickRulesButton);
        settings.onClick.AddListener(OnClickSettingsButton);
        shareAndEarn.onClick.AddListener(OnClickShareAndEarnButton);
        languageChange.onClick.AddListener(OnClickLanguageChangeButton);
        signOutButton.onClick.AddListener(OnClickSignOutButton);
    }

    private void OnClickAboutUSButton() {
        ShowWebView("https://quiz.example/aboutus.html");
    }

    private void OnClickRefundButton() {
        ShowWebView("https://quiz.example/refund_return_and_cancellation_policy.html");
    }

    /// <summary>
    /// This and the other forwarding handlers only invoke the matching Action, leaving navigation
    /// to the code that owns the screen.
    /// </summary>
    private void OnClickSettingsButton() {
        OnClickSettings.Invoke();
    }

    private void OnClickGetHelpButton() {
        ShowWebView("https://quiz.example/gethelp.html");
    }

    private void OnClickShareAndEarnButton() {
        OnClickShareAndEarn.Invoke();
    }

    private void OnClickLanguageChangeButton() {
        OnClickLanguageChange.Invoke();
    }

    private void OnClickSignOutButton() {
        OnClickSignOut.Invoke();
    }

    private void OnClickTnCButton() {
        ShowWebView("https://quiz.example/terms_and_conditions.html");
    }

    private void OnClickPrivacyButton() {
        ShowWebView("https://quiz.example/privacy_policy.html");
    }

    private void OnClickRulesButton() {
        ShowWebView("https://quiz.example/rules.html");
    }

    private void OnClickLegalityButton() {
        ShowWebView("https://quiz.example/legality.html");
    }

    /// <summary>
    /// A new SampleWebView is made per click, and its Start coroutine runs on the CoroutineRunner
    /// found in the scene by name, because this class is not a MonoBehaviour and cannot start
    /// coroutines itself; the scene must contain an object named CoroutineRunner.
    /// </summary>
    private void ShowWebView(string url)
    {
        SampleWebView webView = new SampleWebView();
           webView.Url = url;
        GameObject.Find("CoroutineRunner").GetComponent<CoroutineRunner>().
            StartCoroutine(webView.Start());
     
    }

    protected override string ScreenName => "MenuScreen";

    /// <summary>
    /// Mirrors AddListeners method for method; removing a listener that is not registered has no
    /// effect on a UnityEvent.
    /// </summary>
    protected override void RemoveAllListners() {
        base.RemoveAllListners();
        aboutUs.onClick.RemoveListener(OnClickAboutUSButton);
        refund.onClick.RemoveListener(OnClickRefundButton);
        legality.onClick.RemoveListener(OnClickLegalityButton);
        privacy.onClick.RemoveListener(OnClickPrivacyButton);
        tAndC.onClick.RemoveListener(OnClickTnCButton);
        getHelp.onClick.RemoveListener(OnClickGetHelpButton);
        rules.onClick.RemoveListener(OnClickRulesButton);
        settings.onClick.RemoveListener(OnClickSettingsButton);
        shareAndEarn.onClick.RemoveListener(OnClickShareAndEarnButton);
        languageChange.onClick.RemoveListener(OnClickLanguageChangeButton);
        signOutButton.onClick.RemoveListener(OnClickSignOutButton);
    }
}
