/*
 * Battle mode screen whose cards are built from the BattleCard prefab in Resources.
 */
using UnityEngine;

public class BattleScreen : GameModeScreen
{
    private const string CARD_PATH = "BattleCard";
    protected override void LoadUI()
    {
        cardPrefab = Resources.Load(CARD_PATH) as GameObject;
    }

    public override void UpdateScreen(ScreenData data)
    {
        base.UpdateScreen(data);
    }

}
