/*
 * Fills one leaderboard row on a row prefab from either LeaderBoardData or BattleLeaderBoardData.
 * Both overloads set the name, then fill the amount, last-seen and rank texts only when those
 * references are assigned in the prefab, and finally start the avatar download. Last seen comes
 * from a separate POST per row, whose JSON reply is parsed into the LastSeen classes at the end of
 * the file.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerRank : MonoBehaviour {
    public Image playerImage;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI winAmount;
    public TextMeshProUGUI rank;
    public TextMeshProUGUI lastSeen;
    WebRequestHandler webRequestHandler;


    /// <summary>
    /// i is the zero-based position in the list, so the shown rank is i + 1, e.g. index 0 shows 1.
    /// </summary>
    public void SetPlayerData(LeaderBoardData data, int i, WebRequestHandler webRequestHandler) {
        playerName.text = data.name;
        if (winAmount != null) {
            Debug.Log(data.total_winning_amount);
            winAmount.text = "Rs." + data.total_winning_amount;
        }
        if (lastSeen != null)
        {
            // The callback does not check the status flag and reads data[0], so it expects a reply
            // with at least one entry; the request sends method "get".
            webRequestHandler.Post(LAST_SEEN_UPDATE, JsonUtility.ToJson(new LastSeenForm(data.player_id, data.name, "get")), (json,status) => {
                LastSeenResponse lastSeenResponse = JsonUtility.FromJson<LastSeenResponse>(json);
                Debug.Log("Last seen result: "+ json);
                Debug.Log("UserId: " + data.player_id + " "+lastSeenResponse.response.data[0].last_seen_time);
                lastSeen.text = lastSeenResponse.response.data[0].last_seen_time;
            });
        }
        if (rank != null)
        {
            rank.text = (i + 1).ToString();
        }
        // Started last; playerImage is set through OnDownloadComplete when the download finishes.
        webRequestHandler.DownloadImage(data.image, OnDownloadComplete);
    }

    public void SetPlayerData(BattleLeaderBoardData data, int i, WebRequestHandler webRequestHandler)
    {
        playerName.text = data.name;
        if (winAmount != null)
        {
            winAmount.text = "Rs." + data.winning_amount;
            Debug.Log(winAmount.text);
        }
        if (lastSeen != null)
        {
            // Here player_id is a string, so int.Parse converts it and throws on a non-numeric id.
            webRequestHandler.Post(LAST_SEEN_UPDATE, JsonUtility.ToJson(new LastSeenForm(int.Parse(data.player_id), data.name, "get")), (json, status) => {
                LastSeenResponse lastSeenResponse = JsonUtility.FromJson<LastSeenResponse>(json);
                Debug.Log("Last seen result: " + json);
                Debug.Log("UserId: " + data.player_id + " "+ lastSeenResponse.response.data[0].last_seen_time);
                lastSeen.text = lastSeenResponse.response.data[0].last_seen_time;
            });
        }
        if (rank != null)
        {
            rank.text = (i + 1).ToString();
        }
        webRequestHandler.DownloadImage(data.image, OnDownloadComplete);
    }

    private void OnDownloadComplete(Sprite sprite) {
        playerImage.sprite = sprite;
    }

    private static string LAST_SEEN_UPDATE = "https://quiz.example/dev_quiz/WebServices/lastSeennew";
}

[System.Serializable]
public class LastSeenForm
{
    public int user_id;
    public string language;
    public string username;
    public string method;

    /// <summary>
    /// The language defaults to "en" when not given, as in both calls above.
    /// </summary>
    public LastSeenForm(int userid,  string username, string method, string lang = "en") 
    {
        this.user_id = userid;
        this.language = lang;
        this.username = username;
        this.method = method;
    }
}
[System.Serializable]
public class LastSeenResponse
{
    public LastSeenReply response; 
}

[System.Serializable]
public class LastSeenReply
{
    public bool status;
    public string message;
    public LastSeenData[] data;
}

[System.Serializable]
public class LastSeenData
{
    public int user_id;
    public string last_seen;
    public string last_seen_time;
}
