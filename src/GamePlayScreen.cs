/*
 * Runs one two-player quiz battle over Photon: the master client downloads the question set, shows
 * it locally and forwards the raw JSON to the other player, so both parse the same list. Each
 * question starts a fresh Timer. A click, or a timeout, produces an Answer that is sent to the
 * opponent and given to a ResultEvaluator, and the opponent's Answer arrives through OnEvent. When
 * evaluation completes, the screen colours the options, updates scores, and after short delays
 * either shows the next-question dialog or ends the game. Profile pictures for both players are
 * fetched in parallel with the match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Registers itself as a Photon event target in the constructor and unregisters in Hide, so an
/// instance only receives network answers while it is showing.
/// </summary>
public class GamePlayScreen : Screen, IOnEventCallback {
      public AudioSource audioSource;
      private AudioClip timersound, correctsound, wrongsound;
      public ProfileUI profileUI;
      /// <summary>
      /// Static and filled from outside this class; the opponent-profile coroutine waits until it
      /// is non-null, and Hide clears it back to null for the next match.
      /// </summary>
      public static ProfileData OpponentData;
      private string language;
      private GameObject optionButtnPrefab;
      private TextMeshProUGUI quetion, timerText, quetionCounter;
      private Image quetionImage;
      private QuestionDataCollection quetionData;
      private List<QuestionData> questionsList;
      /// <summary>
      /// Index into questionsList; InitializeData sets it to -1 so the first ShowQuestion
      /// increments it to 0 before reading.
      /// </summary>
      private int currentQuetion;
      private GamePlayer myPlayer;
      private GamePlayer OpponentPlayer;
      private ResultEvaluator resultEvaluator;
      private List<Button> optionButtons = new List<Button>();
      private Transform quetionContainer;
      private Timer timer;
      private DialogController dialogController;

      private readonly string QUETIONS_URL =
          "https://quiz.quizserver.example/dev_quiz/WebServices/BattleQuestion";

      private readonly string RESULT_URL =
          "https://quiz.quizserver.example/dev_quiz/WebServices/BattleResult";

      private readonly string PROFILE_URL =
          "https://quiz.quizserver.example/dev_quiz/WebServices/profile";

      private readonly string PROFILE_OPP_URL =
          "https://quiz.quizserver.example/dev_quiz/WebServices/UserImage";

      /// <summary>
      /// Default of 10 seconds, kept whenever TryTimer finds no card timer.
      /// </summary>
      private int TimerValue = 10;
      /// <summary>
      /// These three indices persist across questions and hold the most recent answer received from
      /// each side.
      /// </summary>
      private int correctOptionIndex;
      private int myOptionIndex;
      private int opponentOptionIndex;
      private Sprite rightAnswer;
      private Sprite wrongAnswer;
      private Sprite lockAnswer;
      /// <summary>
      /// Reassigned by every constructor call, so it points to the most recently created screen.
      /// </summary>
      public static GamePlayScreen Instance;
      private Image battleProfilePic, oppProfile;
      private BattleCard card;
      private readonly LoginResponceData data;
      public Action<GameResult> OnGameComplete = (GameResult a) => { };
      private GameObject CoverObject;
      private bool HasGameEnded;

      /// <summary>
      /// Builds all UI references, starts both profile-picture loads and sets up the evaluator;
      /// question download only starts later, in Show on the master client.
      /// </summary>
      public GamePlayScreen (Transform screenContainer, BattleCard card,
          LoginResponceData data) : base (screenContainer) {

            Instance = this;
            audioSource = screen.transform.Find ("GameAudioSource", true)
                .GetComponent<AudioSource> ();
            timersound = Resources.Load<AudioClip> ("timersound");
            correctsound = Resources.Load<AudioClip> ("correnctsound");
            wrongsound = Resources.Load<AudioClip> ("wrongsound");
            battleProfilePic = screen.transform.Find ("BattleProfilePic", true)
                .GetComponent<Image> ();
            oppProfile = screen.transform.Find ("BattleOpponentProfilePic", true)
                .GetComponent<Image> ();
            language = PlayerPrefs.GetString (LanguageSelectionScreen.LANGUAGE_KEY, LanguageSelectionScreen.LANGUAGE_ENGLISH);
            this.card = card;
            this.data = data;
            var result = TryTimer ();
            Debug.LogError ("Setting timer value result: " + result + ": value of time is " + TimerValue);
            rightAnswer = Resources.Load<Sprite> ("question_right_btn");
            wrongAnswer = Resources.Load<Sprite> ("question_wrong_btn");
            lockAnswer = Resources.Load<Sprite> ("question_lock_btn");
            optionButtnPrefab = Resources.Load ("AnsButton") as GameObject;
            // This changes the font on the loaded prefab itself, so every option button
            // instantiated later inherits the font for the current language.
            optionButtnPrefab.transform
                .GetChild (0)
                .GetComponent<TextMeshProUGUI> ().font = I18n.GetFont ();
            timerText = screen.transform.Find ("Timer", true)
                .GetComponent<TextMeshProUGUI> ();
            quetion = screen.transform.Find ("Quetion", true)
                .GetComponent<TextMeshProUGUI> ();
            quetion.font = I18n.GetFont ();
            quetionImage = screen.transform.Find ("QuetionImage", true)
                .GetComponent<Image> ();
            quetionContainer = screen.transform.Find ("OptionsContainer", true);
            quetionCounter = screen.transform.Find ("QuetionCounter", true)
                .GetComponent<TextMeshProUGUI> ();

            PhotonNetwork.AddCallbackTarget (this);

            myPlayer = new GamePlayer (PhotonNetwork.LocalPlayer,
                screen.transform.Find ("MyPlayerScore", true).GetComponent<TextMeshProUGUI> ()
            );

            // The opponent is the first player in the room whose UserId differs from the local
            // player's.
            OpponentPlayer = new GamePlayer (
                new List<Player> (PhotonNetwork.PlayerList).Find (x =>
                    PhotonNetwork.LocalPlayer.UserId != x.UserId),
                screen.transform.Find ("OpponentScore", true).GetComponent<TextMeshProUGUI> ()
            );

            dialogController = new DialogController (this);
            CoverObject = screen.transform.Find ("Cover").gameObject;
            // The cover stays active until InitializeData has question data to show.
            CoverObject.SetActive (true);
            RegisterResultEvaluatorCallBacks ();
            LoadProfile ();
            // The coroutine is started on the scene object named CoroutineRunner.
            GameObject.Find ("CoroutineRunner")
                .GetComponent<CoroutineRunner> ()
                .StartCoroutine (LoadOpponentProfile ());
      }

      /// <summary>
      /// Prefers the battle card's timer over the tournament card's. Returns false and keeps the
      /// default when both are null. Any exception, for example a null CardData, is logged and also
      /// yields false.
      /// </summary>
      private bool TryTimer () {
            try {
                  if (card.CardData.BattleCardData != null) {
                        TimerValue = card.CardData.BattleCardData.timer;
                        return true;
                  } else if (card.CardData.TournamentCardData != null) {
                        TimerValue = card.CardData.TournamentCardData.timer;
                        return true;
                  }
            } catch (Exception e) {
                  Debug.LogError (e);
            }
            return false;
      }

      /// <summary>
      /// Polls once per frame until OpponentData is set, then downloads the opponent image from its
      /// URL.
      /// </summary>
      IEnumerator LoadOpponentProfile () {
            while (OpponentData == null) {
                  yield return null;
            }
            LoadOpponentProfile (OpponentData.image);
      }

      void LoadProfile () {
            try {
                  var profileData = new ProfilePicData (FormType.Profile, data.response.data.user_id.ToString (),
                      WebRequestHandler.GetVersionCode (), data.response.data.language);

                  webRequestHandler.Post (PROFILE_URL, JsonUtility.ToJson (profileData), OnRecieveResponse);
            } catch (Exception ex) {
                  Console.WriteLine (ex);
            }
      }

      /// <summary>
      /// The response is ignored: the JSON is parsed for an image URL and the download goes ahead
      /// even when success is false, with any parse failure caught and printed.
      /// </summary>
      private void OnRecieveResponse (string json, bool success) {
            try {

                  var url = JsonUtility.FromJson<ProfileResponceData> (json)
                      .response.data.image;
                  webRequestHandler.DownloadImage (url, OnDownloadComplete);
            } catch (Exception ex) {
                  Console.WriteLine (ex);
            }
      }

      public void LoadOpponentProfile (string url) {
            webRequestHandler.DownloadImage (url, sprite => {
                  oppProfile.sprite = sprite;
            });

      }

      void LoadOppProfile () {
            try {
                  var profileData = new ProfilePicData (FormType.Profile, data.response.data.user_id.ToString (),
                      WebRequestHandler.GetVersionCode (), data.response.data.language);

                  webRequestHandler.Post (PROFILE_OPP_URL, JsonUtility.ToJson (profileData), OnRecieveOppResponse);
            } catch (Exception ex) {
                  Console.WriteLine (ex);
            }
      }

      private void OnRecieveOppResponse (string json, bool success) {
            try {
                  Debug.LogError ("Profile response\n" + json);
                  var url = JsonUtility.FromJson<ProfileResponceData> (json)
                      .response.data.image;
                  webRequestHandler.DownloadImage (url, sprite => {
                        Debug.LogError ("Sprite download success");
                        oppProfile.sprite = sprite;
                  });
            } catch (Exception ex) {
                  Console.WriteLine (ex);
            }
      }

      private void OnDownloadComplete (Sprite sprite) {
            battleProfilePic.sprite = sprite;
      }

      private void OnDownloadComplete1 (Sprite sprite) {

      }

      /// <summary>
      /// Creates a new Timer for each question instead of reusing one, so callbacks from a previous
      /// question's timer are not attached to the new one.
      /// </summary>
      private void ResetAndRegisterTimerCallbcaks () {

            timer = new Timer (TimerValue);
            timer.OnTimerStart = OnTimerStart;
            timer.OnTimerFinish = OnTimerFinish;
            timer.OnTimerUpdate = OnTimeUpdate;
            timer.OnStopTimerForcefully = OnTimerStopForcefully;
      }

      private void RegisterResultEvaluatorCallBacks () {

            resultEvaluator = new ResultEvaluator ();
            resultEvaluator.OnMyPlayerWin = OnMyPlayerWinThisQuetion;
            resultEvaluator.OnOpponenePlayerWin = OnOpponetWinThisQuetion;
            resultEvaluator.OnBothWin = OnBothWinThisQuetion;
            resultEvaluator.OnNoOneWin = OnNoOneWinThisQuetion;
            resultEvaluator.OnEvaluationComplete = OnEvaluationComplete;
      }

      protected override string ScreenName => "GamePlayScreen";

      /// <summary>
      /// Only the master client requests questions; the other client waits for them in
      /// HandleCustomData.
      /// </summary>
      public override void Show () {
            base.Show ();
            if (PhotonNetwork.IsMasterClient) {
                  DownloadQuetions ();
            }
      }
      /// <summary>
      /// Clears the shared opponent profile and stops receiving Photon events before hiding.
      /// </summary>
      public override void Hide () {
            OpponentData = null;
            PhotonNetwork.RemoveCallbackTarget (this);
            base.Hide ();
      }

      private void DownloadQuetions () {

            webRequestHandler.Post (QUETIONS_URL,
                JsonUtility.ToJson (new QuestionsFormData (FormType.Quetions,
                    card.CardData.BattleCardData.id, "1", "en")),
                OnDownloadQuetionRequestProcessed);

      }

      /// <summary>
      /// On failure the game ends at once. On success the master shows the questions itself, then
      /// sends the same JSON under event code 1 to the other players reliably.
      /// </summary>
      private void OnDownloadQuetionRequestProcessed (string json, bool success) {
            if (!success) {
                  EndGame ();
                  return;
            }

            InitializeData (json);

            object data = new NetworkQuetionData (json);
            PhotonNetwork.RaiseEvent (1, data, new RaiseEventOptions () { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
      }

      /// <summary>
      /// Resets the question index and hides the cover. Both the master, from the web response, and
      /// the other client, from the network event, take this path.
      /// </summary>
      private void InitializeData (string json) {
            currentQuetion = -1;
            quetionData = JsonUtility.FromJson<QuestionDataCollection> (json);
            questionsList = quetionData.response.data.GetQuestionsList ();
            CoverObject.SetActive (false);
            ShowQuestion ();
      }

      /// <summary>
      /// The timer sound loops until OnTimerFinish stops the audio or another clip replaces it.
      /// Example with 5 questions: on the first call the index goes from -1 to 0 and the counter
      /// reads "1/5".
      /// </summary>
      private void ShowQuestion () {
            PlayAudio (timersound, true);
            timerText.text = TimerValue.ToString ();
            ResetAndRegisterTimerCallbcaks ();
            timer.StartTimer ();
            currentQuetion++;
            quetionCounter.text = (currentQuetion + 1) + "/" + questionsList.Count;
            SetQuetion (questionsList[currentQuetion]);
      }

      private void PlayAudio (AudioClip clip, bool loop) {

            audioSource.loop = loop;
            audioSource.clip = clip;
            audioSource.Play ();
      }

      /// <summary>
      /// Rebuilds the option buttons for one question. If several options are marked correct, the
      /// last one wins, and if none is marked the index stays 0.
      /// </summary>
      private void SetQuetion (QuestionData quetion) {

            quetionContainer.DestroyAllChildren ();
            SetLanguageSpecificTextOnUI (this.quetion, quetion.question);
            optionButtons.Clear ();

            correctOptionIndex = 0;
            for (int i = 0; i < quetion.options.Count; i++) {
                  if (quetion.options[i].IsCorrectAnswer)
                        correctOptionIndex = i;
            }

            for (int i = 0; i < quetion.options.Count; i++) {
                  var option = quetion.options[i];
                  var prefab = UnityEngine.Object.Instantiate (optionButtnPrefab, quetionContainer);
                  var optionButton = prefab.GetComponent<Button> ();
                  optionButtons.Add (optionButton);
                  SetLanguageSpecificTextOnUI (prefab.transform
                      .GetChild (0)
                      .GetComponent<TextMeshProUGUI> (), option.options);
                  // Each listener records the clicked index, submits the answer and then removes
                  // the listeners from all buttons, so only one answer per question can be sent.
                  optionButton.onClick.AddListener (() => {
                        myOptionIndex = quetion.IndexOfOption (option);
                        OnSelectOption (option, myOptionIndex);
                        DeRegisterAnswerClick ();
                  });
            }
      }

      private void DeRegisterAnswerClick () {
            optionButtons.ForEach (x => x.onClick.RemoveAllListeners ());
      }

      /// <summary>
      /// English text is shown unchanged and Hindi is converted with UnicodeToKrutiDev. For any
      /// other language value the label keeps its previous text.
      /// </summary>
      private void SetLanguageSpecificTextOnUI (TextMeshProUGUI textUI,
          string text) {
            if (language == LanguageSelectionScreen.LANGUAGE_ENGLISH) {
                  textUI.text = text;
            } else if (language == LanguageSelectionScreen.LANGUAGE_HINDI) {
                  textUI.text =
                      UnicodeToKrutidev.UnicodeToKrutiDev (text);
            }
      }

      /// <summary>
      /// Elapsed time is sent in whole milliseconds with truncation, e.g. 2.3456 s becomes 2345.
      /// The answer goes to the opponent first, then to the local evaluator, and finally the chosen
      /// button shows the lock sprite.
      /// </summary>
      private void OnSelectOption (Option option, int index) {
            var answer = new Answer ((int) (timer.ElapsedTime * 1000), option, index);
            timer.StopTimerForcefully ();
            PhotonNetwork.RaiseEvent (1, answer, new RaiseEventOptions () { Receivers = ReceiverGroup.Others }, SendOptions.SendReliable);
            resultEvaluator.SetMyAnswer (answer);
            resultEvaluator.Evaluate ();
            LockSelectedOption (index);
      }

      /// <summary>
      /// Relies on the container's child order matching the option order built in SetQuetion.
      /// </summary>
      private void LockSelectedOption (int index) {
            quetionContainer.GetChild (index)
                .GetComponent<Image> ()
                .overrideSprite = lockAnswer;
      }

      private void SetAnswerBg (bool isCorrect, int index) {
            quetionContainer.GetChild (index)
                .GetComponent<Image> ()
                .overrideSprite =
                isCorrect ? rightAnswer : wrongAnswer;
      }

      /// <summary>
      /// Event code 1 carries both question data and answers; HandleCustomData tells them apart by
      /// CustomDataCode.
      /// </summary>
      public void OnEvent (EventData photonEvent) {
            if (photonEvent.Code == 1) {
                  var customeData = (CustomNetwrokData) photonEvent.CustomData;
                  HandleCustomData (customeData);
            }
      }

      private void HandleCustomData (CustomNetwrokData customeData) {
            switch ((CustomDataCode) customeData.CustomDataCode) {
                  case CustomDataCode.QuetionData:
                        var data = (NetworkQuetionData) customeData;
                        InitializeData (data.Json);
                        break;
                  // An opponent's answer is evaluated as soon as it arrives, and its button shows
                  // the lock sprite on this screen too.
                  case CustomDataCode.Answer:
                        var answer = (Answer) customeData;
                        resultEvaluator.SetOpponentAnswer (answer);
                        resultEvaluator.Evaluate ();
                        opponentOptionIndex = answer.Index;
                        LockSelectedOption (answer.Index);
                        break;
            }
      }

      private void OnMyPlayerWinThisQuetion (Answer myAns) {
            Debug.LogError ("OnMyPlayerWin");
            myPlayer.AddScore (myAns.Score);
      }

      private void OnOpponetWinThisQuetion (Answer opponentAns) {
            Debug.LogError ("OnOpponentWin");
            OpponentPlayer.AddScore (opponentAns.Score);
      }

      /// <summary>
      /// Both players get their own Answer's Score when both are judged winners of the question.
      /// </summary>
      private void OnBothWinThisQuetion (Answer myAns, Answer opponentAns) {
            Debug.LogError ("OnBothWin");
            myPlayer.AddScore (myAns.Score);
            OpponentPlayer.AddScore (opponentAns.Score);
      }

      private void OnNoOneWinThisQuetion (Answer myAns, Answer opponentAns) {
            Debug.LogError ("OnNoneWin");
            //Do Nothing
      }

      /// <summary>
      /// Waits one second, then marks the correct option green and colours each player's pick,
      /// adding 1 point per correct pick. After a further second it shows the next-question dialog
      /// with msg, or ends the game after the last question. With 5 questions, index 4 fails the
      /// check 4 &lt; 4 and leads to EndGame.
      /// </summary>
      private void OnEvaluationComplete (string msg) {
            coroutineRunner.StartCoroutine (
                CallFunctionWithDelay (1f, () => {

                      SetAnswerBg (true, correctOptionIndex);
                      // Only the local player's pick plays a sound; the opponent's pick is only
                      // coloured.
                      if (myOptionIndex == correctOptionIndex) {
                            PlayAudio (correctsound, false);
                            SetAnswerBg (true, myOptionIndex);
                            myPlayer.AddScore (1);
                      } else if (myOptionIndex != correctOptionIndex) {
                            PlayAudio (wrongsound, false);
                            SetAnswerBg (false, myOptionIndex);
                      }

                      if (opponentOptionIndex == correctOptionIndex) {
                            OpponentPlayer.AddScore (1);
                            SetAnswerBg (true, opponentOptionIndex);
                      }

                      if (opponentOptionIndex != correctOptionIndex) {
                            SetAnswerBg (false, opponentOptionIndex);
                      }

                      coroutineRunner.StartCoroutine (
                          CallFunctionWithDelay (1f, () => {
                                if (currentQuetion < questionsList.Count - 1) {
                                      dialogController.ShowNextQuetionTimerDialog (msg);
                                } else {
                                      EndGame ();
                                }

                          })
                      );
                }));

      }

      /// <summary>
      /// The HasGameEnded flag ensures the result is reported, posted and the room left only once,
      /// even if both the download failure path and the final question reach this.
      /// </summary>
      public void EndGame () {
          if(!HasGameEnded){
            HasGameEnded = true;
            OnGameComplete.Invoke (new GameResult (myPlayer.Score, battleProfilePic.sprite, data.response.data.full_name,
                OpponentPlayer.Score, oppProfile.sprite, OpponentData.name));
            SendGameResult ();
            lobbyManager.LeaveRoom ();
          }
      }

      /// <summary>
      /// Runs the action once after the delay on whichever coroutine runner started it.
      /// </summary>
      private IEnumerator CallFunctionWithDelay (float delay,
          UnityAction delayedFunction) {
            yield return new WaitForSeconds (delay);
            delayedFunction.Invoke ();
      }

      /// <summary>
      /// Posts the local score against the battle card id together with the Photon room name.
      /// </summary>
      private void SendGameResult () {

            webRequestHandler.Post (RESULT_URL,
                JsonUtility.ToJson (
                    new ResultFormData (FormType.Result,
                        card.CardData.BattleCardData.id,
                        data.response.data.user_id.ToString (),
                        myPlayer.Score, 1, PhotonNetwork.CurrentRoom.Name)),
                OnResultReuquestProcessed);

      }

      private void OnResultReuquestProcessed (string json, bool success) {
            //Do Nothing
      }

      private void OnTimerStart (float totalTime) {
            //Do Nothing
      }

      /// <summary>
      /// On timeout the countdown sound stops and the first option not marked correct is submitted
      /// for the local player, so running out of time is evaluated like a wrong answer.
      /// </summary>
      private void OnTimerFinish () {
            audioSource.loop = false;
            audioSource.Stop ();
            var question = questionsList[currentQuetion];
            for (int i = 0; i < question.options.Count; i++) {
                  var option = question.options[i];
                  if (!option.IsCorrectAnswer) {
                        myOptionIndex = i;
                        OnSelectOption (option, myOptionIndex);
                        DeRegisterAnswerClick ();
                        break;
                  }
            }
      }

      /// <summary>
      /// The display truncates, so 9.7 seconds remaining shows as "9".
      /// </summary>
      private void OnTimeUpdate (float remainingTime, float timeElapssed,
          float totalTime) {
            timerText.text = ((int) remainingTime).ToString ();
      }

      private void OnTimerStopForcefully () {
            //Do Nothing
      }

      /// <summary>
      /// Called when the next-question dialog closes and advances to the next question.
      /// </summary>
      public void OnTimerDialogHide () {
            ShowQuestion ();
      }
}
/// <summary>
/// Holds the final scores, names and sprites handed to OnGameComplete.
/// </summary>
public class GameResult {
      public GameResult (int myScore, Sprite mySprite, string myName, int opponentScore, Sprite opponentSprite, string opponentName) {
            this.MyScore = myScore;
            this.OpponentScore = opponentScore;
            this.MySprite = mySprite;
            this.OpponentSprite = opponentSprite;
            this.MyName = myName;
            this.OpponentName = opponentName;
      }

      public string MyName { get; }
      public string OpponentName { get; }
      public Sprite MySprite { get; }
      public Sprite OpponentSprite { get; }
      public int MyScore { get; }
      public int OpponentScore { get; }

      /// <summary>
      /// Compares the two scores only; equal scores, such as 3 and 3, give "Draw".
      /// </summary>
      public string GetMessage () {
            if (MyScore > OpponentScore)
                  return "You Win";
            if (MyScore < OpponentScore)
                  return "You Lose";
            return "Draw";
      }
}
