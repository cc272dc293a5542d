/*
 * Base for game mode cards. Awake finds the named child labels, the picture and the optional entry
 * fee and prize list buttons, and Start hooks up those buttons. Clicks reach listeners through
 * three Action fields that receive the card. Subclasses fill the labels in UpdateData and call
 * SetPicture, which downloads the image through the scene's WebRequestHandler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class Card : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI cardName;
    [SerializeField] protected TextMeshProUGUI livePlayers;
    [SerializeField] protected TextMeshProUGUI endtime;
    [SerializeField] protected TextMeshProUGUI entryFee;
    [SerializeField] protected TextMeshProUGUI winAmount;
    [SerializeField] protected TextMeshProUGUI totalPlayersOnline;
    [SerializeField] protected Image profilePicture;
    /// <summary>
    /// Static, so all cards share one dialogue, created by whichever card's Awake runs first.
    /// </summary>
    private static GenricDialogue dialog;

    public Button entryFreeBtn;
    public Button prizeList;

    /// <summary>
    /// Each action starts as an empty lambda, so a click with no subscriber invokes it without a
    /// null check.
    /// </summary>
    public System.Action<Card> OnClick = new System.Action<Card>((Card a) => { });
    public System.Action<Card> OnClickEntryFee = new System.Action<Card>((Card a) => { });
    public System.Action<Card> OnClickPrizeList = new System.Action<Card>((Card a) => { });

    public CardData CardData => data;

    protected CardData data;
    private WebRequestHandler quizWebRequestHandler;

    public abstract void UpdateData(CardData data);
    protected virtual void Awake()
    {
        // The card body needs a Button on the same object, and OnClick receives this card.
        gameObject.GetComponent<Button>().onClick.AddListener(() => { OnClick(this); });
        quizWebRequestHandler = GameObject.Find("WebRequestHandler").GetComponent<WebRequestHandler>();

        cardName = transform.Find("Name", true).GetComponent<TextMeshProUGUI>();
        livePlayers = transform.Find("PlayerCounter", true).GetComponent<TextMeshProUGUI>();
        endtime = transform.Find("EndTime", true).GetComponent<TextMeshProUGUI>();
        entryFee = transform.Find("EntryAmount", true).GetComponent<TextMeshProUGUI>();
        winAmount = transform.Find("WinAmount", true).GetComponent<TextMeshProUGUI>();
        // Same child as livePlayers, so both fields point to one label.
        totalPlayersOnline = transform.Find("PlayerCounter", true).GetComponent<TextMeshProUGUI>();
        profilePicture = transform.Find("CardImage", true).GetComponent<Image>();

        if(transform.Find("EntryFreeBtn", true)!=null)
        {
            entryFreeBtn = transform.Find("EntryFreeBtn", true).GetComponent<Button>();
        }

        if (transform.Find("PrizeList", true) != null)
        {
            prizeList = transform.Find("PrizeList", true).GetComponent<Button>();
        }

        if (dialog == null)
        {
            dialog = new GenricDialogue(GameObject.Find("DialogueContainer").transform);
        }
    }

    void Start()
    {
        // Start runs after Awake, so the buttons found there are already set; the lookup repeats
        // only to skip cards that lack them.
        if (transform.Find("EntryFreeBtn", true)!=null)
        {
            Debug.Log("Entery fee button is null "+entryFreeBtn);
            entryFreeBtn.onClick.AddListener(() =>
            {
                // Reads the field at click time, so it passes whatever the latest UpdateData
                // stored.
                OnclickEntryButton(data);
            });
        }
        if (transform.Find("PrizeList", true) != null)
        {
            prizeList.onClick.AddListener(() =>
            {
                OnclickPrizeListButton(data);
            });
        }
    }

    public virtual void OnclickEntryButton(CardData data)
    {
        OnClickEntryFee(this);
    }

    public virtual void OnclickPrizeListButton(CardData data)
    {
        OnClickPrizeList(this);
    }

    protected virtual void SetPicture(string url)
    {
        quizWebRequestHandler = GameObject.Find("WebRequestHandler").GetComponent<WebRequestHandler>();
        quizWebRequestHandler.DownloadImage(url, (sprite) =>
        {
            // Assigned in the download callback, so the card keeps its old picture until the image
            // arrives.
            profilePicture.sprite = sprite;
        });
    }
}
