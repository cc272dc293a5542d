/*
 * Shows two players in a Photon room and swaps profiles between them. The constructor shows the
 * local name, starts the spinner and posts a profile request; the reply stores profileData and
 * downloads the local picture. Our profile is sent as event 1 by OnAllPlayersJoin or
 * OnPlayerEnteredRoom once profileData is set, and allPlayersJoined lets a reply that comes after
 * OnAllPlayersJoin send it too. Receiving event 1 fills the second slot, saves the data in
 * GamePlayScreen.OpponentData and unregisters from Photon callbacks.
 */
using System;
using System.Collections;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PlayerSearchScreen : Screen, IOnEventCallback, IInRoomCallbacks
{

  private Transform search;
  private Image player1Image;
  private Image player2Image;
  private TextMeshProUGUI player1Name;
  private TextMeshProUGUI player2Name;
  private Button cancle;
  /// <summary>
  /// Null until the profile response arrives; both send paths check it before sending.
  /// </summary>
  private ProfileData profileData;
  /// <summary>
  /// Set by OnAllPlayersJoin even when it could not send yet, so OnRecieveResponse knows to call it
  /// again.
  /// </summary>
  private bool allPlayersJoined;
  private LoginResponceData data => DataContainer.LoginResponse; 
   

  /// <summary>
  /// Defaults to a no-op so OnClickCancel can invoke it even when no handler has been assigned.
  /// </summary>
  public System.Action Cancle = () =>
  {

  };
  private readonly string PROFILE_URL = "https://quiz.example/dev_quiz/WebServices/profile";
  public PlayerSearchScreen(Transform screenContainer) : base(screenContainer)
  {
    search = screen.transform.Find("loadingicon", true);
    // Keeps the loading icon spinning on a repeating loop for as long as the screen exists.
    iTween.RotateBy(search.gameObject, iTween.Hash("amount", new Vector3(0, 0, -1), "looptype", iTween.LoopType.loop));
    player1Image = screen.transform.Find("Profile1", true).GetComponent<Image>();
    player2Image = screen.transform.Find("Profile2", true).GetComponent<Image>();
    player1Name = screen.transform.Find("Playername1", true).GetComponent<TextMeshProUGUI>();
    player2Name = screen.transform.Find("Playername2", true).GetComponent<TextMeshProUGUI>();
    // The local name comes from the login data; the second name is filled only when the opponent's
    // profile event arrives.
    player1Name.text = data.response.data.full_name;
    LoadProfile();
    cancle = screen.transform.Find("Cancle", true).GetComponent<Button>();
    // Registers for OnEvent and the room callbacks; OnClickCancel unregisters, and so does the
    // opponent's profile once it has arrived.
    PhotonNetwork.AddCallbackTarget(this);
  }
  private void OnRecieveResponse(string json, bool success)
  {
    ProfileResponceData profileResponse = JsonUtility.FromJson<ProfileResponceData>(json);
    profileData = profileResponse.response.data;
    string profilePic = profileResponse.response.data.image;

    webRequestHandler.DownloadImage(profilePic, OnDownloadComplete);
    // If the room filled before this reply, the earlier OnAllPlayersJoin call returned early, so
    // it is called again now that profileData is set.
    if (allPlayersJoined)
    {
      OnAllPlayersJoin();
    }
  }

  private void OnDownloadComplete(Sprite sprite)
  {
    player1Image.sprite = sprite;
  }

  private void OnOpponentDownloadComplete(Sprite sprite)
  {
    player2Image.sprite = sprite;
  }

  private void LoadProfile()
  {
    try
    {
      ProfilePicData profilePicData = new ProfilePicData(FormType.Profile, data.response.data.user_id.ToString(), WebRequestHandler.GetVersionCode(), data.response.data.language);
      webRequestHandler.Post(PROFILE_URL, JsonUtility.ToJson(profilePicData), OnRecieveResponse);
    }
    catch (Exception e)
    {
      // If building or posting the request throws, no reply arrives and profileData stays null, so
      // no profile event is raised.
      Console.WriteLine(e);
    }

  }

  private void OnClickCancel()
  {
    PhotonNetwork.RemoveCallbackTarget(this);
    Cancle();
  }

  protected override void AddListeners()
  {
    base.AddListeners();
    cancle.onClick.AddListener(OnClickCancel);
  }

  protected override void RemoveAllListners()
  {
    base.RemoveAllListners();
    cancle.onClick.RemoveListener(OnClickCancel);
  }
  public void OnEvent(EventData photonEvent)
  {
    // Code 1 is the code both send paths raise; other event codes are ignored. The cast requires
    // the payload to be a CustomNetwrokData.
    if (photonEvent.Code == 1)
    {
      HandleCustomData((CustomNetwrokData)photonEvent.CustomData);
    }

  }

  /// <summary>
  /// Sends our profile once the room is full and the profile has loaded, whichever comes last.
  /// </summary>
  public void OnAllPlayersJoin()
  {
    allPlayersJoined = true;
    if (profileData == null)
    {
      return;
    }
    object content = new NetworkProfileData(JsonUtility.ToJson(profileData));
    // Others keeps our own profile from coming back to us; reliable sending keeps the event from
    // being dropped.
    PhotonNetwork.RaiseEvent(1, content, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
  }

  void HandleCustomData(CustomNetwrokData customeData)
  {
    Debug.Log("handle custom data " + customeData.GetType());
    // Only OpponentData is handled; any other code passes through the switch and does nothing.
    switch ((CustomDataCode)customeData.CustomDataCode)
    {
      case CustomDataCode.OpponentData:

        NetworkProfileData opponentData = (NetworkProfileData)customeData;
        Debug.Log("opponent Data " + opponentData.Json);
        GamePlayScreen.OpponentData = JsonUtility.FromJson<ProfileData>(opponentData.Json);
        player2Name.text = GamePlayScreen.OpponentData.name;
        webRequestHandler.DownloadImage(GamePlayScreen.OpponentData.image, OnOpponentDownloadComplete);
        // Unregistering after the first opponent profile means later events, duplicates included,
        // are not handled by this screen.
        PhotonNetwork.RemoveCallbackTarget(this);

        break;
    }

  }

  #region PUN_EVENTS
  public void OnPlayerEnteredRoom(Player newPlayer)
  {
    // Until the profile response arrives there is nothing to send; OnRecieveResponse sends it then.
    if (profileData == null)
    {
      return;
    }
    object content = new NetworkProfileData(JsonUtility.ToJson(profileData));
    Debug.Log("responceData.response.data " + content);
    PhotonNetwork.RaiseEvent(1, content, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
  }

  public void OnPlayerLeftRoom(Player otherPlayer)
  {

  }

  public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
  {

  }

  public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
  {
  }

  public void OnMasterClientSwitched(Player newMasterClient)
  {

  }

  #endregion

  protected override string ScreenName => "PlayerSearchScreen";
}

[Serializable]
public class NetworkProfileData : CustomNetwrokData
{

  public NetworkProfileData(string json) : base(json)
  {
  }

  /// <summary>
  /// This code is what routes the payload into the OpponentData branch of HandleCustomData.
  /// </summary>
  public override int CustomDataCode => (int)global::CustomDataCode.OpponentData;
}
