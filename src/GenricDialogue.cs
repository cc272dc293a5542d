using TMPro;
using UnityEngine;

/// <summary>
/// The plain message dialog: shows a message until its "Hide" button is clicked.
/// </summary>
public class GenricDialogue : Dialog
{
    private TextMeshProUGUI message;

    public GenricDialogue(Transform dialogContainer) : base(dialogContainer)
    {
        message = dialog.transform.Find("Message", true).GetComponent<TextMeshProUGUI>();
    }

    protected override string DialogName => "GenricDialogue";

    public override void Show(string msg)
    {
        message.text = msg;
        base.Show(msg);
    }
}
