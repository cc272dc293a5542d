/*
 * Serializable holder for one battle card's public fields; battle_end_time is kept as an unparsed
 * string.
 */
using UnityEngine;

[System.Serializable]
public class BattleCardData
{
    public int id;
    public string name;
    public string type;
    public string image;
    public int players;
    public int number_of_questions;
    public int winning_amount;
    public int entry_fee;
    public string battle_end_time;
    public int timer;
}
