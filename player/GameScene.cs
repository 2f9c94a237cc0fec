// The game scene ("loading"), built in code as Unity would load it.
//
// Root activation: GameScene.Build() calls SceneKit.BeginScene(), builds Main Camera, EventSystem, SoundManager,
// SFXManager and the RootUI tree, then RoundScene.Build(rootUI), and finally SceneKit.ActivateRoots().
//  - Every scene ROOT object that is active when the scene starts is created with SceneKit.Root(name, ...):
//    it is created inactive (before any component is added) and registered; ActivateRoots() activates the
//    registered roots in registration order, after every [SerializeField] field and listener is set, so
//    Awake/OnEnable see their fields. Children are created with SceneKit.Obj/UI/Text/Button/Toggle under them.
//  - Children the Inspector had inactive: SetActive(false) on them while building; ActivateRoots leaves them so.
//  - Prefab templates go under SceneKit.Prefabs (SceneKit.Prefab(name, ...)): never active in the hierarchy.
//  - RoundScene.Build sets RootUI's round fields itself: game, hudUI, continueUI, roundInfo, partcleImage.
//  - The collision matrix is set once by GamePlayer.Boot (RoundScene.SetCollisionMatrix).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DragonBones;

/// <summary>Builds the game scene: camera, event system, the RootUI tree (menus, shop, popups) and the round side.</summary>
public static partial class GameScene
{
    public static void Build()
    {
        SceneKit.BeginScene();

        GameObject cam = SceneKit.Root("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        SceneKit.Root("EventSystem", typeof(EventSystem));
        BuildAudio();

        RootUI rootUI = SceneKit.Root("RootUI", typeof(RectTransform), typeof(RootUI)).GetComponent<RootUI>();
        BuildRootUI(rootUI);

        // Inspector references into the round side.
        GameInit gameInit = RoundScene.Build(rootUI);
        SceneKit.Set(gameWin, "gameInit", gameInit);
        SceneKit.Set(gameLose, "gameInit", gameInit);

        SceneKit.ActivateRoots();
    }

    static GameWinUI gameWin;
    static GameLoseUI gameLose;

    /// <summary>RootUI's children: every menu and popup, the shop side, and the cover panel.</summary>
    static void BuildRootUI(RootUI rootUI)
    {
        Transform root = rootUI.transform;

        BuildMainMenu(rootUI, root);
        BuildLevelSelection(rootUI, root);
        ShopUI shopUI = BuildShop(rootUI, root);
        BuildMiniShop(rootUI, root);

        // PauseUI: shown on HudUI.GAME_PAUSED; it sets animator.timeScale, so it has an armature.
        PauseUI pause = SceneKit.Popup<PauseUI>("PauseUI", root);
        SceneKit.Armature("Armature", pause.transform);
        Button pauseMap = SceneKit.Button("LevelSelection", pause.transform, pause.ShowLevelSelection);
        Button pauseReplay = SceneKit.Button("Replay", pause.transform, pause.Replay);
        Button pauseResume = SceneKit.Button("Resume", pause.transform, pause.HideUI);
        Button pauseSettings = SceneKit.Button("Settings", pause.transform, pause.Settings);
        SceneKit.Buttons(pause, pauseMap, pauseReplay, pauseResume, pauseSettings);
        SceneKit.Set(pause, "rootUI", rootUI);
        SceneKit.Set(rootUI, "pauseMenu", pause);

        // GameSettingsUI (after PauseUI: drawn over it).
        GameSettingsUI settings = SceneKit.Popup<GameSettingsUI>("GameSettingsUI", root);
        Toggle music = SceneKit.Toggle("Music", settings.transform, _ => settings.OnMusicUpdate());
        Toggle sfxToggle = SceneKit.Toggle("Sfx", settings.transform, _ => settings.OnSfxUpdate());
        Toggle vibration = SceneKit.Toggle("Vibration", settings.transform, _ => settings.OnVibrationUpdate());
        Toggle ads = SceneKit.Toggle("Ads", settings.transform, _ => settings.OnAdsUpdate());
        SceneKit.Text("Label", music.transform, "Music");
        SceneKit.Text("Label", sfxToggle.transform, "Sound");
        SceneKit.Text("Label", vibration.transform, "Vibration");
        SceneKit.Text("Label", ads.transform, "Ads");
        Button settingsClose = SceneKit.Button("Close", settings.transform, settings.HideUI);
        SceneKit.Set(settings, "music", music);
        SceneKit.Set(settings, "sfx", sfxToggle);
        SceneKit.Set(settings, "vibration", vibration);
        SceneKit.Set(settings, "ads", ads);
        SceneKit.Buttons(settings, settingsClose);
        SceneKit.Set(settings, "toggles", new List<Toggle> { music, sfxToggle, vibration, ads });
        SceneKit.Set(rootUI, "gameSettingsUI", settings);

        // GameWin: earning / bonus / total (Image + CanvasGroup, text at Image/Text), Panel/DoubleUp, stars.
        gameWin = SceneKit.Popup<GameWinUI>("GameWin", root);
        SceneKit.Text("Title", gameWin.transform, "Level Cleared");
        foreach (string fancy in new[] { "earning", "bonus", "total" })
        {
            GameObject f = SceneKit.UI(fancy, gameWin.transform, typeof(Image), typeof(CanvasGroup));
            GameObject fi = SceneKit.UI("Image", f.transform);
            SceneKit.Text("Text", fi.transform, "0");
        }
        GameObject panel = SceneKit.UI("Panel", gameWin.transform);
        Button doubleUp = SceneKit.Button("DoubleUp", panel.transform, gameWin.OnDoubleUpClick);
        SceneKit.Text("Text", doubleUp.transform, "Double up");
        Animator stars = SceneKit.Animator("Stars", gameWin.transform);
        Button winNext = SceneKit.Button("Next", gameWin.transform, gameWin.HideUI);
        Button winReplay = SceneKit.Button("Replay", gameWin.transform, gameWin.Replay);
        SceneKit.Buttons(gameWin, winNext, winReplay);
        SceneKit.Set(gameWin, "upgradeUI", shopUI);
        SceneKit.Set(gameWin, "doubleUp", doubleUp);
        SceneKit.Set(gameWin, "starAnimation", stars);
        SceneKit.Set(rootUI, "gameWinMenu", gameWin);

        // CoinsDoubleUpUI: shows the doubled total, closes itself.
        CoinsDoubleUpUI coinsDoubleUp = SceneKit.Popup<CoinsDoubleUpUI>("CoinsDoubleUpUI", root);
        Text score = SceneKit.Text("Score", coinsDoubleUp.transform, "0");
        SceneKit.Set(coinsDoubleUp, "scoreToDisplay", score);
        SceneKit.Set(rootUI, "coinsDoubleUpUI", coinsDoubleUp);

        // GameLose.
        gameLose = SceneKit.Popup<GameLoseUI>("GameLose", root);
        SceneKit.Text("Title", gameLose.transform, "Game Over");
        Button loseReplay = SceneKit.Button("Replay", gameLose.transform, gameLose.Replay);
        Button loseMap = SceneKit.Button("LevelMap", gameLose.transform, gameLose.ShowLevelSelection);
        SceneKit.Buttons(gameLose, loseReplay, loseMap);
        SceneKit.Set(rootUI, "gameLoseMenu", gameLose);

        // DailyBonusUI.
        DailyBonusUI daily = SceneKit.Popup<DailyBonusUI>("DailyBonusUI", root);
        Text day = SceneKit.Text("Day", daily.transform, "");
        Text rewards = SceneKit.Text("Rewards", daily.transform, "");
        Button dailyClose = SceneKit.Button("Close", daily.transform, daily.HideUI);
        SceneKit.Set(daily, "dayText", day);
        SceneKit.Set(daily, "rewardsText", rewards);
        SceneKit.Buttons(daily, dailyClose);
        SceneKit.Set(rootUI, "dailyBonusUI", daily);

        // WheelOfFortune.
        WheelOfFortune wheel = SceneKit.Popup<WheelOfFortune>("WheelOfFortune", root);
        Button wheelClose = SceneKit.Button("Close", wheel.transform, wheel.HideUI);
        SceneKit.Buttons(wheel, wheelClose);
        SceneKit.Set(rootUI, "wheelOfFortune", wheel);

        // PotionPurchaseConfirmPopup (ContinueUI's potion purchases).
        SceneKit.Set(rootUI, "potionPurchaseConfirmPopup", ConfirmPopup<PotionPurchaseConfirmPopup>("PotionPurchaseConfirmPopup", root));

        // The cover panel: fades out once RootUI has initialised, then the main menu shows.
        Image dummy = SceneKit.Image("DummyPanel", root);
        SceneKit.Set(rootUI, "dummyLayer", dummy);
    }

    /// <summary>A purchase result popup: its Title and Description texts and its Okay button.</summary>
    static T ConfirmPopup<T>(string name, Transform parent) where T : PurchaseConfirmPopup
    {
        T popup = SceneKit.Popup<T>(name, parent);
        Text title = SceneKit.Text("Title", popup.transform, "");
        Text description = SceneKit.Text("Description", popup.transform, "");
        Button okay = SceneKit.Button("Okay", popup.transform);
        SceneKit.Set(popup, "okay", okay);
        SceneKit.Set(popup, "title", title);
        SceneKit.Set(popup, "description", description);
        SceneKit.Buttons(popup, okay);
        return popup;
    }

    /// <summary>
    /// The persistent audio objects, roots of this scene (they DontDestroyOnLoad themselves and destroy a second
    /// copy). Clips are blank but have a length: SoundManager waits clips[0].length between two-clip states.
    /// </summary>
    static void BuildAudio()
    {
        GameObject sound = SceneKit.Root("SoundManager", typeof(AudioSource), typeof(SoundManager));
        SoundManager soundManager = sound.GetComponent<SoundManager>();
        foreach (string clip in new[] { "menu", "normal", "endLoop", "gameOver", "intense", "breaks" })
            SceneKit.Set(soundManager, clip, SceneKit.Clip(clip));
        SceneKit.Set(soundManager, "clips", new List<AudioClip>());
        soundManager.tap = SceneKit.Clip("tap");
        GameObject sfx = SceneKit.Root("SFXManager", typeof(AudioSource), typeof(SFXManager));
        SFXManager sfxManager = sfx.GetComponent<SFXManager>();
        sfxManager.tap = SceneKit.Clip("tap");
        sfxManager.Handgun = SceneKit.Clip("Handgun");
        sfxManager.Mp5 = SceneKit.Clip("Mp5");
        sfxManager.M29 = SceneKit.Clip("M29");
        sfxManager.Shotgun = SceneKit.Clip("Shotgun");
        sfxManager.Shotgun2 = SceneKit.Clip("Shotgun2");
        sfxManager.ShotgunReload = SceneKit.Clip("ShotgunReload");
    }

    static void BuildMainMenu(RootUI rootUI, Transform root)
    {
        // Inactive until RootUI shows it (Show activates it; its Awake then takes its Image and RectTransform).
        GameObject go = SceneKit.UI("MainMenu", root, typeof(Image), typeof(MainMenuUI));
        MainMenuUI menu = go.GetComponent<MainMenuUI>();
        SceneKit.Text("Title", go.transform, "Main Menu");
        Button start = SceneKit.Button("Start", go.transform);
        start.onClick.AddListener(menu.OnMainMenuStart);
        start.onClick.AddListener(rootUI.ShowLevelSelection);
        SceneKit.Text("Text", start.transform, "Play");
        Toggle sfx = SceneKit.Toggle("Sfx", go.transform, _ => menu.OnSfxUpdate());
        Toggle music = SceneKit.Toggle("Music", go.transform, _ => menu.OnMusicUpdate());
        SceneKit.Set(menu, "rootUI", rootUI);
        SceneKit.Set(menu, "sfx", sfx);
        SceneKit.Set(menu, "music", music);
        SceneKit.Set(menu, "start", start);
        SceneKit.Set(rootUI, "mainMenu", menu);
        go.SetActive(false);
    }

    static void BuildLevelSelection(RootUI rootUI, Transform root)
    {
        GameObject go = SceneKit.UI("LevelSelection", root, typeof(LevelSelectionUI));
        LevelSelectionUI ls = go.GetComponent<LevelSelectionUI>();
        Transform t = go.transform;

        GameObject scroll = SceneKit.UI("Scroll View", t, typeof(ScrollRect));
        GameObject viewport = SceneKit.UI("Viewport", scroll.transform);
        GameObject content = SceneKit.UI("Content", viewport.transform);
        GameObject world = SceneKit.UI("World", content.transform);
        GameObject shadow = SceneKit.UI("Shadow", content.transform);

        // One NodeUI per Node row (3). Each: armature, start_rating, icon_1..3 (Animators), Text (+ Button).
        List<NodeUI> nodes = new List<NodeUI>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject n = SceneKit.UI("Node_" + i, world.transform, typeof(NodeUI));
            n.GetComponent<RectTransform>().anchoredPosition = new Vector2((i - 1) * 450, 0);
            NodeUI node = n.GetComponent<NodeUI>();
            UnityArmatureComponent arm = SceneKit.Armature("Armature", n.transform);
            Animator rating = SceneKit.Animator("start_rating", n.transform);
            Animator icon1 = SceneKit.Animator("icon_1", n.transform);
            Animator icon2 = SceneKit.Animator("icon_2", n.transform);
            Animator icon3 = SceneKit.Animator("icon_3", n.transform);
            Text label = SceneKit.Text("Text", n.transform, i.ToString());
            label.gameObject.AddComponent<Button>();
            SceneKit.Set(node, "_armatureComponent", arm);
            SceneKit.Set(node, "_starAnim", rating);
            SceneKit.Set(node, "_icon1", icon1);
            SceneKit.Set(node, "_icon2", icon2);
            SceneKit.Set(node, "_icon3", icon3);
            SceneKit.Set(node, "textField", label);
            nodes.Add(node);
        }

        // Share armature with the two share buttons (hidden together once shared).
        UnityArmatureComponent share = SceneKit.Armature("Share", t);
        Button facebook = SceneKit.Button("Facebook", share.transform, ls.ShareViaFacebook);
        Button whatsapp = SceneKit.Button("WhatsApp", share.transform, ls.ShareViaWhatsApp);

        // The bonus levels button opens the "level_design" scene (not in this build; the game goes on).
        Button bonusLevels = SceneKit.Button("BonusLevels", t, rootUI.JumpLevelDesign);
        Button shopButton = SceneKit.Button("Shop", t, () => rootUI.ShowShopMenu(""));
        Text coins = SceneKit.Text("Coins", t, "0");
        Button addCoins = SceneKit.Button("AddCoins", t, () => rootUI.ShowShopMenu("3"));
        Text potions = SceneKit.Text("Potions", t, "0");
        Button addMilks = SceneKit.Button("AddMilks", t, () => rootUI.ShowShopMenu("3"));
        Button previous = SceneKit.Button("Previous", t);
        Button next = SceneKit.Button("Next", t);
        // The wheel of fortune is shown from the bonus button (its code listener does nothing).
        Button bonus = SceneKit.Button("Bonus", t, ls.ShowWheelOfFortune);

        SceneKit.Set(ls, "_shareArmatureComponent", share);
        SceneKit.Set(ls, "Content", content.GetComponent<RectTransform>());
        SceneKit.Set(ls, "Scroller", scroll.GetComponent<ScrollRect>());
        SceneKit.Set(ls, "world", world.GetComponent<RectTransform>());
        SceneKit.Set(ls, "nodeUI", nodes);
        SceneKit.Set(ls, "bonusLevels", bonusLevels);
        SceneKit.Set(ls, "shopButton", shopButton);
        SceneKit.Set(ls, "addCoins", addCoins);
        SceneKit.Set(ls, "addMilks", addMilks);
        SceneKit.Set(ls, "next", next);
        SceneKit.Set(ls, "previous", previous);
        SceneKit.Set(ls, "bonus", bonus);
        SceneKit.Set(ls, "facebook", facebook);
        SceneKit.Set(ls, "whatsapp", whatsapp);
        SceneKit.Set(ls, "coinsText", coins);
        SceneKit.Set(ls, "potionsText", potions);
        SceneKit.Set(ls, "shadow", shadow.GetComponent<RectTransform>());
        SceneKit.Set(rootUI, "levelSelecionUI", ls);
        go.SetActive(false);
    }
}
