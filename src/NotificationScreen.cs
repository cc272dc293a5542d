/*
 * Shows the player's notifications in English or Hindi. The language is fixed in the constructor
 * from the stored PlayerPrefs setting, then the user id is posted at once and a successful reply
 * is parsed into NotificationResponse. PopulateCards picks english_data or hindi_data from that
 * choice and instantiates one card per entry through the NewCard property. Hide destroys the cards
 * so the container is empty after the screen closes.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


public class NotificationScreen : Screen{ 

    private GameObject notificationPrefab;
    private Transform cardsContainer;
    /// <summary>
    /// True for any stored language other than the English value, not only for Hindi; it is read
    /// once, so a language change only takes effect in a new screen instance.
    /// </summary>
    private readonly bool IsHindi;

   
    private LoginData loginData => DataContainer.LoginResponse.response.data;
    private readonly string NOTIFICATION_URL = "https://quiz.example/dev_quiz/WebServices/notificationList";
   
    /// <summary>
    /// Every read instantiates a new card under the container, so the property must be read once
    /// per entry.
    /// </summary>
    private NotificationCardScript NewCard => UnityEngine.Object.Instantiate(notificationPrefab, cardsContainer).GetComponent<NotificationCardScript>();


    public NotificationScreen(Transform screenContainer) : base(screenContainer) {

        IsHindi = PlayerPrefs.GetString(LanguageSelectionScreen.LANGUAGE_KEY, LanguageSelectionScreen.LANGUAGE_ENGLISH) != LanguageSelectionScreen.LANGUAGE_ENGLISH;
        notificationPrefab = Resources.Load<GameObject>("NotificationCard");
        cardsContainer = screen.transform.Find("CardsContainer", true);
        NotificationData();
        
    }

   private void NotificationData()
    {
        var form = new NotificationForm(loginData.user_id);

        Debug.Log("json = " + JsonUtility.ToJson(form));
        webRequestHandler.Post(NOTIFICATION_URL, JsonUtility.ToJson(form), OnNotifyRequestProcessed);
    }
    private void OnNotifyRequestProcessed(string json, bool success) {
        if (!success) return;
        Debug.Log(" Noitification is Reaceave...." + json);
        JsonNotificationResponseData response = JsonUtility.FromJson<JsonNotificationResponseData>(json);
        PopulateCards(response);
    }


    private void PopulateCards(JsonNotificationResponseData data) {
       
        {
            // Existing cards are removed before the list for the chosen language is added, so a
            // repeated fetch does not duplicate cards.
            cardsContainer.DestroyAllChildren();
            if (!IsHindi)
                data.response.data.english_data.ForEach(x => NewCard.SetData(x));
            else
                data.response.data.hindi_data.ForEach(x => NewCard.SetData(x));
        }

    }
    /// <summary>
    /// Object.Destroy takes effect at the end of the frame, so the children stay in place while
    /// this loop walks the transform.
    /// </summary>
    public override void Hide()
    {
        foreach (Transform child in cardsContainer)
        {

            UnityEngine.Object.Destroy(child.gameObject);
        }
        base.Hide();
    }
    protected override string ScreenName => "NotificationScreen";

}
public class NotificationForm
{
    public int user_id;
    public NotificationForm(int user_id)
    {
        this.user_id = user_id;
    }
}

[Serializable]
public class JsonNotificationResponseData {
    public NotificationResponse response;
}

[Serializable]
public class NotificationResponse {
    public bool status;
    public object message;
    public NotificationData data;
}
[Serializable]
public class NotificationData
{
    public System.Collections.Generic.List<NotificationEngData> english_data;
    public System.Collections.Generic.List<NotificationHindiData> hindi_data;
}

/// <summary>
/// Field names, including nitification_type, must match the server's keys exactly for JsonUtility
/// to fill them.
/// </summary>
[Serializable]
public class NotificationEngData {
    public int id;
    public int user_id;
    public int nitification_type;
    public string unique_string;
    public string title;
    public string notification;
    public MatchData match_data;
    public string date;
    public int status;
    public int is_send;
    public DateTime datetime;
    public string time;
}

[Serializable]
public class NotificationHindiData
{
    public int id;
    public int user_id;
    public int nitification_type;
    public string unique_string;
    public string hindi_title;
    public string hindi_notification;
    public MatchData match_data;
    public string date;
    public int status;
    public int is_send;
    public DateTime datetime;
    public string time;
    /// <summary>
    /// Joins the Hindi title and body, each followed by a newline; e.g. title "A" and body "B" give
    /// "A\nB\n".
    /// </summary>
    public override string ToString()
    {
        var strBuilder = new StringBuilder();

        strBuilder.Append(hindi_title + "\n");

        strBuilder.Append(hindi_notification + "\n");

        return strBuilder.ToString();
    }
}

/// <summary>
/// Has no fields, so a match_data object in the JSON is accepted but none of its values are kept.
/// </summary>
[Serializable]
public class MatchData {
}
