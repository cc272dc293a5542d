using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for dialogs: finds its GameObject by DialogName under the dialog container and hides it
/// when its "Hide" button is clicked.
/// </summary>
public abstract class Dialog
{
    public System.Action OnDialogHide = () => { };

    protected GameObject dialog;
    protected Button hideDialog;

    /// <summary>
    /// Runs before the derived constructor, so DialogName must be a constant. The dialog object
    /// must hold a child named "Hide" with a Button.
    /// </summary>
    public Dialog(Transform dialogContainer)
    {
        dialog = dialogContainer.Find(DialogName, true).gameObject;
        hideDialog = dialog.transform.Find("Hide", true).GetComponent<Button>();
    }

    protected abstract string DialogName { get; }

    protected virtual string Message => "";

    public bool IsVisible => dialog.activeSelf;

    /// <summary>
    /// Only shows the dialog; derived dialogs write their own texts before calling it. Several
    /// Dialog instances can share one object, so each listens to the button only while it shows.
    /// </summary>
    public virtual void Show(string msg)
    {
        dialog.SetActive(true);
        hideDialog.onClick.RemoveListener(Hide);
        hideDialog.onClick.AddListener(Hide);
    }

    public void Hide()
    {
        hideDialog.onClick.RemoveListener(Hide);
        dialog.SetActive(false);
        OnDialogHide();
    }
}
