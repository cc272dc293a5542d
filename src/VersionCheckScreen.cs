/*
 * Checks the installed version against the server's version as soon as the screen is built. The
 * screen then either shows the OldVersion panel or passes control on through onClickNext. Any
 * failed request also passes control on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

public class VersionCheckScreen : Screen
{
    readonly string VER_URL = "https://quiz.example/dev_quiz/WebServices/getUpdatedVersion";
    /// <summary>
    /// Starts as a no-op, so a result that arrives before a caller assigns it is dropped.
    /// </summary>
    public Action onClickNext = () => { };

    public VersionCheckScreen(Transform screenContainer) : base(screenContainer)
    {

        Button DownloadButton = screen.transform.Find("DownloadButton", true).GetComponent<Button>();

        // The request is sent during construction, so its callback may run before the caller sets
        // onClickNext.
        VersionCheck();

        DownloadButton.onClick.AddListener(() =>
        {
            OnClickDownload();
        });
    }

    void OnClickDownload()
    {
        Application.OpenURL("https://quiz.example/");
    }

    public override void Hide()
    {
        base.Hide();
    }

    void VersionCheck()
    {
        webRequestHandler.Get(VER_URL, OnVersionCheckRequestProcessed);
    }

    void OnVersionCheckRequestProcessed(string json, bool success)
    {
        Debug.Log(json);
        // A failed version request does not block the user; the flow goes on as if the app were
        // current.
        if (!success)
        {
            onClickNext();
            return;
        }
        string version_code = JSON.Parse(json)["response"]["data"]["version_code"];

        Debug.Log("App Ver: " + int.Parse(Application.version) + "Server Ver: " + int.Parse(version_code));

        // Both values must be plain integer strings, or int.Parse throws. For example, app "5" and
        // server "7" give 5 < 7, so the OldVersion panel is shown and onClickNext is not called.
        if (int.Parse(Application.version) < int.Parse(version_code))
        {
            screen.transform.Find("OldVersion", true).gameObject.SetActive(true);
        }
        else
        {
            onClickNext();
        }

    }

    protected override string ScreenName { get { return "VersionCheckScreen"; } }
}
