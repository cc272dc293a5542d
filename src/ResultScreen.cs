/*
 * Fills a match result panel from a GameResult and runs a countdown shown as text. The constructor
 * finds each UI element under the screen and fills it in. The higher scorer goes in the MyPlayer
 * panel, and the local player goes there on a tie. It hides the crown and rank labels on a draw,
 * then starts the timer. After that, control returns to the owner through the Cancle button or the
 * timer finishing, which raise Cancle or TimeComplete, and StopTimer lets the owner end the
 * countdown early.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreen : Screen
{
    /// <summary>
    /// Both callbacks start as no-op lambdas, so they can be invoked even when no handler has been
    /// assigned.
    /// </summary>
    public System.Action Cancle = () => { };
    public System.Action TimeComplete = () => { };
    private Image myImage;
    private TextMeshProUGUI myName;
    private TextMeshProUGUI myScore;
    private TextMeshProUGUI myAmount;
    private Image opponentImage;
    private TextMeshProUGUI opponentName;
    private TextMeshProUGUI opponentScore;
    private TextMeshProUGUI opponentAmount;
    TextMeshProUGUI title;
    TextMeshProUGUI startingNextGameText;
    Button cancle;
    GameResult GameResult;
    Timer timer;
    GameObject Crown;
    GameObject MyPlayerRankTextResult;
    GameObject OpponentPlayerRankTextResult;



    public ResultScreen(Transform screenContainer, GameResult result) : base(screenContainer)
    {
        GameResult = result;

        GameObject Processing = screen.transform.Find("Processing", true).gameObject;

        // Keeps the Processing object rotating about Z in a repeating loop for as long as it stays
        // active.
        iTween.RotateBy(Processing, iTween.Hash("amount", new Vector3(0, 0, -1), "looptype", iTween.LoopType.loop));


        title = screen.transform.Find("WinLoseText", true).GetComponent<TextMeshProUGUI>();

        Crown = screen.transform.Find("CrownIcon", true).gameObject;
        MyPlayerRankTextResult = screen.transform.Find("MyPlayerRankTextResult", true).gameObject;
        OpponentPlayerRankTextResult = screen.transform.Find("OpponentPlayerRankTextResult", true).gameObject;


        Transform MyPlayerPanel = screen.transform.Find("MyPlayer", true);

        myImage = MyPlayerPanel.Find("Picture", true).GetComponent<Image>();
        myName = MyPlayerPanel.Find("PlayerName", true).GetComponent<TextMeshProUGUI>();
        myScore = MyPlayerPanel.Find("Score", true).GetComponent<TextMeshProUGUI>();
        myAmount = MyPlayerPanel.Find("WinAmount", true).GetComponent<TextMeshProUGUI>();

        Transform OpponentPlayerPanel = screen.transform.Find("Opponent", true);

        opponentImage = OpponentPlayerPanel.Find("Picture", true).GetComponent<Image>();
        opponentName = OpponentPlayerPanel.Find("PlayerName", true).GetComponent<TextMeshProUGUI>();
        opponentScore = OpponentPlayerPanel.Find("Score", true).GetComponent<TextMeshProUGUI>();
        opponentAmount = OpponentPlayerPanel.Find("WinAmount", true).GetComponent<TextMeshProUGUI>();

        startingNextGameText = screen.transform.Find("StartingBattleText", true).GetComponent<TextMeshProUGUI>();

        cancle = screen.transform.Find("Cancle", true).GetComponent<Button>();

        // The lambda reads the Cancle field at click time, so a handler assigned after
        // construction is still the one that gets called.
        cancle.onClick.AddListener(() =>
        {
            Cancle();
        });

        title.text = result.GetMessage();

        // The MyPlayer panel holds the winner, not always the local player: with 5 against 3 the
        // local player is shown there, with 3 against 5 the sides swap, and a tie counts as the
        // first case.
        if (result.MyScore > result.OpponentScore || result.MyScore == result.OpponentScore)
        {
            myImage.sprite = result.MySprite;
            myName.text = result.MyName;
            myScore.text = "Score: " + result.MyScore;

            opponentImage.sprite = result.OpponentSprite;
            opponentName.text = result.OpponentName;
            opponentScore.text = "Score: " + result.OpponentScore;

        }
        else
        {

            myImage.sprite = result.OpponentSprite;
            myName.text = result.OpponentName;
            myScore.text = "Score: " + result.OpponentScore;

            opponentImage.sprite = result.MySprite;
            opponentName.text = result.MyName;
            opponentScore.text = "Score: " + result.MyScore;

        }

        // A tie has no winner to mark, so the crown and both rank labels are hidden, and otherwise
        // they are shown.
        bool isDraw = result.MyScore == result.OpponentScore;
        Crown.SetActive(!isDraw);
        MyPlayerRankTextResult.SetActive(!isDraw);
        OpponentPlayerRankTextResult.SetActive(!isDraw);

        // Callbacks are wired before StartTimer, so any callback it raises already has its
        // handler.
        timer = new Timer(10);
        timer.OnTimerStart = OnTimerStart;
        timer.OnTimerUpdate = OnUpdateTimer;
        timer.OnTimerFinish = OnTimerComplete;

        timer.StartTimer();
    }

    /// <summary>
    /// Lets the owner halt the countdown before it runs out, using the timer's forceful stop.
    /// </summary>
    public void StopTimer()
    {
        if (timer != null)
        {
            timer.StopTimerForcefully();
        }
    }



    protected override string ScreenName => "ResultScreen";

    private void OnTimerStart(float time)
    {
        // Rounds up so the label never reads zero while time remains: 9.4 and 10 seconds left both
        // show "10 seconds".
        startingNextGameText.text = "Starting new game in " + (int)System.Math.Ceiling(time) + " seconds.";
    }
    /// <summary>
    /// Uses the same ceiling rounding as the start label, so with 0.2 seconds left the text reads 1
    /// and not 0.
    /// </summary>
    public void OnUpdateTimer(float remainingTime, float timeElapssed, float totalTime)
    {
        startingNextGameText.text = "Starting new game in " + (int)System.Math.Ceiling(remainingTime) + " seconds.";

    }

    /// <summary>
    /// Passes the end of the countdown on to whatever handler is assigned to TimeComplete.
    /// </summary>
    private void OnTimerComplete()
    {
        TimeComplete();
    }
}
