/*
 * Fills a result row from either a match PlayerData or a TournamentLeaderBoardData entry, then
 * asks WebRequestHandler to fetch the profile picture; the download callback applies it as the
 * image's override sprite when it arrives.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultCardScript : MonoBehaviour
{
    public Image profileImage;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI score;
    public TextMeshProUGUI winningAmount;
    public TextMeshProUGUI rank;
    public TextMeshProUGUI attempts;

    public void SetData(PlayerData data, WebRequestHandler webRequestHandler)
    {
        playerName.text = data.name;
        score.text = data.player_score;
        winningAmount.text = data.winning_amount.ToString();
        rank.text = data.rank;
        attempts.text = data.attempts.ToString()+" attempts";
        // Counts of zero or below show as "0 attempts"; for example, -1 would otherwise read "-1
        // attempts".
        if(data.attempts<=0)
        {
            attempts.text = "0 attempts";
        }
        webRequestHandler.DownloadImage(data.image, OnDownLoadImageComplete);
    }

    /// <summary>
    /// The tournament overload leaves the attempts label untouched and converts the numeric score
    /// and rank to text.
    /// </summary>
    public void SetData(TournamentLeaderBoardData data, WebRequestHandler webRequestHandler)
    {
        playerName.text = data.name;
        score.text = data.player_score.ToString();
        winningAmount.text = data.winning_amount.ToString();
        rank.text = data.rank.ToString();
        webRequestHandler.DownloadImage(data.image, OnDownLoadImageComplete);
    }

   
    private void OnDownLoadImageComplete(Sprite sprite)
    {
        // overrideSprite is drawn in place of the image's own sprite without replacing it.
        profileImage.overrideSprite=sprite;
    }
}
