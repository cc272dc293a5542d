/*
 * Shows one battle on a card. Awake runs the base lookups and then finds the question count label
 * and the background image. UpdateData fills every label from the battle data and starts loading
 * the battle's picture.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattleCard : Card
{
    [SerializeField] private TextMeshProUGUI noOfQuestions;
    [SerializeField] private Image type;
    [SerializeField]private Sprite freeSprite;
    [SerializeField]private Sprite paidSprite;

    protected override void Awake()
    {
        base.Awake();
        noOfQuestions = transform.Find("NoOfQuestions", true).GetComponent<TextMeshProUGUI>();
        type = transform.Find("BG", true).GetComponent<Image>();
    }

    public override void UpdateData(CardData data)
    {
        // Stored so the entry fee and prize list buttons, wired in the base class, pass the
        // current data.
        this.data = data;

        livePlayers.text = data.BattleCardData.players.ToString();
        cardName.text = data.BattleCardData.name;
        endtime.text = data.BattleCardData.battle_end_time;
        entryFee.text = "Rs." + data.BattleCardData.entry_fee;
        winAmount.text = "Rs." + data.BattleCardData.winning_amount;
        // Same value as livePlayers, since the base class points both fields at one child.
        totalPlayersOnline.text = data.BattleCardData.players.ToString();
        noOfQuestions.text = data.BattleCardData.number_of_questions.ToString();

        // A type other than Free or Paid leaves the background sprite as it was.
        if(data.BattleCardData.type == "Free")
        {
            type.overrideSprite = freeSprite;
        }
        else if(data.BattleCardData.type == "Paid")
        {
            type.overrideSprite = paidSprite;
        }


        SetPicture( data.BattleCardData.image);
    }
}
