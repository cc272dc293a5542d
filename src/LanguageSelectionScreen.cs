/*
 * Screen where the player picks English or Hindi: turning a toggle on stores the choice in
 * PlayerPrefs and reloads the translations at once, and the Next button raises onClickNext so the
 * owner can move on.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectionScreen : Screen
{
    Toggle english;
    Toggle hindi;
    /// <summary>
    /// Defaults to a no-op so the Next button can be pressed before any handler is assigned.
    /// </summary>
    public System.Action onClickNext = () => { };
    public const string LANGUAGE_KEY = "Language Key";
    public const string LANGUAGE_ENGLISH = "English";
    public const string LANGUAGE_HINDI = "Hindi";
    readonly string OTP_URL = "https://quiz.example/dev_quiz/WebServices/getUpdatedVersion";
    public LanguageSelectionScreen(Transform screenContainer) : base(screenContainer)
    {
        // Children are looked up by name, so the two toggles must be named exactly as the language
        // constants.
        english = screen.transform.Find(LANGUAGE_ENGLISH, true).GetComponent<Toggle>();
        hindi = screen.transform.Find(LANGUAGE_HINDI, true).GetComponent<Toggle>();
        Button okButton = screen.transform.Find("NextButton", true).GetComponent<Button>();
        english.onValueChanged.AddListener(x =>
        {
            // Only the switch to on is handled, so the off event from the other toggle, or from
            // Hide, never overwrites the stored language.
            if (x)
            {
                PlayerPrefs.SetString(LANGUAGE_KEY, LANGUAGE_ENGLISH);
                I18n.LoadLanguage();
            }
        });
        hindi.onValueChanged.AddListener(x =>
        {
            if (x)
            {
                PlayerPrefs.SetString(LANGUAGE_KEY, LANGUAGE_HINDI);
                I18n.LoadLanguage();
            }
        });
        okButton.onClick.AddListener(() =>
        {
            onClickNext();
        });
    }

    public override void Hide()
    {
        // Clearing both toggles makes the next showing start with neither selected; the false
        // events this raises are ignored by the listeners.
        hindi.isOn = false;
        english.isOn = false;
        base.Hide();
    }

    protected override string ScreenName => "LanguageSelectionScreen";
}
