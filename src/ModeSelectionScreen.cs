/*
 * Shows the battle or tournament choice and forwards each button press to a public Action.
 * Listeners are added as lambdas in Show and cleared with RemoveAllListeners in Hide, so
 * alternating Show and Hide keeps a single listener per button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModeSelectionScreen : Screen {
    private readonly Button battleBtn;
    private readonly Button tournamentBtn;
   
    public Action OnClickBattle = () => { };
    public Action OnClickTournament = () => { };

    public ModeSelectionScreen(Transform screenContainer) : base(screenContainer) {
        battleBtn = screen.transform.Find("BattleButton", true).GetComponent<Button>();
        tournamentBtn = screen.transform.Find("TournamentButton", true).GetComponent<Button>();
    }

    public override void Show() {
        // Lambdas are not kept in a field, so they cannot be removed one by one; Hide clears every
        // listener on both buttons instead.
        battleBtn.onClick.AddListener(() => { OnClickBattle.Invoke(); });
        tournamentBtn.onClick.AddListener(() => { OnClickTournament.Invoke(); });
        base.Show();
    }

    protected override string ScreenName => "ModeSelectionScreen";

    public override void Hide()
    {
        battleBtn.onClick.RemoveAllListeners();
        tournamentBtn.onClick.RemoveAllListeners();
        base.Hide();
    }
}
