/*
 * Runs a timed, single-player quiz round for one tournament. Show posts a request for the
 * tournament's questions, and their arrival hides the cover and starts the first question. Each
 * question gets a new Timer and one answer button per option, built from a prefab. A click scores
 * the player, passes an Answer with the elapsed milliseconds to the shared TournamentResult, and
 * disables further clicks. The timer's finish callback then reveals the right and wrong
 * backgrounds, plays a sound, and after one second either opens the next-question dialog or raises
 * OnGameComplete. The public OnTimerDialogHide calls ShowQuestion again, so currentQuetion and
 * myOptionIndex carry state from one question to the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using System.Collections;

public class TournamentGameplayScreen : Screen
{
    public AudioSource audioSource;
    AudioClip timersound;
    AudioClip correctsound;
    AudioClip wrongsound;
    public ProfileUI profileUI;
    private string language;

    /// <summary>
    /// Reads DataContainer.LoginResponse on every access instead of keeping a copy, so it always
    /// reflects the current login data.
    /// </summary>
    private LoginResponceData data
    {
        get
        {
            return DataContainer.LoginResponse;
        }
    }
    readonly string QUETIONS_URL = "https://quiz.example/dev_quiz/WebServices/TournamentQuestion";
    readonly string PROFILE_URL = "https://quiz.example/dev_quiz/WebServices/profile";
    /// <summary>
    /// Supplies the tournament id and the per-question time. When it is null, TryTimer leaves
    /// TimerValue at its default.
    /// </summary>
    private readonly TournamentCardData card;
    GameObject optionButtnPrefab;
    TextMeshProUGUI quetion;
    TextMeshProUGUI timerText;
    TextMeshProUGUI quetionCounter;
    Image quetionImage;
    QuestionDataCollection quetionData;
    List<QuestionData> questionsList;
    /// <summary>
    /// Index into questionsList. InitializeData sets it to -1 and ShowQuestion increments it before
    /// use, so the first question shown is index 0.
    /// </summary>
    int currentQuetion;
    /// <summary>
    /// Index of the option the player clicked for the current question, or -1 when nothing was
    /// clicked. SetAnswerBg also sets it back to -1 when it marks a wrong answer.
    /// </summary>
    int myOptionIndex = -1;
    
    public GamePlayer myPlayer;
    TournamentResult tournamentResult;
    Transform quetionContainer;
    Timer timer;
    DialogController dialogController;
    /// <summary>
    /// Seconds allowed per question. The default of 10 is used unless TryTimer copies card.timer.
    /// </summary>
    int TimerValue = 10;
    /// <summary>
    /// Stays -1 when no option is flagged correct. If several are flagged, the last one found wins.
    /// </summary>
    int correctOptionIndex;
    /// <summary>
    /// Starts as an empty delegate so it can be invoked without checking for subscribers.
    /// </summary>
    public System.Action<TournamentResult> OnGameComplete = delegate { };
    List<Button> optionButtons = new List<Button>();
    Sprite rightAnswer;
    Sprite wrongAnswer;
    Sprite lockAnswer;
    Image tournamentProfilePic;
    public TournamentGameplayScreen(Transform screenContainer, TournamentCardData card) : base(screenContainer)
    {
        Debug.Log("TournamentGamePlayScreen");
        audioSource = screen.transform.Find("GameAudioSource",true).GetComponent<AudioSource>();
        timersound = Resources.Load<AudioClip>("timersound");
        correctsound = Resources.Load<AudioClip>("correnctsound");
        wrongsound = Resources.Load<AudioClip>("wrongsound");        
        tournamentProfilePic  = screen.transform.Find("TournamentProfilePic",true).GetComponent<Image>();
        // Runs before card is assigned, because the profile request needs only the login data.
        LoadProfile();
        language = PlayerPrefs.GetString(LanguageSelectionScreen.LANGUAGE_KEY, LanguageSelectionScreen.LANGUAGE_ENGLISH);
        this.card = card;
        // Must come after the card assignment, since TryTimer reads card.
        bool success = TryTimer();
        Debug.LogError("Setting timer value result: " + success + ": value of time is " + TimerValue);
        rightAnswer = Resources.Load<Sprite>("question_right_btn");
        wrongAnswer = Resources.Load<Sprite>("question_wrong_btn");
        lockAnswer = Resources.Load<Sprite>("question_lock_btn");
        optionButtnPrefab = Resources.Load("AnsButton") as GameObject;
        // Sets the font on the prefab asset itself, so every button instantiated from it later
        // uses the same font.
        optionButtnPrefab.transform.GetChild(0).GetComponent<TextMeshProUGUI>().font = I18n.GetFont();
        timerText = screen.transform.Find("Timer", true).GetComponent<TextMeshProUGUI>();
        quetion = screen.transform.Find("Quetion", true).GetComponent<TextMeshProUGUI>();
        quetion.font = I18n.GetFont();
        quetionImage = screen.transform.Find("QuetionImage", true).GetComponent<Image>();
        quetionContainer = screen.transform.Find("OptionsContainer", true);
        quetionCounter = screen.transform.Find("QuetionCounter", true).GetComponent<TextMeshProUGUI>();
        myPlayer = new GamePlayer(PhotonNetwork.LocalPlayer, screen.transform.Find("MyPlayerScore",true).GetComponent<TextMeshProUGUI>());
        dialogController = new DialogController(this);
        RegisterResultEvaluatorCallBacks();
        // The cover stays visible until questions have been downloaded and parsed in
        // InitializeData.
        CoverObject = screen.transform.Find("Cover").gameObject;
        CoverObject.SetActive(true);
    }
    
    /// <summary>
    /// The success flag is not checked. Any parse or member-access exception, including an unset
    /// profileUI, is caught and written to the console. The image download may already have started
    /// at that point.
    /// </summary>
    private void OnRecieveResponse(string json, bool success)
    {
        try
        {
            var responseData = JsonUtility.FromJson<ProfileResponceData>(json);
            string imageUrl = responseData.response.data.image;
            webRequestHandler.DownloadImage(imageUrl, OnDownloadComplete);
            profileUI.UpdateProfile(responseData.response.data, this.data.response.data);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }
    private void OnDownloadComplete(Sprite sprite)
    {
        tournamentProfilePic.sprite = sprite;
    }

    private void LoadProfile()
    {
        try
        {
            var form = new ProfilePicData(FormType.Profile, data.response.data.user_id.ToString(), WebRequestHandler.GetVersionCode(), data.response.data.language);
            webRequestHandler.Post(PROFILE_URL, JsonUtility.ToJson(form), OnRecieveResponse);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// Returns true only when card is non-null and its timer was copied. Any exception while
    /// reading it is logged and gives false.
    /// </summary>
    bool TryTimer()
    {
        try
        {
            if (card != null)
            {
                TimerValue = card.timer;
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return false;        
    }
    /// <summary>
    /// Creates a new Timer for each question and wires it to this screen's handlers. The previous
    /// timer's callbacks were replaced with no-ops in OnTimerFinish, so it no longer drives the UI.
    /// </summary>
    void ResetAndRegisterTimerCallbcaks()
    {
        timer = new Timer(TimerValue);
        timer.OnTimerStart = OnTimerStart;
        timer.OnTimerFinish = OnTimerFinish;
        timer.OnTimerUpdate = OnTimeUpdate;
        timer.OnStopTimerForcefully=OnTimerStopForcefully;
    }
    void RegisterResultEvaluatorCallBacks()
    {
        tournamentResult = new TournamentResult();
        tournamentResult.onEvaluationComplete = OnEvaluationComplete;
    }
    protected override string ScreenName => "TournamentGamePlayScreen";
    public override void Show()
    {
        base.Show();
        DownloadQuetions();
    }
    public override void Hide()
    {
        // Stops Photon callbacks to this screen before the base hide runs.
        PhotonNetwork.RemoveCallbackTarget(this);
        base.Hide();
    }
    void DownloadQuetions()
    {        
        webRequestHandler.Post(QUETIONS_URL, JsonUtility.ToJson(new TournamentQuestionsFormData(FormType.Quetions, card.id , "1", "en")), OnDownloadQuetionRequestProcessed);
    }
    private void OnDownloadQuetionRequestProcessed(string json, bool success)
    {
        // On failure nothing else happens, and the cover stays active.
        if (!success) return;
        InitializeData(json);
    }
    GameObject CoverObject;
    private void InitializeData(string json)
    {
        // Starting at -1 lets the increment in ShowQuestion land on the first question.
        currentQuetion = -1;
        quetionData = JsonUtility.FromJson<QuestionDataCollection>(json);
        questionsList=quetionData.response.data.GetQuestionsList();
        CoverObject.SetActive(false);
        ShowQuestion();        
    }

    void ShowQuestion()
    {
        // The timer starts here, before the question text and buttons are built, so the elapsed
        // time recorded with an answer includes that setup.
        PlayAudio(timersound, true);
        timerText.text = TimerValue.ToString();
        ResetAndRegisterTimerCallbcaks();
        timer.StartTimer();
        currentQuetion++;
        myOptionIndex = -1;
        // Displays a 1-based position; for example, index 2 of 10 questions shows "3/10".
        quetionCounter.text = (currentQuetion + 1) + "/" + questionsList.Count;
        SetQuetion(questionsList[currentQuetion]);
    }

    private void PlayAudio(AudioClip clip, bool loop)
    {        
        audioSource.loop = loop;
        audioSource.clip = clip;        
        audioSource.Play();
    }
    void SetQuetion(QuestionData quetion)
    {
        quetionContainer.DestroyAllChildren();
        SetLanguageSpecificTextOnUI(this.quetion, quetion.question);
        optionButtons.Clear();
        correctOptionIndex = -1;
        // First pass finds the correct index before any button exists, so OnTimerFinish can mark
        // it even if no button is clicked.
        for (int i = 0; i < quetion.options.Count; i++)
        {
            if (quetion.options[i].IsCorrectAnswer)
            {
                correctOptionIndex = i;
            }
        }
        for (int i = 0; i < quetion.options.Count; i++)
        {
            Option option = quetion.options[i];
            GameObject obj = GameObject.Instantiate(optionButtnPrefab, quetionContainer);            
            var btn = obj.GetComponent<Button>();
            optionButtons.Add(btn);
            SetLanguageSpecificTextOnUI(obj.transform.GetChild(0).GetComponent<TextMeshProUGUI>(), option.options);
            // Each closure captures its own option, declared inside the loop. The point is awarded
            // before the answer is evaluated. Removing every listener afterwards means only the
            // first click per question counts.
            btn.onClick.AddListener(() => { 
                if (option.IsCorrectAnswer) { myPlayer.AddScore(1); }
                myOptionIndex = quetion.IndexOfOption(option);
                OnSelectOption(option, myOptionIndex);
                DeRegisterAnswerClick();
            });
        }
    }
    void DeRegisterAnswerClick() {
        optionButtons.ForEach(x => x.onClick.RemoveAllListeners());
    }

    /// <summary>
    /// For any language other than English or Hindi, the text element is left unchanged.
    /// </summary>
    private void SetLanguageSpecificTextOnUI(TextMeshProUGUI textUI, string text){
        if(language == LanguageSelectionScreen.LANGUAGE_ENGLISH){
            textUI.text = text;
        }else if(language == LanguageSelectionScreen.LANGUAGE_HINDI){
            textUI.text = UnicodeToKrutidev.UnicodeToKrutiDev(text);
        }
    } 
    void OnSelectOption(Option option,int index)
    {
        // Elapsed seconds are converted to whole milliseconds; for example, 3.4 s gives 3400.
        Answer answer = new Answer((int)(timer.ElapsedTime*1000), option, index );
        tournamentResult.Evaluate(answer);        
        LockSelectedOption(index);        
    }
    void LockSelectedOption(int index)
    {
            // Looks up the button by child position. This works because the container was emptied
            // and refilled in option order in SetQuetion.
            quetionContainer.GetChild(index).GetComponent<Image>().overrideSprite = lockAnswer;   
    }

    /// <summary>
    /// An index of -1 (no selection, or no correct option) changes no sprite.
    /// </summary>
    private void SetAnswerBg(bool isCorrect,int index)
    {
        Debug.Log("Set Ansewer bg....."+index + "  is COrrect  "+isCorrect);
        if (!isCorrect) {
            myOptionIndex = -1;
        }
        if (index == -1) return;
        quetionContainer.GetChild(index).GetComponent<Image>().overrideSprite = isCorrect ? rightAnswer : wrongAnswer;
    }
    void OnEvaluationComplete(string msg)
    {
    }
    
    void OnTimerStart(float totalTime)
    { }
    /// <summary>
    /// Example with the correct answer at 2. If the player chose 0, index 2 turns right and 0 turns
    /// wrong, myOptionIndex becomes -1, and the wrong sound plays. If the player chose 2, only the
    /// right background is set and the correct sound plays. With no choice, the wrong sound plays.
    /// </summary>
    void OnTimerFinish()
    {
        DeRegisterAnswerClick();
        SetAnswerBg(true,correctOptionIndex);
        if (myOptionIndex != correctOptionIndex) {
            SetAnswerBg(false, myOptionIndex);
        }
        // Waits one second so the revealed answers are visible. With 10 questions, index 9 is the
        // last, and that triggers OnGameComplete instead of the dialog.
        coroutineRunner.StartCoroutine(CallFunctionWithDelay(1, () => {
            if (currentQuetion< questionsList.Count-1)
            {
                dialogController.ShowNextQuetionTimerDialog("");
            }
            else {
                OnGameComplete.Invoke(tournamentResult);
            }
        }));
        if (myOptionIndex == correctOptionIndex) {
            PlayAudio(correctsound, false);
        }
        if (myOptionIndex != correctOptionIndex)
        {
            PlayAudio(wrongsound, false);
        }
        // Replaces the finished timer's callbacks with no-ops so it cannot call back into this
        // screen.
        if (timer != null)
        {
            timer.OnTimerStart = (a) => { };
            timer.OnTimerFinish = () => { };
            timer.OnTimerUpdate = (a, b, c) => { };
            timer.OnStopTimerForcefully = () => { };
        }
        
    }

    void OnTimeUpdate(float remainingTime, float timeElapssed, float totalTime)
    {        
        // Truncates toward zero, so 4.7 seconds remaining shows "4".
        timerText.text = ((int)remainingTime).ToString();
    }
    void OnTimerStopForcefully() {
        
    }

    public void OnTimerDialogHide()
    {
        this.ShowQuestion();
    }

    IEnumerator CallFunctionWithDelay(float delay,UnityAction delayedFunction)
    {        
        yield return new WaitForSeconds(delay);
        delayedFunction();
    }
}
