/// <summary>
/// Holds either a battle or a tournament card's data, depending on which constructor was used; the
/// other property stays null.
/// </summary>
public class CardData
{
    private BattleCardData battleCardData;
    private TournamentCardData tournamentCardData;

    public TournamentCardData TournamentCardData => tournamentCardData;
    public BattleCardData BattleCardData => battleCardData;

    public CardData(BattleCardData battleCardData)
    {
        this.battleCardData = battleCardData;
    }

    public CardData(TournamentCardData tournamentCardData)
    {
        this.tournamentCardData = tournamentCardData;
    }
}
