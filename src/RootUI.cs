/*
 * Starts and routes the game's UI. One second after Start it sets up analytics and ads, fills any
 * unassigned panel references by name, initializes each panel with itself, loads node data and
 * fades the cover layer before showing the main menu. Later calls move between main menu, shop,
 * level selection and a round. Selecting a node sets the static selectedLevel and cleared and
 * starts the round, and a coroutine raises TIMER_TICK each second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using FlurryAnalytics;

public delegate void TimerEvent();

public class RootUI : MonoBehaviour
{
    [SerializeField]
    Image dummyLayer;

    [SerializeField]
    HudUI hudUI;

    [SerializeField]
    ShopUI shopUI;

    [SerializeField]
    MiniShopUI miniShopUI;

    [SerializeField]
    PotionPurchaseConfirmPopup potionPurchaseConfirmPopup;

    [SerializeField]
    LevelSelectionUI levelSelecionUI;

    [SerializeField]
    MainMenuUI mainMenu;

    [SerializeField]
    PauseUI pauseMenu;

    [SerializeField]
    GameWinUI gameWinMenu;

    [SerializeField]
    CoinsDoubleUpUI coinsDoubleUpUI;

    [SerializeField]
    GameLoseUI gameLoseMenu;

    [SerializeField]
    GameSettingsUI gameSettingsUI ;

    [SerializeField]
    DailyBonusUI dailyBonusUI;

    [SerializeField]
    WheelOfFortune wheelOfFortune;

    [SerializeField]
    ContinueUI continueUI;

    [SerializeField]
    Image partcleImage;

    [SerializeField]
    GameInit game;

    /// <summary>
    /// Public static, so the chosen level and whether it was already cleared can be read from
    /// anywhere; the level defaults to 1.
    /// </summary>
    public static int selectedLevel = 1;
    public static bool cleared = false;

    [SerializeField]
    CanvasGroup roundInfo;

    /// <summary>
    /// Raised once per second by StartTimer after the bonus-day data allows the timer to start.
    /// </summary>
    public static event TimerEvent TIMER_TICK;

    /// <summary>
    /// Starts the analytics session, logs the launch with the app version, and sends the same
    /// version as a Unity Analytics custom event.
    /// </summary>
    void StartFlurry()
    {
        FlurryAndroid.SetLogEnabled( true );
        FlurryIOS.SetDebugLogEnabled( true );
        Flurry.Instance.StartSession( "YOUR_FLURRY_API_KEY", "YOUR_FLURRY_API_KEY" );
        Flurry.Instance.LogUserID( "Github User" );
        Flurry.Instance.LogEvent( "GAME_LAUNCH", new Dictionary<string, string>(){{"version", Application.version}});
        Analytics.CustomEvent("Flurry", new Dictionary<string, object>
        {
            {"version", Application.version},
        });
    }

    void Initialize()
    {
        StartFlurry();

        Analytics.CustomEvent("GameScreen", new Dictionary<string, object>
        {
            {"level", GameData.Instance.UserLevel},
            {"version", Application.version},
        });


        // Ad initialization is skipped when ads are already initialized.
        if (!UnityEngine.Advertisements.Advertisement.isInitialized)
        { 
            UnityEngine.Advertisements.Advertisement.Initialize(GameData.Instance.unityAdsId);
        }

        // A reference left empty in the Inspector is found by name: the first panels through
        // transform.Find under this object, the later ones through GameObject.Find across the
        // scene, so renaming those objects breaks the lookup.
        if (dummyLayer == null)
        {
			dummyLayer = transform.Find("DummyPanel").GetComponent<Image>();
        }

        if (levelSelecionUI == null)
        {
            levelSelecionUI = transform.Find("LevelSelection").GetComponent<LevelSelectionUI>();
        }

        if (mainMenu == null)
        {
            mainMenu = transform.Find("MainMenu").GetComponent<MainMenuUI>();
        }

        if (pauseMenu == null)
        {
            pauseMenu = transform.Find("PauseUI").GetComponent<PauseUI>();
        }

        if (gameWinMenu == null)
        {
            gameWinMenu = transform.Find("GameWin").GetComponent<GameWinUI>();
        }

		if (coinsDoubleUpUI == null) {
			coinsDoubleUpUI = transform.Find ("CoinsDoubleUpUI").GetComponent<CoinsDoubleUpUI> ();
		}

        if (gameLoseMenu == null)
        {
            gameLoseMenu = transform.Find("GameLose").GetComponent<GameLoseUI>();
        }

        if (gameSettingsUI == null)
        {
            gameSettingsUI = transform.Find("GameSettingsUI").GetComponent<GameSettingsUI>();
        }

        if (dailyBonusUI == null)
        {
            dailyBonusUI = transform.Find("DailyBonusUI").GetComponent<DailyBonusUI>();
        }


        if (wheelOfFortune == null)
        {
            wheelOfFortune = transform.Find("WheelOfFortune").GetComponent<WheelOfFortune>();
        }

        if (game == null)
        {
            game = GameObject.Find("Game").GetComponent<GameInit>();
        }

        if (roundInfo == null)
        {
            roundInfo = GameObject.Find("RoundInfo").GetComponent<CanvasGroup>();
        }

        if (continueUI == null)
        {
            continueUI = GameObject.Find("ContinueUI").GetComponent<ContinueUI>();
        }
        if (hudUI == null)
        {
            hudUI = GameObject.Find("HudUI").GetComponent<HudUI>();
        }

        if (partcleImage == null)
        {
            partcleImage = GameObject.Find("ParticleSystem").GetComponent<Image>();
        }

        // A zero-length fade hides the round info at once, so it only appears through
        // ShowRoundInfo.
        roundInfo.DOFade(0, 0);

        BitStrap.Singleton<CardFoundHandler>.Instance.Initialize();

        mainMenu.Initialize(this);

        gameSettingsUI.Initialize(this);

        pauseMenu.Initialize(this);

        gameWinMenu.Initialize(this);

		coinsDoubleUpUI.Initialize (this);

        gameLoseMenu.Initialize(this);

        shopUI.Initialize(this);

        miniShopUI.Initialize(this);

        potionPurchaseConfirmPopup.Initialize(this);

        levelSelecionUI.Hide();


        dailyBonusUI.Initialize(this);

        wheelOfFortune.Initialize(this);

        continueUI.Initialize(this);

        NodeUI.LEVEL_SELECTED+= OnLevelSelected;
        // Node data is parsed here, before the one-second cover fade completes and ShowMainMenu
        // runs.
        NodesManager.Instance.ParseData();

        dummyLayer.DOFade(0, 1).OnComplete(ShowMainMenu);

    }
    /// <summary>
    /// Stores the node's id and cleared flag before starting, because StartGame looks the node up
    /// again by selectedLevel.
    /// </summary>
    void OnLevelSelected(Node node)
    {
        selectedLevel = node.Id;
        cleared = node.Cleared;
        StartGame();
    }

    public void ShowMainMenu()
    {
        dummyLayer.gameObject.SetActive(false);
        shopUI.Hide();
        // Level selection is initialized and then hidden, so it is ready when ShowLevelSelection
        // shows it.
        levelSelecionUI.Initialize(this);
        levelSelecionUI.Hide();
        mainMenu.Show();

        SoundManager.Instance.PlayState(SoundManager.State.Menu);
    }

    public void ShowLevelSelection()
    {
        bool isFirstTimeShop = false;
        mainMenu.Hide();

        // The shop opens first only when the "ShopTutorial" key exists and holds 0; a missing key
        // counts as the tutorial being done.
        if (PlayerPrefs.HasKey("ShopTutorial"))
        {
            if(PlayerPrefs.GetInt("ShopTutorial")==0)
            {
                isFirstTimeShop = true;
            }
        }

        // Loaded before the shop can open: its gift timer reads the bonus-day data.
        // A notification is scheduled only when bonus-day data reports it just started.
        if(BonusDaysData.Instance.Initialize())
        {
            SendNotification();
        }
        

        if(BonusDaysData.Instance.CanStartTimer())
        {
            StartCoroutine(StartTimer());
        }

        if (isFirstTimeShop)
        {
            shopUI.Show();
        }
        else
        {
            shopUI.Hide();
            // Until node 1 is cleared, the player skips level selection and goes straight into
            // level 1.
            Node node = NodesManager.Instance.GetNodeById(1);
            if (!node.Cleared)
            {
                OnLevelSelected(node);
            }
            else
            {
                 levelSelecionUI.Show();
            }
        }
    }

    void Start()
    {
        Invoke("Initialize", 1.0f);
    }

    public void SendNotification()
    {
        // Only players above level 1 get the reminder, which fires NotificationSeconds from now
        // and does not repeat.
        if (GameData.Instance.UserLevel > 1)
        {
            CrossPlatformNotification notification = CreateNotification(BonusDaysData.Instance.NotificationSeconds, eNotificationRepeatInterval.NONE);
            NPBinding.NotificationService.ScheduleLocalNotification(notification);
        }
    }

    IEnumerator StartTimer()
    {
        // Runs until the coroutine is stopped; listeners are ticked before the one-second wait, so
        // the first tick is immediate.
        while (true)
        {
            if (TIMER_TICK != null) TIMER_TICK();

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// targetAction is passed through to the shop; the default null opens it with no target.
    /// </summary>
    public void ShowShopMenu(string targetAction = null)
    {
        SFXManager.Instance.PlaySoundTap();
        levelSelecionUI.Hide();
        shopUI.Show(targetAction);

    }

    public void ResetParticleState()
    {
        partcleImage.DOFade(0, 0);
    }

    public void ShowParticles(bool value)
    {
        if (value)
        {
            // Particles fade in over 1 s and fade out more slowly over 4 s, both at a constant
            // rate.
            partcleImage.DOFade(1.0f, 1.0f).SetEase(Ease.Linear);
        }
        else
        {
            partcleImage.DOFade(0.0f, 4.0f).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Logs the round start with the player's potions and coins and the node's play count and
    /// cleared state, then hides every menu before asking GameInit to start the round.
    /// </summary>
    public void StartGame()
    {
        Node node = NodesManager.Instance.GetNodeById(selectedLevel);
        Analytics.CustomEvent("gameStart", new Dictionary<string, object>
        {
            {"potions", GameData.Instance.Potions},
            {"coins", GameData.Instance.Coins},
            {"playeedCount", node.PlayedCount},
            {"cleared", node.Cleared},
            { "isAdsAvailable", GameData.Instance.IsAdsAvailable },
            {"version", Application.version},
        });

        mainMenu.Hide();
        levelSelecionUI.Hide();
        shopUI.Hide();
        game.StartRound();
    }

    public void ShowRoundInfo()
    {
        Node node = NodesManager.Instance.GetNodeById(selectedLevel);
        roundInfo.transform.Find("TitleText").GetComponent<Text>().text = node.Title;
        roundInfo.transform.Find("DescriptionText").GetComponent<Text>().text = node.Description;
        // Fades in over 0.5 s, holds for 2 s, then fades out over 0.5 s, so it is on screen for
        // about 3 s in total.
        roundInfo.DOFade(1.0f, 0.5f).OnComplete(() => {
            DOVirtual.DelayedCall(2, () => { roundInfo.DOFade(0, 0.5f); });
        });
    }

    public void JumpLevelDesign()
    {
        SceneManager.LoadScene("level_design");
    }

    /// <summary>
    /// Stopping coroutines ends StartTimer, and removing the handler keeps level selections from
    /// reaching a destroyed RootUI.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
        NodeUI.LEVEL_SELECTED -= OnLevelSelected;
    }

    /// <summary>
    /// Builds a one-off local reminder whose FireDate is the current local time plus _fireAfterSec
    /// (for example, 60 gives one minute from now), with the Android title, ticker text and icon
    /// set alongside.
    /// </summary>
    CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {
        //Setup user info dictionary.
        IDictionary _userInfo = new Dictionary<string, string>();
        _userInfo[@"data"] = @"3_hour";
        CrossPlatformNotification.AndroidSpecificProperties androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        androidProperties.ContentTitle = "Farm Gun";
        androidProperties.TickerText = "Hey There, your rewards are ready!!";
        androidProperties.LargeIcon = "Icon_FarmGuns_128.png";
        //Create notification and return.
        return new CrossPlatformNotification
        {
            AlertBody = "Hey There, your rewards are ready!!",
            FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
            RepeatInterval = _repeatInterval,
            UserInfo = _userInfo,
            AndroidProperties = androidProperties
        };
    }
}
