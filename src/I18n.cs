using TMPro;
using UnityEngine;

/// <summary>
/// The font for the chosen language: Hindi text is written in the Kruti Dev 010 encoding, so it
/// needs that font; every other language uses the default font.
/// </summary>
public static class I18n
{
    private const string HINDI_FONT = "KrutiDev010";
    private const string DEFAULT_FONT = "DefaultFont";

    private static TMP_FontAsset font;

    public static TMP_FontAsset GetFont()
    {
        if (font == null)
        {
            LoadLanguage();
        }
        return font;
    }

    /// <summary>
    /// Reads the language stored under "Language Key" again; call it after the language changes.
    /// </summary>
    public static void LoadLanguage()
    {
        string language = PlayerPrefs.GetString(LanguageSelectionScreen.LANGUAGE_KEY, LanguageSelectionScreen.LANGUAGE_ENGLISH);
        font = Resources.Load<TMP_FontAsset>(language == LanguageSelectionScreen.LANGUAGE_HINDI ? HINDI_FONT : DEFAULT_FONT);
    }
}
