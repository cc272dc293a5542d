/*
 * Turns a parsed battle list response into screen data. Each battle becomes a CardData in the
 * inherited card list, in response order, and the total win amount is fixed.
 */
using System.Collections.Generic;

public class BattleScreenData : ScreenData
{
    public override string ScreenName => "Battle GameModeScreen";
    public override string SelectText => "Select the battle";

    public BattleScreenData(FronJsonToBattleScreenData fromJsonToBattleScreenData)
    {
        totalWinAmount = 100000;
        PopulateCardList(fromJsonToBattleScreenData.response.data);
    }

    private void PopulateCardList(List<BattleCardData> data)
    {
        foreach (BattleCardData battleCardData in data)
        {
            CardData cardData = new CardData(battleCardData);
            cards.Add(cardData);
        }
    }
}
