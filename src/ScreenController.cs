/*
 * Drives the app's navigation by creating each screen object, wiring its callbacks to the next
 * Show method, and displaying it through SwitchScreen or ShowOverCurrentScreen. Two fields hold
 * the shared state: currentScreen is the one screen in front, and backgroundScreen is the screen
 * left visible under an overlay such as a balance check or the menu. The flow starts at the splash
 * screen and moves to the version check after three seconds, then to language selection, and then
 * either to login and OTP or straight to home when Start loaded a saved login. Battle cards pass
 * through a balance check, Photon matchmaking via the lobby manager, gameplay and results.
 * Tournament cards skip matchmaking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Messaging;
using Photon.Pun;
using Player = Photon.Realtime.Player;
using Random = UnityEngine.Random;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenController : MonoBehaviour
{
    /// <summary>
    /// The screen now in front. SwitchScreen hides it before showing the next one, and it is null
    /// only before the first switch.
    /// </summary>
    Screen currentScreen;
    /// <summary>
    /// Set only by ShowOverCurrentScreen, to the screen left visible under an overlay. Overlay
    /// actions that open a full screen must hide it themselves, because SwitchScreen hides only the
    /// overlay.
    /// </summary>
    Screen backgroundScreen;

    /// <summary>
    /// Found by GameObject name in Start, so the scene must contain an object named LobbyManager
    /// that carries this component.
    /// </summary>
    NetwrokLobbyManager lobbyManager;

    /// <summary>
    /// Static, so it outlives the scene. It holds the card last picked on home, and the
    /// insufficient-balance overlay and the result screen's replay read it again.
    /// </summary>
    public static BattleCard battleCard;
    public static TournamentCard tounamentCard;
    private PrizeObject prizeObject;
    public string fcmtoken;

    public Action PlayTournamentAgain;

    private void Awake()
    {
        // Static fields survive a scene reload, so both cards are cleared each time this
        // controller wakes, for example after Logout loads scene 0.
        battleCard = null;
        tounamentCard = null;
    }

    void Start()
    {
        PermissionManager.CheckSMSReadPermission();
        // These are static Firebase events, so OnDestroy removes both handlers to keep them from
        // reaching a destroyed controller.
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        
        lobbyManager = GameObject.Find("LobbyManager").GetComponent<NetwrokLobbyManager>();

        // Any exception while reading the saved login is swallowed and LoginResponse is left as it
        // was. ShowLanguageSelectionScreen later checks it for null to choose between home and
        // login.
        try
        {
            DataContainer.LoginResponse =
                (LoginResponceData) SaveDataController.Instance.ReadData(OTPScreen.LOGIN_DATA_FILE_PATH);
        }
        catch
        {
        }

        ShowSplashScreen();


        SettingsManager.UpdateScene();
    }
    void OnApplicationPause(bool pauseStatus)
    {
    }

    private void OnDestroy()
    {
        Debug.LogError("OnDestroy1");
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    private void OnApplicationDestroy()
    {
        
    }

    void OnApplicationQuit()
    {
        
    }

    private void OnApplicationExit()
    {
        Debug.LogError("OnDestroy3");
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // Stored for ShowOTPScreen, which passes the token to OTPScreen.
        fcmtoken = token.Token;
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
    }

    void VersionCheck()
    {
        VersionCheckScreen screen = new VersionCheckScreen(transform);
        screen.onClickNext = () =>
        {
            ShowLanguageSelectionScreen();
        };
        SwitchScreen(screen);
    }

    void ShowSplashScreen()
    {
        Screen screen = new SplashScreen(transform);
        SwitchScreen(screen);
        // Invoke looks the method up by its name string, so renaming VersionCheck would stop the
        // flow after the splash without a compile error.
        Invoke("VersionCheck", 3);
    }

    void ShowLanguageSelectionScreen()
    {
        LanguageSelectionScreen screen = new LanguageSelectionScreen(transform);
        // A login loaded in Start leads straight to home after the language is chosen. Without
        // one, the user goes to the login screen.
        if (DataContainer.LoginResponse != null)
        {
            screen.onClickNext = () => { ShowHomeScreen(); };
        }
        else
        {
            screen.onClickNext = () => { ShowLoginScreen(); };
        }

        SwitchScreen(screen);
    }

    void ShowLoginScreen()
    {
        LoginScreen screen = new LoginScreen(transform);
        screen.OnRecieveOTPResponce = (LoginResponceData loginData) =>
        {
            string phone = loginData.response.data.phone;
            DataContainer.LoginResponse = loginData;

            if (loginData.response.status)
            {

                ShowOTPScreen(loginData);
            }
            else
            {
                screen.OnInvalidMobileNumber(loginData.response.message);
            }
        };

        screen.OnClickRegisterButton = () => { ShowRegistrationScreen(); };

        SwitchScreen(screen);
    }

    void ShowRegistrationScreen()
    {
        RegistrationScreen screen = new RegistrationScreen(transform);
        screen.OnClickLogin = () => { ShowLoginScreen(); };
        screen.OnRegistrationComplete = (LoginResponceData data) => { ShowOTPScreen(data); };
        SwitchScreen(screen);
    }

    void ShowAddWithDrawMoneyScreen()
    {
        var screen = new AddWithDrawMoney(transform);

        screen.OnClickBackButton = () => { ShowHomeScreen(); };

        SwitchScreen(screen);
    }

    void ShowOTPScreen(LoginResponceData data)
    {
        // An empty token is replaced with a fixed value before OTPScreen receives it.
        if (fcmtoken == "")
        {
            fcmtoken = "emulator";
        }
        OTPScreen screen = new OTPScreen(transform, data, fcmtoken);
        screen.OnVerificationSuccess = () =>
        {
            // This also covers the registration path, which reaches this screen without having
            // stored the response in DataContainer.
            DataContainer.LoginResponse = data;
            ShowHomeScreen();
        };
        SwitchScreen(screen);
    }

    public void ShowHomeScreen()
    {
        HomeScreen screen = new HomeScreen(transform);

        // Each card handler stores the card in its static field before opening the leaderboard,
        // because the balance overlays opened from there read it back.
        screen.OnSelectBattleCard = (BattleCard card) =>
        {
            battleCard = card;
            ShowBattleLeaderBoardScreen(card);
        };

        screen.OnSelectMoney = (TournamentCard card) =>
        {
            tounamentCard = card;
            ShowTournamentLeaderBoardNewScreen(card, true);
        };

        // Opens the same leaderboard as OnSelectMoney, but with showWinning set to false.
        screen.OnSelectPrizeList = (TournamentCard card) =>
        {
            tounamentCard =card;
            ShowTournamentLeaderBoardNewScreen(card, false);
        };

        screen.OnClickAddMoneyButton = () => { ShowAddMoneyScreen(); };

        screen.OnClickProfile = () => { ShowProfileScreen(); };

        screen.OnRecieveProfileData = (ProfileData x) => { DataContainer.ProfileData = x; };

        screen.OnClickNotification = () => { ShowNotificationScreen(); };

        RegisterFooterButton(screen);
        SwitchScreen(screen);
    }

    void ShowLeaderBoardScreen()
    {
        LeaderboardScreen screen = new LeaderboardScreen(transform);

        screen.OnClickWalletButton = () =>
        {
            Debug.Log("On click addmoney");
            ShowAddMoneyScreen();
        };

        screen.OnClickBackButton = () => { ShowHomeScreen(); };

        RegisterFooterButton(screen);
        SwitchScreen(screen);
    }

    void ShowNotificationScreen()
    {
        NotificationScreen screen = new NotificationScreen(transform);
        screen.OnClickBackButton = () => { ShowHomeScreen(); };
        SwitchScreen(screen);
    }

    void ShowMyQuizScreen()
    {
        var screen = new MyQuizScreen(transform);
        screen.OnClickBackButton = () => { ShowHomeScreen(); };
        RegisterFooterButton(screen);
        SwitchScreen(screen);
    }

    void ShowAddMoneyScreen()
    {
        AddCashScreen screen = new AddCashScreen(transform);
        RegisterFooterButton(screen);
        SwitchScreen(screen);
    }

    void ShowReferEarnScreen()
    {
        Debug.Log("Refer");
        ReferEarnScreen screen = new ReferEarnScreen(transform);
        RegisterFooterButton(screen);
        SwitchScreen(screen);
    }
    

    void ShowBattleLeaderBoardScreen(BattleCard card)
    {
        BattleLeaderboardScreen screen = new BattleLeaderboardScreen(transform, card);
        // The leaderboard reports through these two callbacks whether the wallet covers the entry,
        // and each callback opens an overlay on top of it.
        screen.OnInsufficientBalance = ShowInsufficientBalanceScreen;
        screen.OnSufficientBalance = () => { ShowSufficientBalanceScreen(card); };
        screen.OnClickMoreButton = () => { ShowMenuScreen(); };
        screen.OnClickWalletButton = () => { ShowAddMoneyScreen(); };
        screen.OnClickBackButton = () => { ShowHomeScreen(); };
        SwitchScreen(screen);
    }
    
    void ShowTournamentLeaderBoardNewScreen(TournamentCard card, bool showWinning)
    {
        TournamentLeaderBoardNewScreen screen = new TournamentLeaderBoardNewScreen(transform, card, showWinning);
        screen.OnInsufficientBalanceTournament = ShowInsufficientBalanceScreenTournament;
        screen.OnSufficientBalanceTournament = () => { ShowSufficientBalanceScreenTournament(card); };
        screen.OnClickMore = () => { ShowMenuScreen(); };
        screen.OnClickWallet = () => { ShowAddMoneyScreen(); };
        screen.OnClickBackButton = () => { ShowHomeScreen(); };
        SwitchScreen(screen);
    }

    void ShowInsufficientBalanceScreen(WalletCheckData data)
    {
        // Reads the static battleCard rather than taking a card parameter, so it depends on
        // ShowHomeScreen having stored the chosen card.
        InSufficientBalanceScreen screen = new InSufficientBalanceScreen(transform, data, ScreenController.battleCard);

        screen.OnClickAddCash = () =>
        {
            // The SwitchScreen call inside hides only this overlay, so the leaderboard beneath it
            // is hidden next.
            ShowAddMoneyScreen();
            backgroundScreen.Hide();
        };

        screen.OnClickBackButton = () => { SwitchScreen(backgroundScreen); };

        ShowOverCurrentScreen(screen);
    }
    
    void ShowInsufficientBalanceScreenTournament(TournamentWalletCheckData data)
    {
        InSufficientBalanceScreen screen = new InSufficientBalanceScreen(transform, data, tounamentCard);

        screen.OnClickAddCash = () =>
        {
            ShowAddMoneyScreen();
            backgroundScreen.Hide();
        };

        screen.OnClickBackButton = () => { SwitchScreen(backgroundScreen); };

        ShowOverCurrentScreen(screen);
    }

    void ShowSufficientBalanceScreen(BattleCard battleCard)
    {
        // Built from the battle data, so this overlay's play button posts the join-battle request
        // before calling back.
        SufficientBalanceScreen screen =
            new SufficientBalanceScreen(transform, battleCard.CardData.BattleCardData);
        screen.OnClickPlayBattleButton = () =>
        {
            // Matchmaking starts with the same card. The leaderboard under the overlay is then
            // hidden, because SwitchScreen removed only the overlay.
            ShowSearchPlayerScreen(battleCard);
            backgroundScreen.Hide();
        };

        ShowOverCurrentScreen(screen);
    }
    
    void ShowSufficientBalanceScreenTournament(TournamentCard tournamentCard)
    {
        // The tournament constructor makes the play button post the join-tournament request
        // instead.
        SufficientBalanceScreen screen =
            new SufficientBalanceScreen(transform, tournamentCard.CardData.TournamentCardData);
        screen.OnClickPlayTournamentButton = () =>
        {
            ShowTournamentGamePlay(tournamentCard);
            backgroundScreen.Hide();
        };

        ShowOverCurrentScreen(screen);
    }

    void Logout()
    {
        // Clears every PlayerPrefs key, the in-memory data and the saved login file, then loads
        // scene 0. If an overlay's background is still showing, it is hidden first.
        PlayerPrefs.DeleteAll();
        if (backgroundScreen != null)
        {
            backgroundScreen.Hide();
        }

        DataContainer.Reset();
        SaveDataController.Instance.DeleteFile(OTPScreen.LOGIN_DATA_FILE_PATH);
        UpdateScreen.HasInit = false;

        SceneManager.LoadScene(0);
    }

    void ShowMenuScreen()
    {
        MenuScreen screen = new MenuScreen(transform);

        screen.OnClickSignOut = () => { Logout(); };
        // Both the menu and the screen under it go away: the background is hidden here, and the
        // SwitchScreen call in the next Show method hides the menu, which is current.
        screen.OnClickLanguageChange = () =>
        {
            Debug.Log(backgroundScreen.GetType());
            backgroundScreen.Hide();
            ShowLanguageSelectionScreen();
        };
        screen.OnClickSettings = () =>
        {
            var settingsScreen = new SettingsScreen(transform);

            // Settings replaces both the menu overlay, which SwitchScreen hides, and the screen
            // beneath it, which is hidden here.
            backgroundScreen.Hide();
            SwitchScreen(settingsScreen);

            settingsScreen.OnBackAction = () =>
            {
                ShowHomeScreen();
            };
        };
        // Registered first, so the four assignments below replace the shared footer actions, while
        // the menu button keeps the mapping set here.
        RegisterFooterButton(screen);
        // A footer button leaves the menu for a screen of its own, so the screen behind the menu goes too.
        screen.OnClickHomeButton = () => { backgroundScreen.Hide(); ShowHomeScreen(); };
        screen.OnClickLeaderboardButton = () => { backgroundScreen.Hide(); ShowLeaderBoardScreen(); };
        screen.OnClickReferButton = () => { backgroundScreen.Hide(); ShowReferEarnScreen(); };
        screen.OnClickMyQuizButton = () => { backgroundScreen.Hide(); ShowMyQuizScreen(); };
        ShowOverCurrentScreen(screen);
    }


    void ShowProfileScreen()
    {
        Profile profile = new Profile(transform);

        profile.OnClickSignOutButton = () => { Logout(); };
        profile.OnClickUpdateButton = () => { ShowUpdateProfileScreen(); };
        profile.OnClickTransactionButton = () => { ShowTransactionScreen(); };
        profile.OnClickBackButton = () => { ShowHomeScreen(); };
        profile.OnClickAddMoneyButton = () => { ShowAddMoneyScreen(); };
        profile.OnClickReferButton = () => { ShowReferEarnScreen(); };
        // The withdraw action is on the profile's inner UI object rather than on the screen
        // itself.
        profile.profileUI.OnClickWithdrawButton = () => { ShowWithDrawScreen(); };

        SwitchScreen(profile);
    }

    void ShowUpdateProfileScreen()
    {
        UpdateProfileScreen screen = new UpdateProfileScreen(transform)
        {
            OnClickBackButton = () => { ShowProfileScreen(); }
        };
        SwitchScreen(screen);
    }

    void ShowTransactionScreen()
    {
        TransactionsScreen screen = new TransactionsScreen(transform)
        {
            OnClickBackButton = () => { ShowProfileScreen(); }
        };
        SwitchScreen(screen);
    }

    void ShowWithDrawScreen()
    {
        WithdrawMoneyScreen screen = new WithdrawMoneyScreen(transform);

        screen.OnBankVerify = () => { ShowAddWithDrawMoneyScreen(); };
        screen.OnClickBackButton = () => { ShowHomeScreen(); };
        SwitchScreen(screen);
    }

    void ShowSearchPlayerScreen(BattleCard card)
    {
        PlayerSearchScreen screen = new PlayerSearchScreen(transform);

        // Cancelling undoes matchmaking. Joining is switched off, Photon disconnects, and the
        // connect callback becomes a no-op so a later connection does not join a room for this
        // search.
        screen.Cancle = () =>
        {
            battleCard = null;
            lobbyManager.CanJoinOrCreate = false;
            
            PhotonNetwork.Disconnect();
            
            lobbyManager.OnConnectPhoton = () =>
            {
            };
            
            ShowHomeScreen();
           
           
        };

        // Joining is enabled and the random tries are reset on every search, so a replay from the
        // result screen starts afresh.
        lobbyManager.CanJoinOrCreate = true;
        lobbyManager.ResetRandomTries();

        // When Photon is not ready, the join waits for the connect callback. Otherwise a random
        // room is joined at once.
        if (PhotonNetwork.IsConnectedAndReady == false)
        {
            lobbyManager.ConnectToMaster();
            lobbyManager.OnConnectPhoton = () => { lobbyManager.JoinRandomRoom(); };
        }
        else
        {
            lobbyManager.JoinRandomRoom();
        }

        // When every player has entered, the search screen is told first, and then a coroutine on
        // this component opens gameplay two seconds later.
        lobbyManager.OnAllPlayerEnteredRoom = () =>
        {
            screen.OnAllPlayersJoin();
            StartCoroutine(CallFunctionWithDelay(ShowGameplayScreen, card, 2));
        };

        SwitchScreen(screen);
    }

    /// <summary>
    /// Maps the back and footer buttons of full screens to their destinations. Screens that need
    /// other targets assign theirs after this call.
    /// </summary>
    void RegisterFooterButton(Screen screen)
    {
        screen.OnClickBackButton = () => { ShowHomeScreen(); };
        screen.OnClickHomeButton = () => { ShowHomeScreen(); };
        screen.OnClickLeaderboardButton = () => { ShowLeaderBoardScreen(); };
        screen.OnClickMenuButton = () => { ShowMenuScreen(); };
        screen.OnClickReferButton = () => { ShowReferEarnScreen(); };
        screen.OnClickMyQuizButton = () => { ShowMyQuizScreen(); };
    }

    /// <summary>
    /// LoginResponse is read after the wait rather than when the coroutine starts, so it reflects
    /// any change made during the delay.
    /// </summary>
    IEnumerator CallFunctionWithDelay(Action<BattleCard, LoginResponceData> action, BattleCard battleCard, int delay)
    {
        yield return new WaitForSeconds(delay);
        action(battleCard, DataContainer.LoginResponse);
    }

    void ShowGameplayScreen(BattleCard card, LoginResponceData data)
    {
        GamePlayScreen screen = new GamePlayScreen(transform, card, data);
        screen.OnGameComplete = (GameResult gameResult) =>
        {
            Debug.LogError("Game Complete. Action is being invoked");
            ShowResultScreen(gameResult);
        };

        // Any player leaving the Photon room ends the running game. Each new gameplay screen
        // replaces this callback.
        lobbyManager.OnPlayerExit = (Player player) =>
        {
            screen.EndGame();
        };
        SwitchScreen(screen);
    }

    void ShowTournamentGamePlay(TournamentCard card)
    {
        TournamentGameplayScreen screen =
            new TournamentGameplayScreen(transform, card.CardData.TournamentCardData);

        screen.OnGameComplete = (TournamentResult tournamentResult) =>
        {
            Debug.Log("OnGameComplete");
            ShowTournamentGameResult(card, tournamentResult);
        };

        SwitchScreen(screen);
    }

    void ShowTournamentGameResult(TournamentCard card, TournamentResult tournamentResult)
    {
        TournamentResultScreen screen =
            new TournamentResultScreen(transform, card, tournamentResult);
        screen.OnClickBackButton = () => { ShowHomeScreen(); };
        screen.OnClickPlayAgain = () => { ShowHomeScreen();  };
        SwitchScreen(screen);
    }


    void ShowResultScreen(GameResult result)
    {
        ResultScreen screen = new ResultScreen(transform, result);
        // Cancelling goes home and blanks TimeComplete, so the result screen's timer no longer
        // starts a new search afterwards.
        screen.Cancle = () =>
        {
            ShowHomeScreen();
            screen.TimeComplete = () =>
            {
            };
        };
        screen.TimeComplete = () =>
        {
            Debug.LogError("Time complete invoked");
            // When the timer runs out, matchmaking restarts with the static battleCard, which is
            // the card picked last.
            ShowSearchPlayerScreen(battleCard);
        };
        SwitchScreen(screen);
    }

    /// <summary>
    /// Every full-screen change goes through here. The previous screen is hidden before the new one
    /// is shown, and backgroundScreen is left untouched.
    /// </summary>
    void SwitchScreen(Screen newScreen)
    {
        if (currentScreen != null)
        {
            currentScreen.Hide();
        }

        currentScreen = newScreen;
        currentScreen.Show();
    }

    void ShowOverCurrentScreen(Screen screen)
    {
        // Only one overlay level is kept. The current screen becomes the background and stays
        // visible, while the new one is drawn on top with ShowOnTop.
        backgroundScreen = currentScreen;
        currentScreen = screen;

        currentScreen.ShowOnTop();
        Debug.Log("background " + backgroundScreen.GetType() + " current : " + currentScreen.GetType());

        // Back hides the overlay and makes the background current again without re-showing it,
        // since it was never hidden. The background slot is then cleared.
        currentScreen.OnClickBackButton = () =>
        {
            currentScreen.Hide();
            currentScreen = backgroundScreen;

            backgroundScreen = null;
        };
    }
}
