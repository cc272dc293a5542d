/*
 * Drives a Unity quiz game's screens, question data, answer scoring and timed dialogs. A
 * GameModeScreen fills itself with card prefabs built from a ScreenData's card list and forwards
 * each card's clicks through its own actions. Question data deserialized from JSON yields the
 * English or Hindi list depending on a PlayerPrefs value. ResultEvaluator waits until both
 * players' answers are set, raises one of four outcome actions and then forgets them. Timer ticks
 * by subscribing to a CoroutineRunner's per-frame OnUpdate, and NextQuetionTimerDialog uses a
 * 3-second Timer to hide itself. Several constructors and Awake methods look up scene objects by
 * name ("DialogueContainer", "CoroutineRunner", "WebRequestHandler"), so those objects must exist
 * and be active first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses assign cardPrefab in LoadUI, which Awake calls, so UpdateScreen should run only after
/// Awake; otherwise Instantiate receives a null prefab.
/// </summary>
public abstract class GameModeScreen : MonoBehaviour
{
    protected GameObject cardPrefab;

    /// <summary>
    /// Each action starts as an empty lambda so cards can invoke it with no subscriber without a
    /// NullReferenceException; setting one to null brings that exception back.
    /// </summary>
    public Action<Card> OnClickCard = (Card a) => { };
    public Action<Card> OnClickEntryFeeButtton = (Card a) => { };
    public Action<Card> OnClickPrizeListButton = (Card a) => { };
    protected ScreenData screenData = null;

    private GenricDialogue dialogue;
    protected abstract void LoadUI();

    protected virtual void Awake()
    {
        // GameObject.Find returns null when no active object has this name, and reading .transform
        // then throws.
        dialogue = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        LoadUI();
    }

    /**
	 * Pass data to update screen
	 */
    public virtual void UpdateScreen(ScreenData data)
    {
        // Clearing first keeps repeated updates from stacking cards; Destroy is deferred to the
        // end of the frame, so old children still exist while the new ones are added.
        ClearData();
        screenData = data;
        PopulateScreen(data.Cards);
    }
    private void PopulateScreen(List<CardData> cards)
    {
        foreach (var item in cards)
        {
            // Cards are parented to this screen's own transform, the same transform ClearData
            // empties, so any other child placed here is destroyed on the next update.
            var card = Instantiate(cardPrefab, transform).GetComponent<Card>();
            card.UpdateData(item);
            // The lambda reads the screen's action field when the click happens, not when it is
            // wired, so a handler assigned to OnClickCard after population still receives clicks.
            card.OnClick += (x) =>
            {
                OnClickCard(x);
            };
            card.OnClickEntryFee += (x) =>
            {
                OnClickEntryFeeButtton(x);
            };
            card.OnClickPrizeList += (x) =>
            {
                OnClickPrizeListButton(x);
            };
        }
    }
    private void ClearData()
    {
        transform.DestroyAllChildren();
    }

}
[Serializable]
public class QuestionDataCollection
{
    public QuestionDataResponse response;
}
[Serializable]
public class QuestionDataResponse
{
    public bool status;
    public string message;
    public Data data;
}
[Serializable]
public class Data
{
    public List<QuestionData> english_data;
    public List<QuestionData> hindi_data;
    /// <summary>
    /// Chooses Hindi only when the stored key equals LANGUAGE_HINDI; a missing key or any other
    /// value falls back to english_data, and every returned question is logged first.
    /// </summary>
    public List<QuestionData> GetQuestionsList()
    {
        var _lang = english_data;
        var lang_key = PlayerPrefs.GetString(LanguageSelectionScreen.LANGUAGE_KEY, LanguageSelectionScreen.LANGUAGE_ENGLISH);
        if (lang_key == LanguageSelectionScreen.LANGUAGE_HINDI)
            _lang = hindi_data;


        printQuestion(_lang);
        return _lang;

    }
    private void printQuestion(List<QuestionData> questions)
    {
        questions.ForEach((x) =>
        {

            Debug.Log(x.question);
        });
    }
}
[Serializable]
public class QuestionData
{
    public int id;
    public string question;
    public string image;
    public object answeredOption;//My stated asnwer
    public List<Option> options;
    public override string ToString()
    {
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append(question + "\ntotal option : " + options.Count + "\n");
        foreach (var item in options)
        {
            stringBuilder.Append("option : " + item.ToString() + "\n");
        }
        return stringBuilder.ToString();
       
    }
    /// <summary>
    /// Matches by option text, not by reference, and returns the first hit. For example, options
    /// "A","B","A" searched with text "A" give 0; text "C" gives -1.
    /// </summary>
    public int IndexOfOption(Option option)
    {
        for (int i = 0; i < options.Count; i++)
        {
            if (options[i].options == option.options)
            {
                return i;
            }
        }
        return -1;
    }
}
[Serializable]
public class Option: IComparable<Option>
{

    // 0 is wrong ans 1 is correct answer

    public string options;
    public int correct_answer;
    /// <summary>
    /// Only the value 1 counts as correct; 0 and every other value count as wrong.
    /// </summary>
    public bool IsCorrectAnswer => correct_answer == 1;

    /// <summary>
    /// Ranks a correct option above an incorrect one and treats two correct or two incorrect
    /// options as equal, so an ascending sort puts correct options last.
    /// </summary>
    public int CompareTo(Option other)
    {
        if (IsCorrectAnswer && !other.IsCorrectAnswer)
            return 1;
        if (!IsCorrectAnswer && other.IsCorrectAnswer)
            return -1;
        return 0;
    }

    public override string ToString()
    {
        return options + " ::::: correct :: " + correct_answer;
    }
}
/// <summary>
/// Answers may be set in either order; Evaluate does nothing until both are present, then clears
/// them so the next round needs two new answers.
/// </summary>
public class ResultEvaluator
{
    private Answer myAnswer;
    private Answer opponentAnswer;

    public Action<Answer> OnMyPlayerWin = (Answer a) => { };
    public Action<Answer> OnOpponenePlayerWin = (Answer a) => { };
    public Action<Answer, Answer> OnBothWin = (Answer a, Answer b) => { };
    public Action<Answer, Answer> OnNoOneWin = (Answer a, Answer b) => { };

    public Action<string> OnEvaluationComplete = (string a) => { };

    public void SetMyAnswer(Answer answer)
    {
        this.myAnswer = answer;
    }
    public void SetOpponentAnswer(Answer answer)
    {

        this.opponentAnswer = answer;
    }
    public void Evaluate()
    {
        // Returning early with only one answer keeps that answer stored, so Evaluate can simply be
        // called again after the second answer arrives.
        if (myAnswer is null || opponentAnswer is null) return;
        string result = "";
        var checker = myAnswer.CompareTo(opponentAnswer);
        // The both-wrong case is tested before the comparison result, so it takes precedence over
        // whatever Answer.CompareTo returns.
        if (!myAnswer.SelectedOption.IsCorrectAnswer && !opponentAnswer.SelectedOption.IsCorrectAnswer)
        {
            result = "No One Wins ";
            OnNoOneWin(myAnswer, opponentAnswer);
        }
        else if (checker > 0)
        {
            result = "You Win ";
            OnMyPlayerWin(myAnswer);
        }
        else if (checker < 0)
        {
            result = "Opponent Wins ";
            OnOpponenePlayerWin(opponentAnswer);
        }
        else
        {
            result = "Both Win ";
            OnBothWin(myAnswer, opponentAnswer);
        }

        OnEvaluationComplete(result);
        // Clearing happens after all callbacks, which receive the answers as arguments and so do
        // not depend on the fields.
        Clear();
    }

    private void Clear()
    {
        myAnswer = null;
        opponentAnswer = null;
    }


}
/// <summary>
/// The card list is created in the base constructor, which runs before a subclass constructor body,
/// so subclasses can add to it directly.
/// </summary>
public abstract class ScreenData
{
    protected int totalWinAmount;
    protected List<CardData> cards;
    public ScreenData()
    {
        cards = new List<CardData>();
    }
    public abstract string ScreenName { get; }
    public int TotalWinAmount { get => totalWinAmount; }
    public List<CardData> Cards { get => cards; }
    public abstract string SelectText { get; }
}
public class TournamentCard : Card
{
    /// <summary>
    /// "new" hides any inherited member of the same name, so code in Card that reads its own
    /// members does not see the values Awake assigns here.
    /// </summary>
    [SerializeField] protected new TMPro.TextMeshProUGUI startTime;
    [SerializeField] protected new TMPro.TextMeshProUGUI description;
    [SerializeField] UnityEngine.UI.Image type;
    [SerializeField] Sprite freeSprite, paidSprite;
    WebRequestHandler webRequestHandler;
    protected override void Awake()
    {
        base.Awake();
        // The lookup searches all descendants, including inactive ones, and overwrites whatever
        // the Inspector assigned; a missing child makes GetComponent throw on null.
        startTime = transform.Find("StartTime", true).GetComponent<TMPro.TextMeshProUGUI>();
        description = transform.Find("Description", true).GetComponent<TMPro.TextMeshProUGUI>();

    }
    public override void UpdateData(CardData data)
    {
        this.data = data;
        startTime.text = "Start Time :" + data.TournamentCardData.start_date;
        description.text = data.TournamentCardData.description;
        cardName.text = data.TournamentCardData.name;
        endtime.text = "End Time :" + data.TournamentCardData.end_date;
        entryFee.text = "Rs." + data.TournamentCardData.entry_fee;
        winAmount.text = "Rs." + data.TournamentCardData.winning_amount;
        // int.Parse throws if tournament_size is not an integer string. The clamp limits the shown
        // count: players 120 with size "100" shows "100 / 100", and -3 shows "0 / 100".
        var tempLivePlayers = Mathf.Clamp(data.TournamentCardData.players, 0, int.Parse(data.TournamentCardData.tournament_size));
        livePlayers.text = $"{tempLivePlayers} / {data.TournamentCardData.tournament_size}";
        SetPicture(data.TournamentCardData.image);
    }
}
public class TournamentScreen : GameModeScreen
{
    private const string CARD_PATH = "TournamentCard";

    protected override void LoadUI()
    {
        cardPrefab = Resources.Load(CARD_PATH) as GameObject;
    }

    public override void UpdateScreen(ScreenData data)
    {
        base.UpdateScreen(data);
    }
}
public class TournamentScreenData : ScreenData
{
    public TournamentScreenData(FronJsonToTournamentScreenData fromJsonToTornamentScreenData)
    {
        // The total is a fixed value and is not read from the JSON.
        totalWinAmount = 100000;
        PopulateCardList(fromJsonToTornamentScreenData.response.data);
    }

    public override string ScreenName => "Tournament GameModeScreen";
    // For tournament selectionTextis Select the tournament
    public override string SelectText => "Select the tournament";
    private void PopulateCardList(List<TournamentCardData> data)
    {

        foreach (var item in data)
        {
            var cardData = new CardData(item);
            cards.Add(cardData);
        }
    }
}
/// <summary>
/// A scene object whose Update raises OnUpdate once per frame; Timer adds and removes its tick
/// method here.
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
    public Action OnUpdate = () => { };
    private void Update()
    {
        OnUpdate();
    }
}
/// <summary>
/// Lazily created single instance; Reset drops it so the next access builds a fresh one with null
/// profile and login data, while the static handler reference survives Reset.
/// </summary>
class DataContainer
{
    static DataContainer _instance;


    ProfileData profileData;
    LoginResponceData _loginResponce;
    static WebRequestHandler WebRequestHandler;

    public static DataContainer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DataContainer();
            }
            return _instance;
        }

    }

    public static void Reset()
    {
        _instance = null;
    }
    public static ProfileData ProfileData { get => Instance.profileData; set => Instance.profileData = value; }

    public static LoginResponceData LoginResponse { get => Instance._loginResponce; set => Instance._loginResponce = value; }

    public static void UpdateProfile(Action<string> OnUpdate = null)
    {
        // The handler is looked up by name once, then cached in the static field for later calls.
        if (WebRequestHandler == null)
            WebRequestHandler = GameObject.Find("WebRequestHandler").GetComponent<WebRequestHandler>();
        // LoginResponse must be set beforehand, or this line throws a NullReferenceException.
        var loginData = LoginResponse.response.data;
        // global:: is needed because the static field named WebRequestHandler hides the type of
        // the same name inside this class.
        var api_version_code = global::WebRequestHandler.GetVersionCode();
        ProfilePicData profilePicData = new ProfilePicData(FormType.Profile, loginData.user_id.ToString(), api_version_code, loginData.language);
        WebRequestHandler.Post(HomeScreen.PROFILE_URL, JsonUtility.ToJson(profilePicData), (json, status) =>
        {
            var data = JsonUtility.FromJson<ProfileResponceData>(json);
            ProfileData = data.response.data;
            var cashAmt = Convert.ToDouble(data.response.data.total_cash_amount);
            var winAmt = Convert.ToDouble(data.response.data.total_winning_amount);
            var bonusAmt = Convert.ToDouble(data.response.data.cash_bonus_amount);
            var totalAmt = cashAmt + winAmt + bonusAmt;
            OnUpdate?.Invoke(totalAmt.ToString());
        });
    }
}
public class DialogController
{

    private Dialog curntDialog;
    private Transform dialogContainer;
    private GamePlayScreen gamePlayScreen;
    private TournamentGameplayScreen tournamentGameplayScreen;

    GameType gameType;

    /// <summary>
    /// The constructor used fixes gameType, and gameType decides which screen receives the timer
    /// dialog's hide callback.
    /// </summary>
    public DialogController(GamePlayScreen gamePlayScreen)
    {
        gameType = GameType.Battle;
        this.gamePlayScreen = gamePlayScreen;
        dialogContainer = GameObject.Find("DialogueContainer").transform;
    }
    public DialogController(TournamentGameplayScreen tournamentGameplayScreen)
    {
        gameType = GameType.Tournament;
        this.tournamentGameplayScreen = tournamentGameplayScreen;
        dialogContainer = GameObject.Find("DialogueContainer").transform;
    }
    string dialogMessage;
    public void ShowNextQuetionTimerDialog(string customMessage)
    {
        // Stored in a field because SwitchDialog, not this method, passes the message to Show.
        dialogMessage = customMessage;
        var dialog = new NextQuetionTimerDialog(dialogContainer);

        if (gameType == GameType.Battle)
        {
            dialog.OnDialogHide += gamePlayScreen.OnTimerDialogHide;
        }
        else if (gameType == GameType.Tournament)
        {
            dialog.OnDialogHide += tournamentGameplayScreen.OnTimerDialogHide;
        }
        SwitchDialog(dialog);
    }

    private void SwitchDialog(Dialog newDialog)
    {
        // Only one dialog is tracked; the previous one is hidden if still visible, then replaced.
        if (curntDialog != null && curntDialog.IsVisible)
        {
            curntDialog.Hide();

        }
        curntDialog = newDialog;
        curntDialog.Show(dialogMessage);
    }
}
public class NextQuetionTimerDialog : Dialog
{
    private Timer timer;
    TMPro.TextMeshProUGUI message, timeText;
    string customMessage;
    public NextQuetionTimerDialog(Transform dialogContainer) : base(dialogContainer)
    {
        message = dialog.transform.Find("Message", true).GetComponent<TMPro.TextMeshProUGUI>();
        timeText = dialog.transform.Find("Timer", true).GetComponent<TMPro.TextMeshProUGUI>();
        timer = new Timer(3);
        timer.OnTimerFinish = OnTimerFinish;
        timer.OnTimerUpdate = OnTimeUpdate;
        hideDialog.enabled = false;
    }
    public override void Show(string msg)
    {
        this.customMessage = msg;
        // The caller's text comes first, followed by the fixed Message suffix.
        message.text = customMessage + Message;
        base.Show(msg);
        timer.StartTimer();


    }

    protected override string DialogName => "NextQuetionTimerBanner";

    protected override string Message => "Next Question coming in";
    private void OnTimerFinish()
    {
        Hide();
    }

    private void OnTimeUpdate(float remainingTime, float timeElapssed, float totalTime)
    {
        // Adding 1 before truncating makes a 3-second countdown show 3, 2, 1: remaining 2.4 shows
        // 3, 0.3 shows 1, and a slightly negative last tick such as -0.01 shows 0.
        timeText.text = ((int)(remainingTime + 1)).ToString();
    }
}
public static class TransformExtention
{
    /// <summary>
    /// Destroy all childs inside transform parent
    /// </summary>
    /// <param name="parent"></param>
    public static void DestroyAllChildren(this Transform parent)
    {
        // Destroy is deferred, so children can be destroyed while enumerating; they remain counted
        // until the frame ends.
        foreach (Transform child in parent)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
    public static void SetActiveAllChilder(this Transform parent, bool state)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(state);
        }
    }
    /// <summary>
    /// Find child of transformn recursively, including inactive children
    /// </summary>
    /// <param name="transform"></param>
    /// <param name="n"></param>
    /// <param name="recursive"></param>
    /// <returns></returns>
    public static Transform Find(this Transform transform, string n, bool recursive)
    {
        foreach (var item in transform.GetComponentsInChildren<Transform>(true))
        {
            if (item.name == n)
            {
                return item;
            }
        }
        return null;
    }
}
public class FooterButton : MonoBehaviour
{
    public Sprite activeImage, inactiveImage;
    UnityEngine.UI.Image icon;

    public void ActivateButton(bool state)
    {
        // Fetched on first use; Unity's bool check also treats a destroyed Image as missing and
        // fetches again.
        if (!icon)
        {
            icon = transform.Find("Icon", true).GetComponent<UnityEngine.UI.Image>();
        }

        // overrideSprite changes what is drawn without touching the Image's assigned sprite.
        icon.overrideSprite = state ? activeImage : inactiveImage;
    }
}
public class GamePlayer
{
    public Photon.Realtime.Player networkPlayer;
    public int Score { get; private set; }
    private TMPro.TextMeshProUGUI score;

    public GamePlayer(Photon.Realtime.Player networkPlayer, TMPro.TextMeshProUGUI score)
    {
        this.networkPlayer = networkPlayer;
        this.score = score;
        // Writes the starting score of 0 to the label at once.
        UpdateScore();
    }
    public void AddScore(int score)
    {
        this.Score += score;
        UpdateScore();
    }
    private void UpdateScore()
    {
        this.score.text = Score.ToString();
    }
}
public class Timer
{
    private CoroutineRunner corotineRunner;
    private float time;


    public Action<float> OnTimerStart = (float a) => { };
    public Action OnTimerFinish = () => { };
    public Action<float, float, float> OnTimerUpdate = (float a, float b, float d) => { };
    public Action OnStopTimerForcefully = () => { };

    private float remainingTime;
    private float timeEllapsed;
    public Timer(float time)
    {
        this.time = time;
        corotineRunner = GameObject.Find("CoroutineRunner").GetComponent<CoroutineRunner>();
    }
    /// <summary>
    /// Resets the counters before subscribing, so a restarted timer counts from the full duration
    /// again.
    /// </summary>
    public void StartTimer()
    {
        timeEllapsed = 0;
        remainingTime = time;
        OnTimerStart(time);
        corotineRunner.OnUpdate += Update;
    }

    private void Update()
    {
        // Finishing is detected one frame after time runs out: the last tick can report a negative
        // remaining time, e.g. -0.02 with time 3, and the next frame fires OnTimerFinish.
        if (remainingTime > 0f)
        {
            timeEllapsed += Time.deltaTime;
            remainingTime = time - timeEllapsed;
            OnTimerUpdate(remainingTime, timeEllapsed, this.time);
        }
        else
        {
            remainingTime = 0;
            timeEllapsed = time;
            OnTimerFinish();
            // Unsubscribing after OnTimerFinish stops further ticks.
            RemoveAllActionListner();
        }
    }
    /// <summary>
    /// OnTimerFinish is not raised here, and the remaining and elapsed values keep their last
    /// ticked amounts.
    /// </summary>
    public void StopTimerForcefully()
    {
        OnStopTimerForcefully();
        RemoveAllActionListner();
    }
    private void RemoveAllActionListner()
    {
        corotineRunner.OnUpdate -= Update;
    }

    public float ElapsedTime => timeEllapsed;
    public float RemainingTime => remainingTime;

}
/// <summary>
/// Counts and response times accumulate over every evaluated answer and are never reset by this
/// class.
/// </summary>
public class TournamentResult
{

    public int correctAnswerCounter;

    public Action<string> onEvaluationComplete = (string a) => { };
    public int ResponsTimeInMillis { get; private set; }

    public void Evaluate(Answer answer)
    {
        if (answer.SelectedOption.IsCorrectAnswer)
            correctAnswerCounter += 1;
        // Response times are summed, so after answers taking 1200 ms and 800 ms the property reads
        // 2000.
        ResponsTimeInMillis += answer.ResponsTimeInMillis;
        onEvaluationComplete("");
    }


}
[Serializable]

public class TournamentResultResponseData
{
    public TournamentResultResponse response;


}
[Serializable]
public class TournamentPlayerData
{

    public int player_id;
    public string name;
    public string image;
    public string player_score;

}
