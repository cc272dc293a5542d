/*
 * Profile screen that shows the user's stats and balances, forwards its buttons to assignable
 * actions and lets the user replace the picture. The constructor finds the widgets, fills the
 * tournament and battle counts from DataContainer.ProfileData and posts a profile request. The
 * reply downloads the picture and passes the data to ProfileUI for the money labels. The camera
 * button opens the gallery, shows the pick at once as an override sprite and uploads it as a JPG.
 * The serializable classes at the end give the JSON shapes read with JsonUtility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class Profile : Screen
{
  /// <summary>
  /// Set to null at the start of each GetImage call and to the loaded texture when the gallery
  /// callback succeeds.
  /// </summary>
  private Texture2D profileSelectedImage;
  private Image profileImage;

  private Button signOut;
  private Button updateProfile;
  private Button transactionButton;
  private Button addMoneyButton;
  private Button referButton;
  private Button cameraButton;
  public ProfileUI profileUI;

  private TextMeshProUGUI numberOfTournaments;
  private TextMeshProUGUI numberOfBattles;

  private string withdrawScreenType;

  private LoginResponceData data => DataContainer.LoginResponse;

  /// <summary>
  /// The stat counts are read from this shared data, not from this screen's own profile response.
  /// </summary>
  private ProfileData profile => DataContainer.ProfileData;

  public readonly string PROFILE_URL = "https://quiz.example/dev_quiz/WebServices/profile";
  private readonly string PROFILE_UPDATE_IMAGE = "https://quiz.example/dev_quiz/WebServices/uploadProfilePicnew";

  /// <summary>
  /// Each click action defaults to a no-op so a click does nothing until the owner assigns a
  /// handler.
  /// </summary>
  public Action OnClickUpdateButton = () =>
  {

  };

  public Action OnClickAddMoneyButton = () =>
  {

  };

  public Action OnClickTransactionButton = () =>
  {

  };

  public Action OnClickSignOutButton = () =>
  {

  };

  public Profile(Transform screenContainer) : base(screenContainer)
  {

    // ProfileUI finds its own widgets under the same screen root; its listeners are attached in
    // AddListeners.
    profileUI = new ProfileUI(screen.transform);

    signOut = screen.transform.Find("Logout", true).GetComponent<Button>();
    updateProfile = screen.transform.Find("UpdateProfile", true).GetComponent<Button>();
    transactionButton = screen.transform.Find("Transaction", true).GetComponent<Button>();
    addMoneyButton = screen.transform.Find("DepositButton", true).GetComponent<Button>();

    numberOfTournaments = screen.transform.Find("TournamentNo", true).GetComponent<TextMeshProUGUI>();
    // The counts are set once here; OnRecieveResponse does not refresh them.
    numberOfTournaments.text = profile.tournament_played.ToString();

    numberOfBattles = screen.transform.Find("BattlesNo", true).GetComponent<TextMeshProUGUI>();
    numberOfBattles.text = profile.battle_played.ToString();

    referButton = screen.transform.Find("Shareandearn", true).GetComponent<Button>();
    cameraButton = screen.transform.Find("Camera", true).GetComponent<Button>();
    profileImage = screen.transform.Find("ProfilePic", true).GetComponent<Image>();

    LoadProfile();
  }

  /// <summary>
  /// Every listener added here has a matching removal in RemoveAllListners; a button added to only
  /// one of them would get a second handler each time listeners are added again.
  /// </summary>
  protected override void AddListeners()
  {
    base.AddListeners();
    profileUI.AddListener();
    cameraButton.onClick.AddListener(UpdateImage);
    signOut.onClick.AddListener(OnClickSignOut);
    updateProfile.onClick.AddListener(OnClickUpdate);
    transactionButton.onClick.AddListener(OnClickTransaction);
    addMoneyButton.onClick.AddListener(OnClickAddMoney);
    referButton.onClick.AddListener(OnClickReferAndEarn);
  }

  protected override void RemoveAllListners()
  {
    base.RemoveAllListners(); 
    profileUI.RemoveListner();
    cameraButton.onClick.RemoveListener(UpdateImage);
    signOut.onClick.RemoveListener(OnClickSignOut);
    updateProfile.onClick.RemoveListener(OnClickUpdate);
    transactionButton.onClick.RemoveListener(OnClickTransaction);
    addMoneyButton.onClick.RemoveListener(OnClickAddMoney);
    referButton.onClick.RemoveListener(OnClickReferAndEarn);
  }

  #region UiCALLBACKS
  private void OnClickSignOut()
  {
    OnClickSignOutButton();
  }

  private void OnClickUpdate()
  {
    OnClickUpdateButton();
  }

  private void OnClickTransaction()
  {
    OnClickTransactionButton();
  }

  private void OnClickAddMoney()
  {
    OnClickAddMoneyButton();
  }

  private void OnClickReferAndEarn()
  {
    OnClickReferButton();
  }
  #endregion


  public void UpdateImage()
  {
    GetImage(512);
  }

  private void OnRecieveResponse(string json, bool success)
  {
    // On a failed request the picture and labels keep whatever they showed before.
    if (!success) return;
    try
    {
      ProfileResponceData profileResponse = JsonUtility.FromJson<ProfileResponceData>(json);

      string profilePic = profileResponse.response.data.image;
      webRequestHandler.DownloadImage(profilePic, OnDownloadComplete);
      // The money labels come from the profile response, the name and contact fields from the
      // login data.
      profileUI.UpdateProfile(profileResponse.response.data, data.response.data);
    }
    catch (System.Exception e)
    {
      // A malformed body or a missing response or data object is logged here; steps after the
      // throw do not run.
      Debug.LogError(e);
    }
  }

  private void OnDownloadComplete(Sprite sprite)
  {
    profileImage.sprite = sprite;
  }

  private void LoadProfile()
  {
    try
    {
      ProfilePicData profilePicData = new ProfilePicData(FormType.Profile, data.response.data.user_id.ToString(), WebRequestHandler.GetVersionCode(), data.response.data.language);
      webRequestHandler.Post(PROFILE_URL, JsonUtility.ToJson(profilePicData), OnRecieveResponse);
    }
    catch (System.Exception e)
    {
      Debug.LogError(e);
    }

  }

  /// <summary>
  /// UpdateImage ignores the returned texture; the picked picture is displayed and uploaded inside
  /// the callback.
  /// </summary>
  public Texture2D GetImage(int size)
  {

    profileSelectedImage = null;
    NativeGallery.GetImageFromGallery((path) =>
    {
      // A null path, meaning no image was picked, leaves the current picture as it is.
      if (path != null)
      {
        profileSelectedImage = GetImageFromGallary(size, path);
        if (profileSelectedImage == null)
        {
          // A file that cannot be loaded keeps the previous picture and uploads nothing.
          return;
        }
        // The previous pick's picture is released; its upload copied it when it started.
        if (profileImage.overrideSprite != null)
        {
          UnityEngine.Object.Destroy(profileImage.overrideSprite.texture);
          UnityEngine.Object.Destroy(profileImage.overrideSprite);
        }
        // overrideSprite is drawn in place of profileImage.sprite, so a picture downloaded later
        // by OnDownloadComplete stays hidden behind the pick.
        profileImage.overrideSprite = Sprite.Create(profileSelectedImage, new Rect(0, 0, profileSelectedImage.width, profileSelectedImage.height), new Vector2(0.5f, 0.5f));
        UploadPROFILEIMAGEAPI(profileSelectedImage);
      }
    }, "Select a image", "image/png");
    return profileSelectedImage;
  }

  private Texture2D GetImageFromGallary(int maxSize, string path)
  {
    // The image is scaled down to fit maxSize, 512 from UpdateImage; false keeps the texture
    // readable.
    return NativeGallery.LoadImageAtPath(path, maxSize, false);
  }

  private void UploadPROFILEIMAGEAPI(Texture2D myTexture)
  {

    // The upload sends the user id, the texture under the field name image and the file name
    // myprofile; success and error are only logged, and the profile is not reloaded afterwards.
    ImageUploaderProfile.Initialize()
            .SetUrl(PROFILE_UPDATE_IMAGE)
            .SetUserID( data.response.data.user_id.ToString())

            .SetTexture(myTexture)
            .SetFieldName("image")
            .SetFileName("myprofile")
            .SetType(ImageTypeProfile.JPG)
            .OnError((error) =>
            {
                 Debug.Log(error);
            })
            .OnComplete((text) =>
            {
                 Debug.Log(text);
            })
            .Upload();
  }

  protected override string ScreenName => "ProfileScreen";
}

/// <summary>
/// JsonUtility maps JSON keys to field names exactly, so these names must match the server's keys.
/// </summary>
[Serializable]
public class ProfileResponceData
{
  public ProfileResponce response;
}


[Serializable]
public class ProfileResponce
{

  public bool status;
  public string message;
  public ProfileData data;

  public ProfileResponce()
  {
  }
}

[Serializable]
public class ProfileData
{
  public string team_name;
  public string name;
  public int contest_level;
  /// <summary>
  /// The amounts come as strings; ProfileUI parses them and falls back to the raw text.
  /// </summary>
  public string total_cash_amount;
  public string total_winning_amount;
  public string cash_bonus_amount;
  public string invite_friend_code;
  public string team_name_updated;
  public string image;
  public string oppImage;
  public string refered_to_friend;
  public string gender;
  public string rewards;
  public string referal_bonus;
  public string series_ranks;
  public bool account_verified;
  public int battle_played;
  public int tournament_played;
  public int version_code;
  public string apk_url;
}

[Serializable]
public class ProfileOppResponceData
{
  public ProfileOppResponce oppProfileRes;
}

[Serializable]
public class ProfileOppResponce
{

  public bool status;
  public string message;
  public ProfileOppData data;
}

[Serializable]
public class ProfileOppData
{
  public string image;
  public string name;
}
