/*
 * Fills one quiz list card's labels from a MyQuizData record, showing the type in two of its
 * labels.
 */
using TMPro;
using UnityEngine;

public class MyQuizCardScript : MonoBehaviour
{
    public TextMeshProUGUI tournamentBattleText;
    public TextMeshProUGUI QuizNameText;
    public TextMeshProUGUI EndTimeText;
    public TextMeshProUGUI WinningAmount;
    public TextMeshProUGUI gameType;
    public TextMeshProUGUI rank;

    public void SetData(MyQuizData data)
    {
        tournamentBattleText.text = data.type;
        QuizNameText.text = data.name;
        EndTimeText.text = data.datetime.ToString();
        // Winning amount and rank are appended to the label's current text instead of replacing
        // it.
        WinningAmount.text += data.winning_amount;
        gameType.text = data.type;
        rank.text += data.rank;
    }
}
