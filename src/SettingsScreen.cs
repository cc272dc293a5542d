/*
 * Shows the sound and vibration switches, each of which toggles a SettingsManager flag and labels
 * it ON or OFF in a colour taken from the scene's texts. The constructor binds the scene objects,
 * clears old listeners, syncs both labels and then attaches handlers. Back calls OnBackAction,
 * which the caller sets.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

class SettingsScreen : Screen
{
    protected override string ScreenName { get { return "SettingsScreen"; } }

    Button Sound;
    Button Vibration;
    Button Back;
    /// <summary>
    /// White means the colour has not been captured yet. The first constructor copies both texts'
    /// colours before any toggle recolours them.
    /// </summary>
    static Color Green = Color.white;
    static Color Red = Color.white;
    Text SoundText;
    Text VibrationText;

    public Action OnBackAction = () => { };

    public SettingsScreen(Transform screenContainer) : base(screenContainer)
    {
        var screen = screenContainer.Find(ScreenName);

        Sound = screen.Find("SoundButton", true).GetComponent<Button>();
        Vibration = screen.Find("VibrationButton", true).GetComponent<Button>();
        Back = screen.Find("Back", true).GetComponent<Button>();
        SoundText = screen.Find("SoundText", true).GetComponent<Text>();
        if (Green == Color.white) Green = SoundText.color;
        VibrationText = screen.Find("VibrationText", true).GetComponent<Text>();
        if (Red == Color.white) Red = VibrationText.color;

        // A new SettingsScreen binds to the same scene buttons each time settings opens, so old
        // listeners are removed to stop one click toggling twice.
        Sound.onClick.RemoveAllListeners();
        Vibration.onClick.RemoveAllListeners();
        Back.onClick.RemoveAllListeners();

        // Toggling twice leaves the flag unchanged but writes its state to the label. For example,
        // a true Sound flag ends true, with the text ON in the green colour.
        OnClickSound();
        OnClickSound();
        OnClickVibrate();
        OnClickVibrate();
            
        Back.onClick.AddListener(() => OnBackAction());
        Sound.onClick.AddListener(() => OnClickSound());
        Vibration.onClick.AddListener(() => OnClickVibrate());
    }

    void OnClickVibrate()
    {
        SettingsManager.Vibrate = !SettingsManager.Vibrate;
        VibrationText.text = SettingsManager.Vibrate ? "ON" : "OFF";
        VibrationText.color = SettingsManager.Vibrate ? Green : Red;
    }

    void OnClickSound()
    {
        SettingsManager.Sound = !SettingsManager.Sound;

        SoundText.text = SettingsManager.Sound ? "ON" : "OFF";
        SoundText.color = SettingsManager.Sound ? Green : Red;
    }
}
