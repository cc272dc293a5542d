/*
 * Fills a notification card from either a Hindi or an English record; the record type picks the
 * overload, and the Hindi one re-encodes its text before display.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationCardScript : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI notificationText;
    public TextMeshProUGUI date;
    public TextMeshProUGUI time;
    
    public void SetData(NotificationHindiData data)
    {
        // Hindi text is re-encoded from Unicode to KrutiDev, a legacy font encoding, and shown in
        // the font from I18n.GetFont().
        titleText.font = I18n.GetFont();
        titleText.text = UnicodeToKrutidev.UnicodeToKrutiDev(data.hindi_title);
        notificationText.font = I18n.GetFont();
        notificationText.text = UnicodeToKrutidev.UnicodeToKrutiDev(data.hindi_notification);
        date.text = data.date;
        time.text = data.time;
    }
    
    public void SetData(NotificationEngData data)
    {
        // English text is shown as it is, still in the font chosen by I18n.
        titleText.text = data.title;
        titleText.font=I18n.GetFont();
        notificationText.font=I18n.GetFont();
        notificationText.text = data.notification;
        date.text = data.date;
        time.text = data.time;
    }
}
