/*
 * Drives the home screen: the constructor finds its UI controls by name, then at once posts the
 * profile, last-seen and banner requests using the stored login response. When a tab toggle is
 * switched on, the screen posts a battle or tournament list request and hands the parsed cards to
 * the BattleScreen or TournamentScreen component on the Content object. Clicks on cards and header
 * buttons pass through checks and are forwarded to public Action fields, which the owner of the
 * screen assigns. Show switches the tournament tab on, and RemoveAllListners switches both tabs
 * off, so each later Show changes the toggle again and fetches the list again.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeScreen : Screen
{
    public static string PROFILE_URL = "https://quiz.triviahost.example/dev_quiz/WebServices/profile";
    public static string LAST_SEEN_UPDATE = "https://quiz.triviahost.example/dev_quiz/WebServices/lastSeen";


    /// <summary>
    /// Reads DataContainer.LoginResponse on every access rather than caching it, so user ids always
    /// come from the current stored login; if that response is null, the chained member access
    /// throws.
    /// </summary>
    private LoginResponceData data
    {
        get
        {
            return DataContainer.LoginResponse;
        }
    }

    private Button addMoneyButton;
    private Button addCoinButton;
    private Button notification;

    private Image profileImage;
    private Button profile;
    private Button help;

    private Toggle tournamentTab;
    private Toggle battleTab;


    private Dialog dialog;

    private TextMeshProUGUI selectText;
    private TextMeshProUGUI moneyText;
    private TextMeshProUGUI coinText;

    private Transform content;

    private UpdateScreen UpdateScreen;

    private ProfileResponceData responceData;
    /// <summary>
    /// Each public callback defaults to an empty lambda, so the screen can invoke it without a null
    /// check until the owner assigns a real handler.
    /// </summary>
    public System.Action OnClickAddMoneyButton = () =>
    {

    };

    public System.Action OnClickAddCoinButton = () =>
    {

    };

    public System.Action OnClickNotification = () =>
    {

    };
    public System.Action OnClickHelp = () =>
    {

    };

    public System.Action OnClickAdButton = () =>
    {

    };

    public System.Action<ProfileData> OnRecieveProfileData = (ProfileData a) =>
    {

    };

    private readonly string BANNER_URL = "https://quiz.triviahost.example/dev_quiz/WebServices/HomeBanners";
    public HomeScreen(Transform screenContainer) : base(screenContainer)
    {
        // Every field the asynchronous callbacks use (profileImage, adPrefab, adHolder, the card
        // screens) is assigned before LoadProfile and LoadBanner run at the end of the
        // constructor.
        dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        this.addMoneyButton = screen.transform.Find("AddMoney", true).GetComponent<Button>();
        this.addCoinButton = screen.transform.Find("AddCoins", true).GetComponent<Button>();
        this.notification = screen.transform.Find("NotificationBg", true).GetComponent<Button>();
        this.profile = screen.transform.Find("PlayerPic", true).GetComponent<Button>();
        this.profileImage = profile.GetComponent<Image>();
        this.help = screen.transform.Find("help", true).GetComponent<Button>();

        this.tournamentTab = screen.transform.Find("TournamentTab", true).GetComponent<Toggle>();
        this.battleTab = screen.transform.Find("BattleTab", true).GetComponent<Toggle>();

        adPrefab = Resources.Load<GameObject>("AdButton");
        adHolder = screen.transform.Find("AdHolder", true);

        selectText = screen.transform.Find("SelectText", true).GetComponent<TextMeshProUGUI>();
        coinText = screen.transform.Find("CoinText", true).GetComponent<TextMeshProUGUI>();

        content = screen.transform.Find("Content", true);
        // Both card screens are components on the same Content object, and Hide clears that
        // object's children.
        battleScreen = content.GetComponent<BattleScreen>();
        tournamentScreen = content.GetComponent<TournamentScreen>();
        LoadProfile();
        LoadBanner();

    }


    #region init
    BattleScreen battleScreen;

    TournamentScreen tournamentScreen;

    protected override void AddListeners()
    {
        base.AddListeners();

        battleScreen.OnClickCard += OnClickBattleCard;





        tournamentScreen.OnClickEntryFeeButtton += OnClickEntryFee;
        tournamentScreen.OnClickPrizeListButton += OnClickPrizeList;

        addMoneyButton.onClick.AddListener(OnClickAddMoney);
        addCoinButton.onClick.AddListener(OnClickAddCoin);
        notification.onClick.AddListener(OnClickNotificationButton);
        help.onClick.AddListener(OnClickHelpButton);
        // Toggles report both on and off changes; the handlers fetch only on the change to on.
        battleTab.onValueChanged.AddListener(PopuplateWithBattles);
        tournamentTab.onValueChanged.AddListener(PopuplateWithTournament);
        profile.onClick.AddListener(OnClickProfileButton);

    }

    private void OnClickAddMoney()
    {
        OnClickAddMoneyButton();
    }

    private void OnClickAddCoin()
    {
        OnClickAddCoinButton();
    }

    private void OnClickNotificationButton()
    {
        OnClickNotification();
    }

    private void OnClickHelpButton()
    {
        OnClickHelp();
    }

    private void OnClickAd()
    {
        OnClickAdButton();
    }

    private void OnClickProfileButton()
    {
        OnClickProfile();
    }

    protected override string ScreenName => "HomeScreen";


    #endregion

    #region battles screen

    /// <summary>
    /// Method that is called when select button is clicked in a battle card
    /// </summary>
    /// <param name="card"></param>
    private void OnClickBattleCard(Card card)
    {
        // Stores the card, forwards it cast to BattleCard (a different Card subtype throws here),
        // then unsubscribes itself, so later battle card taps are ignored until AddListeners
        // subscribes again.
        SelectedCard = card;
        OnSelectBattleCard((BattleCard)card);
        battleScreen.OnClickCard -= OnClickBattleCard;
    }
    #endregion

    #region tournament screen

    private void OnClickTournamentCard(Card card)
    {

    }

    /// <summary>
    /// Method called when select button is clicked in a tournament card
    /// </summary>
    /// <param name="card"></param>
    private void OnClickEntryFee(Card card)
    {
        Debug.Log("onclick entry fee");
        // The attempts check runs before the start-time check, so a tournament with no attempts
        // left shows the attempts message even if it has not started yet.
        if(card.CardData.TournamentCardData.attempt_left <= 0)
        {
            dialog.Show("You have no more chances left to play");
            return;
        }
        // start_utc is in seconds and is scaled to milliseconds to match the clock; for example
        // start_utc 100 becomes 100000, so any current time below 100000 ms shows the not-started
        // message.
        long utc = card.CardData.TournamentCardData.start_utc * 1000;
        long unow = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        if (unow < utc)
        {
            dialog.Show("Tournament is yet to start");
            return;
        }
        OnSelectMoney((TournamentCard)card);
    }

    /// <summary>
    /// Method called when prize list button is clicked in a tournament card
    /// </summary>
    /// <param name="card"></param>
    private void OnClickPrizeList(Card card)
    {
        // Same start-time gate as the entry fee path, but with no attempts check, so the prize
        // list opens even when attempt_left is 0.
        long utc = card.CardData.TournamentCardData.start_utc * 1000;
        long unow = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        if (unow < utc)
        {
            dialog.Show("Tournament is yet to start");
            return;
        }
        OnSelectPrizeList((TournamentCard)card);
    }
    #endregion





    #region webrequest

    private void PopuplateWithBattles(bool isOn)
    {

        if (!isOn)
            return;

        string json = JsonUtility.ToJson(new BattleListFormData(FormType.BattleList, "en"));

        webRequestHandler.Post(BATTLE_CARDS_DATA_URL,
          json, OnBattleCardsDataRequestProcessed);
    }

    private readonly string BATTLE_CARDS_DATA_URL = "https://quiz.triviahost.example/dev_quiz/WebServices/BattleRooms";
    private void OnBattleCardsDataRequestProcessed(string json, bool success)
    {
        // A failed request is dropped silently, and the battle screen keeps whatever cards it last
        // showed.
        if (!success) return;
        FronJsonToBattleScreenData responceData = JsonUtility.FromJson<FronJsonToBattleScreenData>(json);

        BattleScreenData finalBattleScreenData = new BattleScreenData(responceData);

        battleScreen.UpdateScreen(finalBattleScreenData);

    }


    private void PopuplateWithTournament(bool isOn)
    {
        if (!isOn)
            return;

        // Unlike the battle request, this one sends the logged-in user_id, which ties the returned
        // attempt_left to that user.
        string json = JsonUtility.ToJson(new TournamentListFormData(FormType.TournamentList, data.response.data.user_id, "en"));

        webRequestHandler.Post(TOURNAMENT_CARDS_DATA_URL,
          json, OnTournamentCardsDataRequestProcessed);
    }

    private readonly string TOURNAMENT_CARDS_DATA_URL = "https://quiz.triviahost.example/dev_quiz/WebServices/TournamentRooms";

    private void OnTournamentCardsDataRequestProcessed(string json, bool success)
    {
        if (!success) return;
        FronJsonToTournamentScreenData responceData = JsonUtility.FromJson<FronJsonToTournamentScreenData>(json);

        TournamentScreenData finalTournamentScreenData = new TournamentScreenData(responceData);

        tournamentScreen.UpdateScreen(finalTournamentScreenData);

    }

    /// <summary>
    /// Every step runs inside one try block, so a parse failure or an exception thrown by the
    /// OnRecieveProfileData handler skips the update check, the avatar download and the balance
    /// text, and is only logged.
    /// </summary>
    private void OnRecieveResponse(string json, bool success)
    {

        try
        {
            responceData = JsonUtility.FromJson<ProfileResponceData>(json);
            OnRecieveProfileData(responceData.response.data);
           
            Debug.Log("Daldavia server version" + responceData.response.data.version_code);
            Debug.Log("Daldavia Mobile version" + WebRequestHandler.GetVersionCode());
            // The update screen is created only when the server version is newer and HasInit is
            // still false; setting HasInit afterwards keeps later profile responses from building
            // it again.
            if (responceData.response.data.version_code > WebRequestHandler.GetVersionCode() && !UpdateScreen.HasInit)
            {
                UpdateScreen = new UpdateScreen(screen.transform);
                UpdateScreen.Start();
                UpdateScreen.HasInit = true;
            }

            string url = responceData.response.data.image;
            webRequestHandler.DownloadImage(url, OnDownloadComplete);
            double cashBalance = Convert.ToDouble(responceData.response.data.total_cash_amount);
            double winBalance = Convert.ToDouble(responceData.response.data.total_winning_amount);
            double bonus = Convert.ToDouble(responceData.response.data.cash_bonus_amount);
            // MoneyText is looked up on each response instead of in the constructor.
            moneyText = screen.transform.Find("MoneyText", true).GetComponent<TextMeshProUGUI>();
            moneyText.text = (cashBalance + winBalance + bonus).ToString();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }

    private void OnDownloadComplete(Sprite sprite)
    {
        profileImage.sprite = sprite;
    }

    public void LoadProfile()
    {
        try
        {
            // Builds both request bodies from the stored login response; the last-seen reply is
            // ignored, and the catch only sees exceptions thrown while building or posting the
            // requests.
            ProfilePicData profilePicData = new ProfilePicData(FormType.Profile, data.response.data.user_id.ToString(), WebRequestHandler.GetVersionCode(), data.response.data.language);
            webRequestHandler.Post(PROFILE_URL, JsonUtility.ToJson(profilePicData), OnRecieveResponse);
            webRequestHandler.Post(LAST_SEEN_UPDATE, JsonUtility.ToJson(new LastSeenForm(data.response.data.id, data.response.data.full_name, "update", "en")), (string json, bool status) => { });
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading profile\n" + e);
        }

    }

    public void LoadBanner()
    {
        try
        {
            BannerForm form = new BannerForm(data.response.data.user_id);
            webRequestHandler.Post(BANNER_URL, JsonUtility.ToJson(form), OnRecieveBannerResponse);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    GameObject adPrefab;
    Transform adHolder;
    private void OnRecieveBannerResponse(string json, bool success)
    {
        if (!success) return;
        // The holder is cleared before new downloads start, and each banner image gets its own
        // prefab instance when its download calls back, so the on-screen order is the callback
        // order.
        JsonBannerResponseData bannerData = JsonUtility.FromJson<JsonBannerResponseData>(json);
        adHolder.DestroyAllChildren();
        for (int i = 0; i < bannerData.response.data.Count; i++)
        {
            string url = bannerData.response.data[i].image;
            webRequestHandler.DownloadImage(url, OnBannerImageDownload);
        }
    }

    private void OnBannerImageDownload(Sprite sprite)
    {
        GameObject imgObj = GameObject.Instantiate(adPrefab, adHolder);
        imgObj.GetComponent<Image>().sprite = sprite;
    }

    #endregion

    public override void Show()
    {
        base.Show();
        // Turning the tab on fires PopuplateWithTournament only if the toggle was off, which
        // RemoveAllListners ensures.
        tournamentTab.isOn = true;
    }



    private Card SelectedCard;

    public System.Action<BattleCard> OnSelectBattleCard = (BattleCard a) =>
    {

    };

    public System.Action<TournamentCard> OnSelectMoney = (TournamentCard a) =>
    {

    };
    public System.Action<TournamentCard> OnSelectPrizeList = (TournamentCard a) =>
    {

    };

    public override void Hide()
    {
        // Destroying the content children removes the cards, so the next tab fetch rebuilds them.
        base.Hide();
        //clear all the card containers
        content.DestroyAllChildren();

    }
    protected override void RemoveAllListners()
    {
        base.RemoveAllListners();


        // Removing a handler that OnClickBattleCard already removed itself is a no-op for a C#
        // event.
        battleScreen.OnClickCard -= OnClickBattleCard;

        tournamentScreen.OnClickPrizeListButton -= OnClickPrizeList;
        tournamentScreen.OnClickEntryFeeButtton -= OnClickEntryFee;

        addMoneyButton.onClick.RemoveListener(OnClickAddMoney);
        addCoinButton.onClick.RemoveListener(OnClickAddCoin);
        notification.onClick.RemoveListener(OnClickNotificationButton);
        help.onClick.RemoveListener(OnClickHelpButton);
        // The tab is turned off while its listener is still attached, so PopuplateWithBattles gets
        // false and returns without fetching; the off state lets the next Show fire the tournament
        // fetch again.
        battleTab.isOn = false;

        battleTab.onValueChanged.RemoveListener(PopuplateWithBattles);
        tournamentTab.isOn = false;
        tournamentTab.onValueChanged.RemoveListener(PopuplateWithTournament);

        profile.onClick.RemoveListener(OnClickProfileButton);
    }
}

/// <summary>
/// These JsonUtility response types must be Serializable, and their public field names must match
/// the JSON keys, for the wrapper, status, message and data list to be filled.
/// </summary>
[Serializable]
public class FronJsonToBattleScreenData
{
    public BattleScreenDataResponce response;
}
[Serializable]
public class BattleScreenDataResponce
{
    public bool status;
    public string message;
    public List<BattleCardData> data;
}
[Serializable]
public class FronJsonToTournamentScreenData
{
    public TournamentScreenDataResponce response;
}
[Serializable]
public class TournamentScreenDataResponce
{
    public bool status;
    public string message;
    public List<TournamentCardData> data;

}

[Serializable]
public class TournamentCardData
{
    public int id;
    public string name;
    public string image;
    public int attempts;
    public string type;
    public string size;
    public int timer;
    public int players;
    public string tournament_size;
    public int winning_amount;
    public string winning_type;
    public int entry_fee;
    public string description;
    public string start_date;
    public string end_date;
    /// <summary>
    /// Start and end times are in seconds since the Unix epoch; the entry fee and prize list gates
    /// multiply start_utc by 1000.
    /// </summary>
    public long start_utc;
    public long end_utc;
    /// <summary>
    /// When this is 0 or less, OnClickEntryFee blocks entry.
    /// </summary>
    public int attempt_left;
    public List<PrizeObject> prize_list;
}

[Serializable]
public class BannerForm
{
    public int user_id;

    public BannerForm(int user_id)
    {
        this.user_id = user_id;
    }
}
[Serializable]
public class PrizeObject
{
    public int id;
    public string rank;
    public double prize;
}
[Serializable]
public class JsonBannerResponseData
{
    public BannerResponse response;
}
