/*
 * Sign-up screen: reads the form fields, checks that the mobile number parses as a long, and posts
 * a RegistrationForm as JSON. On a good reply the parsed login data goes to
 * OnRegistrationComplete. Otherwise a dialog shows the server's message or a generic error. The
 * terms and privacy buttons open their pages with Application.OpenURL, and login hands control to
 * OnClickLogin.
 */
using System;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RegistrationScreen : Screen
{
  private TMP_InputField mobileInput;
  private TMP_InputField userNameInput;
  private TMP_InputField emailInput;
  private TMP_InputField promoCodeInput;

  private Button registerButton;
  private Button facebookButton;
  private Button google;
  private Button login;
  private Button TandC;
  private Button privacy;

  [SerializeField] private Sprite redBox;
  private Sprite greenBox;
  public Button tickBoxButton;

  private Dialog dialog;
  public Action OnClickLogin = () =>
  {

  };
  readonly string REGISTERATION_URL = "https://quiz.example/dev_quiz/WebServices/SignUp";
  public Action<LoginResponceData> OnRegistrationComplete = (a) =>
  {

  };

  public RegistrationScreen(Transform screenContainer) : base(screenContainer)
  {
    mobileInput = screen.transform.Find("MobileNumber", true).GetComponent<TMP_InputField>();
    userNameInput = screen.transform.Find("UserName", true).GetComponent<TMP_InputField>();
    emailInput = screen.transform.Find("Email", true).GetComponent<TMP_InputField>();
    promoCodeInput = screen.transform.Find("PromoCode", true).GetComponent<TMP_InputField>();
    registerButton = screen.transform.Find("RegisterButton", true).GetComponent<Button>();
    facebookButton = screen.transform.Find("Facebook", true).GetComponent<Button>();
    google = screen.transform.Find("Google", true).GetComponent<Button>();
    login = screen.transform.Find("Login", true).GetComponent<Button>();
        tickBoxButton = screen.transform.Find("CheckBox", true).GetComponent<Button>();
        TandC = screen.transform.Find("TandC", true).GetComponent<Button>();
    privacy = screen.transform.Find("Privacy", true).GetComponent<Button>();

    // The dialog lives under the scene object named DialogueContainer, not under this screen.
    dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);

    // Listeners are attached here, once per screen instance, and not in AddListeners.
    RegisterUIEvents();
  }

  private void RegisterUIEvents()
  {
    registerButton.onClick.AddListener(() =>{ OnClickRegisterButton(); });
    facebookButton.onClick.AddListener(() =>{ });
    google.onClick.AddListener(() =>{ });
    login.onClick.AddListener(() => { OnClickLogin(); });
        TandC.onClick.AddListener(() => { Application.OpenURL("https://quiz.example/terms_and_conditions.html"); });
    privacy.onClick.AddListener(() => {Application.OpenURL("https://quiz.example/privacy_policy.html"); });
  }

  protected override string ScreenName => "RegistrationScreen";

  void OnClickRegisterButton()
  {
    RegistrationForm form = new RegistrationForm();
    form.username = userNameInput.text;
    form.email = emailInput.text;
    // The screen has no password field, so an empty string is sent.
    form.password = string.Empty;
    // Empty, spaced or non-digit input sends no request.
    if (!long.TryParse(mobileInput.text, out form.mobile_number))
    {
      dialog.Show("Please enter a valid mobile number");
      return;
    }
    // Only input that long.TryParse accepts gets here, including surrounding spaces and a leading
    // sign: " 09876543210" is sent as 9876543210, without the zero. The invite code is sent as
    // typed, empty if left blank.
    form.invite_code = promoCodeInput.text;
    webRequestHandler.Post(REGISTERATION_URL, JsonUtility.ToJson(form), OnRecieveRegistrationResponce);
  }

  private void OnRecieveRegistrationResponce(string json, bool success)
  {
    Debug.Log(json);
    // A failed request shows a generic message, and the body is not parsed.
    if (!success)
    {
      dialog.Show("Something went wrong. Please try again.");
      return;
    }
    LoginResponceData loginResponce = JsonUtility.FromJson<LoginResponceData>(json);

    // A reply the server marks as failed shows the server's own message instead.
    if (loginResponce.response.status)
    {
      OnRegistrationComplete(loginResponce);
    }
    else
    {
      dialog.Show(loginResponce.response.message);
    }
  }
}

/// <summary>
/// JsonUtility turns these field names into the JSON keys the sign-up endpoint receives.
/// </summary>
[Serializable]
public class RegistrationForm
{
  public string username;
  public string email;
  public string password;
  /// <summary>
  /// A long holds ten-digit numbers such as 9876543210, which exceed int's limit of 2147483647.
  /// </summary>
  public long mobile_number;
  public string invite_code;
  /// <summary>
  /// Always "en" unless a caller changes it; this screen never does.
  /// </summary>
  public string language ="en";
}
