using UnityEngine;

/// <summary>
/// Sound and vibration switches, kept in PlayerPrefs across starts; both are on until turned off.
/// </summary>
public static class SettingsManager
{
    private const string SOUND_KEY = "Sound";
    private const string VIBRATE_KEY = "Vibrate";

    /// <summary>
    /// Setting it applies it to the scene's audio at once.
    /// </summary>
    public static bool Sound
    {
        get { return PlayerPrefs.GetInt(SOUND_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0);
            UpdateScene();
        }
    }

    public static bool Vibrate
    {
        get { return PlayerPrefs.GetInt(VIBRATE_KEY, 1) == 1; }
        set { PlayerPrefs.SetInt(VIBRATE_KEY, value ? 1 : 0); }
    }

    /// <summary>
    /// Mutes every AudioSource in the scene while Sound is off, including those on screens that
    /// are hidden now, and unmutes them while it is on.
    /// </summary>
    public static void UpdateScene()
    {
        foreach (AudioSource audioSource in Object.FindObjectsOfType<AudioSource>(true))
        {
            audioSource.mute = !Sound;
        }
    }
}
