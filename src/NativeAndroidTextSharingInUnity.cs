/*
 * Shares an invite message through a Button on the same object. Awake hooks the click. Each click
 * builds the text from the coupon code and the optional cashback, then starts an ACTION_SEND
 * plain-text intent from Unity's current Android activity.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Put on an invite button: a click shares an invite text with the coupon code (and the cashback
/// when set) through Android's share intent.
/// </summary>
public class NativeAndroidTextSharingInUnity : MonoBehaviour
{
    public string couponcode;
    public string cashback;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(ShareText);
    }

    private void ShareText()
    {
        string text = "Join me for a quiz battle! Use my invite code " + couponcode + " when you sign up";
        // A null or empty cashback leaves out the reward clause. For example, code ABC with
        // cashback 10 gives "... code ABC when you sign up and we both get Rs 10 for FREE."
        if (!string.IsNullOrEmpty(cashback))
        {
            text += " and we both get Rs " + cashback + " for FREE";
        }
        text += ".";

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // Intent's setters return the Intent itself, so the calls use Call<AndroidJavaObject>, and
        // the returned objects are ignored.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}
