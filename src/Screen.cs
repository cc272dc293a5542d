/*
 * Base for UI screens: each subclass names a child of the screen container through ScreenName, and
 * the constructor finds that object along with the shared scene services. If the screen has a
 * HomeButton, it also binds the five footer buttons and highlights the one matching this screen.
 * Show activates the object and adds click listeners, and Hide deactivates it and removes them.
 * Each back or footer click raises the matching public Action, and footer clicks then reset the
 * highlight to this screen's own button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class Screen
{
    /// <summary>
    /// Every event starts as a no-op, so the click handlers can invoke it without a null check.
    /// </summary>
    public System.Action OnScreenShow = () => { };
    public System.Action OnScreenHide = () => { };

    public System.Action OnClickBackButton = () => { };
    public System.Action OnClickHomeButton = () => { };
    public System.Action OnClickMyQuizButton = () => { };
    public System.Action OnClickLeaderboardButton = () => { };
    public System.Action OnClickReferButton = () => { };
    public System.Action OnClickMenuButton = () => { };
    public System.Action OnClickProfile = () => { };
    protected GameObject screen;
    protected Button home;
    protected Button myQuiz;
    protected Button leaderboard;
    protected Button refer;
    protected Button menu;

    private FooterButton footerHome;
    private FooterButton footerMyQuiz;
    private FooterButton footerLeaderboard;
    private FooterButton footerRefer;
    private FooterButton footerMenu;

    private Button backButton;

    protected WebRequestHandler webRequestHandler;
    protected NetwrokLobbyManager lobbyManager;
    protected CoroutineRunner coroutineRunner;



    private Transform homeObject;


    /// <summary>
    /// Services are looked up by exact object name; GameObject.Find returns null when no object has
    /// that name, and GetComponent on it would then throw.
    /// </summary>
    public Screen(Transform screenContainer)
    {
        coroutineRunner = Object.FindObjectOfType<CoroutineRunner>();
        webRequestHandler = GameObject.Find("WebRequestHandler").GetComponent<WebRequestHandler>();
        lobbyManager = GameObject.Find("LobbyManager").GetComponent<NetwrokLobbyManager>();

        // ScreenName is read here from the base constructor, so the subclass override runs before
        // the subclass constructor body and must not depend on state set there.
        screen = screenContainer.Find(ScreenName).gameObject;

        Transform backObject = screen.transform.Find("Back", true);

        if (backObject)
        {
            backButton = backObject.GetComponent<Button>();
        }

        homeObject = screen.transform.Find("HomeButton", true);

        // Only a screen with a HomeButton gets a footer; when it has one, all five buttons must be
        // present, or the GetComponent calls below fail.
        if (homeObject != null)
        {
            home = screen.transform.Find("HomeButton", true).GetComponent<Button>();
            myQuiz = screen.transform.Find("MyQuiz", true).GetComponent<Button>();
            leaderboard = screen.transform.Find("LeaderBoard", true).GetComponent<Button>();
            refer = screen.transform.Find("Share", true).GetComponent<Button>();
            menu = screen.transform.Find("Menu", true).GetComponent<Button>();

            footerHome = home.GetComponent<FooterButton>();
            footerMyQuiz = myQuiz.GetComponent<FooterButton>();
            footerLeaderboard = leaderboard.GetComponent<FooterButton>();
            footerRefer = refer.GetComponent<FooterButton>();
            footerMenu = menu.GetComponent<FooterButton>();

            DeactivateAllFooterButtons();
            ActivateFooterButtonForThisClass();
        }
    }

    // This property should be implemented by the derived classes to return their specific name.
    protected abstract string ScreenName { get; }

    private void OnclickBack()
    {
        OnClickBackButton();
    }

    /// <summary>
    /// After raising the event, the highlight returns to this screen's own footer button rather
    /// than the clicked one: on HomeScreen, clicking MyQuiz still leaves Home lit.
    /// </summary>
    private void OnclickHome()
    {
        OnClickHomeButton();
        DeactivateAllFooterButtons();
        ActivateFooterButtonForThisClass();
    }
    private void OnclickMyQuiz()
    {
        OnClickMyQuizButton();
        DeactivateAllFooterButtons();
        ActivateFooterButtonForThisClass();
    }
    private void OnclickLeaderboard()
    {
        OnClickLeaderboardButton();
        DeactivateAllFooterButtons();
        ActivateFooterButtonForThisClass();
    }

    private void OnclickMenu()
    {
        OnClickMenuButton();
        DeactivateAllFooterButtons();
        ActivateFooterButtonForThisClass();
    }

    private void OnclickRefer()
    {
        OnClickReferButton();
        DeactivateAllFooterButtons();
        ActivateFooterButtonForThisClass();
    }

    /// <summary>
    /// Listeners are added every time the screen is shown, so calling Show twice without Hide in
    /// between registers each handler twice.
    /// </summary>
    public virtual void Show()
    {
        screen.SetActive(true);
        OnScreenShow();
        AddListeners();
    }

    public virtual void Hide()
    {
        screen.SetActive(false);
        OnScreenHide();
        RemoveAllListners();
    }

    /// <summary>
    /// Moving the screen to last sibling makes Unity UI draw it after its siblings, so it appears
    /// above them.
    /// </summary>
    public void ShowOnTop()
    {
        Show();
        screen.transform.SetAsLastSibling();
    }

    protected virtual void AddListeners()
    {
        if (backButton)
        {
            backButton.onClick.AddListener(OnclickBack);
        }

        if (homeObject != null)
        {
            home.onClick.AddListener(OnclickHome);
            myQuiz.onClick.AddListener(OnclickMyQuiz);
            leaderboard.onClick.AddListener(OnclickLeaderboard);
            refer.onClick.AddListener(OnclickRefer);
            menu.onClick.AddListener(OnclickMenu);
        }
    }


    /// <summary>
    /// Mirrors AddListeners, since RemoveListener only drops the same method-group handlers that
    /// were added there.
    /// </summary>
    protected virtual void RemoveAllListners()
    {
        if (backButton)
        {
            backButton.onClick.RemoveListener(OnclickBack);
        }

        if (homeObject != null)
        {
            home.onClick.RemoveListener(OnclickHome);
            myQuiz.onClick.RemoveListener(OnclickMyQuiz);
            leaderboard.onClick.RemoveListener(OnclickLeaderboard);
            refer.onClick.RemoveListener(OnclickRefer);
            menu.onClick.RemoveListener(OnclickMenu);
        }

    }

    /// <summary>
    /// A name not listed here, such as ResultScreen, matches no case and leaves every footer button
    /// unhighlighted.
    /// </summary>
    private void ActivateFooterButtonForThisClass()
    {
        string screenClassName = ScreenName;

        switch (screenClassName)
        {
            case "HomeScreen":
                footerHome.ActivateButton(true);
                break;

            case "MyQuizScreen":
                footerMyQuiz.ActivateButton(true);
                break;

            case "Leaderboard":
                footerLeaderboard.ActivateButton(true);
                break;

            case "Refer&EarnScreen":
                footerRefer.ActivateButton(true);
                break;

            case "MenuScreen":
                footerMenu.ActivateButton(true);
                break;
        }

    }
    /// <summary>
    /// Needs all five footer fields, which are set only when HomeButton was found; the click
    /// handlers that call this are registered only in that case too.
    /// </summary>
    private void DeactivateAllFooterButtons()
    {
        // Call methods on each button to deactivate them
        footerHome.ActivateButton(false);
        footerMyQuiz.ActivateButton(false);
        footerLeaderboard.ActivateButton(false);
        footerRefer.ActivateButton(false);
        footerMenu.ActivateButton(false);
    }
}
