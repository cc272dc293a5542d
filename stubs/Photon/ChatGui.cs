// Stand-in for Photon Chat's demo view (ChatGui): shows the channel it is asked to show.
using UnityEngine;
using UnityEngine.UI;

public class ChatGui : MonoBehaviour
{
    public Text CurrentChannelText;

    public void ShowChannel(string channelName)
    {
        if (CurrentChannelText != null) CurrentChannelText.text = channelName;
        Debug.Log("ShowChannel " + channelName);
    }
}
