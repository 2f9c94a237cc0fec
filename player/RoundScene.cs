// The round side of the game scene, built in code as Unity would load it (see GameScene.cs for the convention):
// Game (GameInit, the hero prefab, the field), EnemyManager with its enemy templates, WeaponsUI with the weapon
// prefabs, HudUI, NPCManager and the NPC card bar, the pools, TutorialHandler, CardFoundHandler, ContinueUI,
// RoundInfo and the particle overlay. The prefabs and templates are in RoundPrefabs.cs.
//
// Layers and collision matrix (RoundScene.SetCollisionMatrix, called by GamePlayer.Boot):
//   0  Default: the field bounds, the weapon slots; an enemy during EnableForHit (0.2 s after a shot)
//   8  enemies (and the enemies' bullets): the bullets pass them unless EnableForHit moved them to 0
//   9  allies: the hero and the NPC helpers, so the shots that start inside them are not stopped
//   10 bullets (the hero's and the Pig's, and the thrown secondary weapons)
//   11 pickups: the give-away bubble and the coin pouch, which are tapped, not shot
// Bullets ignore 8, 9, 10 and 11.
using System;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the round side of the game scene: the objects a round uses, their Inspector references and
/// RootUI's round fields (game, hudUI, continueUI, roundInfo, partcleImage).
/// </summary>
public static partial class RoundScene
{
    public const int EnemyLayer = 8;
    public const int AllyLayer = 9;
    public const int BulletLayer = 10;
    public const int PickupLayer = 11;

    /// <summary>The project's 2D collision matrix (GamePlayer.Boot calls it after Host.Reset).</summary>
    public static void SetCollisionMatrix()
    {
        Physics2D.IgnoreLayerCollision(BulletLayer, EnemyLayer);
        Physics2D.IgnoreLayerCollision(BulletLayer, AllyLayer);
        Physics2D.IgnoreLayerCollision(BulletLayer, BulletLayer);
        Physics2D.IgnoreLayerCollision(BulletLayer, PickupLayer);
    }

    /// <summary>Where the hero stands: enemies walk to (-5.4, -1) and must touch him there.</summary>
    static readonly Vector3 HeroPosition = new Vector3(-6.5f, -1f, 0f);

    /// <summary>
    /// Builds the round side; its roots are registered with SceneKit.Root and activated by GameScene.
    /// Returns GameInit, which the win and lose screens reference.
    /// </summary>
    public static GameInit Build(RootUI rootUI)
    {
        BuildPrefabs();

        HudUI hudUI = BuildHud();
        BuildNpcs(hudUI.transform);
        GameInit game = BuildGame(rootUI, hudUI);
        BuildEnemyManager(game.transform);
        BuildPools();
        BuildTutorialHandler();
        BuildCardFoundHandler();
        ContinueUI continueUI = BuildContinueUI(rootUI);

        // RoundInfo: the level's title and description, faded in at round start.
        GameObject roundInfo = SceneKit.Root("RoundInfo", typeof(RectTransform), typeof(CanvasGroup));
        SceneKit.Text("TitleText", roundInfo.transform, "");
        SceneKit.Text("DescriptionText", roundInfo.transform, "");

        // The full-screen overlay that fades in while a penguin freezes the field.
        GameObject particle = SceneKit.Root("ParticleSystem", typeof(RectTransform), typeof(Image));

        SceneKit.Set(rootUI, "game", game);
        SceneKit.Set(rootUI, "hudUI", hudUI);
        SceneKit.Set(rootUI, "continueUI", continueUI);
        SceneKit.Set(rootUI, "roundInfo", roundInfo.GetComponent<CanvasGroup>());
        SceneKit.Set(rootUI, "partcleImage", particle.GetComponent<Image>());
        return game;
    }

    // ----------------------------------------------------------------------------------------------
    // Game: GameInit, the field and the weapon slots
    // ----------------------------------------------------------------------------------------------

    static GameInit BuildGame(RootUI rootUI, HudUI hudUI)
    {
        // GameInit.Awake deactivates "Game"; StartRound activates it for each round.
        GameObject game = SceneKit.Root("Game", typeof(GameInit));
        GameInit gameInit = game.GetComponent<GameInit>();
        Transform t = game.transform;

        UnityArmatureComponent front = SceneKit.Obj("Front", t, typeof(UnityArmatureComponent)).GetComponent<UnityArmatureComponent>();
        UnityArmatureComponent house = SceneKit.Obj("House", t, typeof(UnityArmatureComponent)).GetComponent<UnityArmatureComponent>();

        // The field's static objects, shown from the first round on: the bounds that stop stray bullets.
        GameObject statics = SceneKit.Obj("StaticObjects", t);
        Bounds("Top", statics.transform, new Vector3(0f, 6f, 0f), new Vector2(24f, 1f));
        Bounds("Ground", statics.transform, new Vector3(0f, -6f, 0f), new Vector2(24f, 1f));
        Bounds("Right", statics.transform, new Vector3(11f, 0f, 0f), new Vector2(1f, 13f));
        statics.SetActive(false);

        ParticleSystem snow = SceneKit.Obj("Snow", t, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        BuildWeaponsUI(t, hudUI);

        SceneKit.Set(gameInit, "mainChar", heroPrefab);
        SceneKit.Set(gameInit, "rootUI", rootUI);
        SceneKit.Set(gameInit, "_frontArmatureComponent", front);
        SceneKit.Set(gameInit, "_houseArmatureComponent", house);
        SceneKit.Set(gameInit, "staticObjects", statics);
        SceneKit.Set(gameInit, "particle", snow);
        return gameInit;
    }

    static void Bounds(string name, Transform parent, Vector3 position, Vector2 size)
    {
        GameObject go = SceneKit.Obj(name, parent, position, typeof(BoxCollider2D));
        go.tag = "bounds";
        go.GetComponent<BoxCollider2D>().size = size;
    }

    /// <summary>
    /// The weapon slots at the bottom left of the field (world objects: the code raycasts them). Each slot has
    /// a collider tagged "slots" and its count Text as child 0, so the icon placed in it is child 1.
    /// </summary>
    static void BuildWeaponsUI(Transform game, HudUI hudUI)
    {
        GameObject go = SceneKit.Obj("WeaponsUI", game, typeof(WeaponsUI));
        WeaponsUI weaponsUI = go.GetComponent<WeaponsUI>();
        Transform t = go.transform;

        Slot(weaponsUI, "base_1", "primary_base_1_text", new Vector3(-8.6f, -4.5f, 0f), true);
        Slot(weaponsUI, "base_2", "primary_base_2_text", new Vector3(-7.4f, -4.5f, 0f), true);
        Slot(weaponsUI, "secondary_base_1", "secondary_base_1_text", new Vector3(-5.9f, -4.5f, 0f), false);
        Slot(weaponsUI, "secondary_base_2", "secondary_base_2_text", new Vector3(-4.7f, -4.5f, 0f), false);
        Slot(weaponsUI, "secondary_base_3", "secondary_base_3_text", new Vector3(-3.5f, -4.5f, 0f), false);

        Transform weapons = SceneKit.Obj("Weapons", t).transform;
        Transform giveAways = SceneKit.Obj("GiveAways", t).transform;

        SceneKit.Set(weaponsUI, "primaryBases", new List<Transform>());
        SceneKit.Set(weaponsUI, "secondaryBases", new List<Transform>());
        SceneKit.Set(weaponsUI, "hudUI", hudUI);
        SceneKit.Set(weaponsUI, "giveAwayWeaponHolder", giveAwayHolderPrefab);
        SceneKit.Set(weaponsUI, "coinPouchHolder", coinPouchPrefab);
        weaponsUI.weaponIcons = new List<Transform>(weaponIconPrefabs);
        weaponsUI.secondaryWeapons = secondaryWeaponPrefabs.ToArray();
        weaponsUI.giveAwayWeapons = new List<GiveAwayWeapon>(giveAwayPrefabs);
        SceneKit.Set(weaponsUI, "weaponsContainer", weapons);
        SceneKit.Set(weaponsUI, "giveAwayContainers", giveAways);
        SceneKit.Set(weaponsUI, "countList", new List<Text>());
    }

    /// <summary>A slot under WeaponsUI, set as its field (name) with its count Text (textField).</summary>
    static void Slot(WeaponsUI weaponsUI, string name, string textField, Vector3 position, bool primary)
    {
        Transform parent = weaponsUI.transform;
        // A primary slot's Animator plays the selection of its icon (WeaponsUI.MainCharWeaponChanged).
        GameObject go = primary
            ? SceneKit.Obj(name, parent, position, typeof(BoxCollider2D), typeof(Animator))
            : SceneKit.Obj(name, parent, position, typeof(BoxCollider2D));
        go.tag = "slots";
        go.GetComponent<BoxCollider2D>().size = new Vector2(1.1f, 1.1f);
        Text count = SceneKit.Text("Text", go.transform, "");
        count.transform.position = position + new Vector3(0f, -0.45f, 0f);
        SceneKit.Set(weaponsUI, name, go.transform);
        SceneKit.Set(weaponsUI, textField, count);
    }

    // ----------------------------------------------------------------------------------------------
    // EnemyManager and its templates
    // ----------------------------------------------------------------------------------------------

    /// <summary>
    /// Under "Game": hidden with it when a round ends (MainChar.CleanUp -> GameInit.Hide), which stops the
    /// spawning coroutine, so a lost or quit round spawns no more waves and a new round runs a single one.
    /// </summary>
    static void BuildEnemyManager(Transform game)
    {
        GameObject go = SceneKit.Obj("EnemyManager", game, typeof(EnemyManager));
        EnemyManager manager = go.GetComponent<EnemyManager>();
        Transform t = go.transform;
        Transform enemies = SceneKit.Obj("enemies", t).transform;

        // One template per Enemy row, named after Enemy.Name; ParseData binds the rows and keeps them inactive.
        EnemyCharacter minion = Enemy<MinionCharacter>("Minion", t);
        EnemyCharacter driller = Enemy<DrillerCarCharacter>("DrillerCar", t);
        DrillerCarShieldedCharacter shielded = Enemy<DrillerCarShieldedCharacter>("DrillerCarShielded", t);
        SceneKit.Set(shielded, "SmokeAnimation", Effect("MetalShatter"));
        SceneKit.Set(shielded, "refrenceEnemy", driller);
        Gunner gunner = Enemy<Gunner>("Gunner", t);
        SceneKit.Set(gunner, "Bullet", enemyBulletPrefab);
        FlyChar flyChar = Enemy<FlyChar>("FlyChar", t);
        SceneKit.Set(flyChar, "Bullet", enemyBulletPrefab);
        FlyBombCharacter flyBomb = Enemy<FlyBombCharacter>("FlyBomb", t);
        SceneKit.Set(flyBomb, "blast", Effect("FlyBombBlast"));
        LarvaRiderCharacter larva = Enemy<LarvaRiderCharacter>("LarvaRider", t);
        SceneKit.Set(larva, "BlastAnimation", Effect("LarvaBlast"));
        SceneKit.Set(larva, "blastState", "Blast");
        // The boss keeps its template position (Create passes positionOverride): it drifts in from the right.
        FloatingBoss boss = Enemy<FloatingBoss>("FloatingBoss", t, new Vector2(2f, 3f));
        boss.transform.position = new Vector3(10.5f, 0f, 0f);
        SceneKit.Set(boss, "floatState", "FloatingBoss_Float");
        SceneKit.Set(boss, "AppeareState", "FloatingBoss_Appear");

        SceneKit.Set(manager, "enemies", enemies);
        SceneKit.Set(manager, "enemyCharacterList", new List<EnemyCharacter>());
    }

    /// <summary>
    /// An enemy template: armature and mesh renderer (its art, seen by the camera), a trigger box on layer 8
    /// tagged "enemy", and the health bar "Base/Scaler/UI". Inactive: copies are activated by Create.
    /// </summary>
    static T Enemy<T>(string name, Transform manager, Vector2? size = null) where T : EnemyCharacter
    {
        GameObject go = SceneKit.Obj(name, manager, typeof(BoxCollider2D), typeof(UnityArmatureComponent), typeof(MeshRenderer), typeof(T));
        go.tag = "enemy";
        go.layer = EnemyLayer;
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        box.size = size ?? new Vector2(1f, 1.5f);
        box.isTrigger = true;

        float top = box.size.y / 2f + 0.3f;
        GameObject bar = SceneKit.Obj("Base", go.transform, new Vector3(0f, top, 0f), typeof(SpriteRenderer));
        GameObject scaler = SceneKit.Obj("Scaler", bar.transform, new Vector3(0f, top, 0f));
        SceneKit.Obj("UI", scaler.transform, new Vector3(0f, top, 0f), typeof(SpriteRenderer));

        T enemy = go.GetComponent<T>();
        SceneKit.Set(enemy, "_armatureComponent", go.GetComponent<UnityArmatureComponent>());
        SceneKit.Set(enemy, "charCollider", box);
        SceneKit.Set(enemy, "healthTransform", bar.transform);
        SceneKit.Set(enemy, "healthBar", scaler.transform);
        SceneKit.Set(enemy, "walkState", name + "_Walk");
        SceneKit.Set(enemy, "attackState", name + "_Attack");
        SceneKit.Set(enemy, "deathState", name + "_Death");
        go.SetActive(false);
        return enemy;
    }

    // ----------------------------------------------------------------------------------------------
    // HUD, NPCs, pools, tutorial, card found, continue
    // ----------------------------------------------------------------------------------------------

    /// <summary>The in-game HUD (screen-space canvas: positions in screen pixels).</summary>
    static HudUI BuildHud()
    {
        GameObject go = SceneKit.Root("HudUI", typeof(RectTransform), typeof(HudUI));
        HudUI hud = go.GetComponent<HudUI>();
        GameObject panel = SceneKit.UI("Panel", go.transform);
        Button pause = SceneKit.Button("Pause", panel.transform);
        pause.transform.position = new Vector3(60f, 1020f, 0f);
        GameObject head = SceneKit.UI("HeadIcon", panel.transform);
        head.transform.position = new Vector3(100f, 1000f, 0f);
        Image healthBar = SceneKit.Image("HealthBar", panel.transform);
        healthBar.transform.position = new Vector3(300f, 1000f, 0f);
        Text healthText = SceneKit.Text("HealthText", panel.transform, "100/100");
        healthText.transform.position = new Vector3(300f, 1000f, 0f);
        Text coins = SceneKit.Text("CoinsText", panel.transform, "0");
        coins.transform.position = new Vector3(1750f, 1000f, 0f);
        Text potions = SceneKit.Text("PotionsText", panel.transform, "0");
        potions.transform.position = new Vector3(1550f, 1000f, 0f);
        Text quiverText = SceneKit.Text("QuiverText", panel.transform, "");
        quiverText.transform.position = new Vector3(300f, 940f, 0f);

        // One QuiverManager per weapon with a clip, with a child (Animator) per slot it can show.
        List<QuiverManager> quivers = new List<QuiverManager>();
        int[] slots = { 11, 30, 6, 12 };
        for (int i = 0; i < PrimaryWeaponNames.Length; i++)
        {
            GameObject q = SceneKit.UI(PrimaryWeaponNames[i], panel.transform, typeof(QuiverManager));
            q.transform.position = new Vector3(300f, 960f, 0f);
            for (int n = 1; n <= slots[i]; n++)
                SceneKit.UI(n.ToString(), q.transform, typeof(Animator));
            quivers.Add(q.GetComponent<QuiverManager>());
        }

        SceneKit.Set(hud, "panel", panel);
        SceneKit.Set(hud, "pauseButton", pause);
        SceneKit.Set(hud, "healthBar", healthBar);
        SceneKit.Set(hud, "healthText", healthText);
        SceneKit.Set(hud, "headIcon", head.transform);
        SceneKit.Set(hud, "coinsText", coins);
        SceneKit.Set(hud, "potionsText", potions);
        SceneKit.Set(hud, "quivers", quivers);
        SceneKit.Set(hud, "quiverText", quiverText);
        return hud;
    }

    /// <summary>NPCManager with the helper templates, and the NPC card bar (a child of HudUI, outside its panel).</summary>
    static void BuildNpcs(Transform hud)
    {
        GameObject go = SceneKit.Root("NPCManager", typeof(NPCManager));
        Transform t = go.transform;
        Transform npcs = SceneKit.Obj("npcs", t).transform;
        Type[] helpers = { typeof(Beaver), typeof(Pig), typeof(Chicken) };
        foreach (Type type in helpers)
        {
            GameObject npc = SceneKit.Obj(type.Name, t, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(UnityArmatureComponent), type);
            npc.tag = "NPC";
            npc.layer = AllyLayer;
            BoxCollider2D box = npc.GetComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 1.2f);
            box.isTrigger = true;
            npc.GetComponent<Rigidbody2D>().isKinematic = true;
            Component character = npc.GetComponent(type);
            SceneKit.Set(character, "_armatureComponent", npc.GetComponent<UnityArmatureComponent>());
            SceneKit.Set(character, "charCollider", box);
            if (type == typeof(Pig))
            {
                GameObject hand = SceneKit.Obj("hand", npc.transform, new Vector3(0.4f, 0.3f, 0f));
                SceneKit.Set(character, "hand", hand.transform);
                ((Pig)character).BulletRef = bulletPrefab;
            }
            npc.SetActive(false);
        }
        SceneKit.Set(go.GetComponent<NPCManager>(), "npcs", npcs);
        SceneKit.Set(go.GetComponent<NPCManager>(), "npcCharacterList", new List<NPCCharacter>());

        GameObject bar = SceneKit.UI("NPCHudUI", hud, typeof(NPCHudUI));
        bar.transform.position = new Vector3(960f, 90f, 0f);
        NPCHudUI npcHud = bar.GetComponent<NPCHudUI>();
        List<NPCCard> cards = new List<NPCCard>();
        for (int i = 0; i < helpers.Length; i++)
        {
            Button button = SceneKit.Button(helpers[i].Name, bar.transform);
            button.transform.position = new Vector3(840f + 120f * i, 90f, 0f);
            NPCCard card = button.gameObject.AddComponent<NPCCard>();
            button.onClick.AddListener(card.DispatchEvent);
            Image gray = SceneKit.Image("grayScale", button.transform);
            Text cost = SceneKit.Text("Text", button.transform, "");
            SceneKit.Set(card, "fillImage", gray);
            SceneKit.Set(card, "textValue", cost);
            card.npcHud = npcHud;
            cards.Add(card);
        }
        SceneKit.Set(npcHud, "cards", cards);
    }

    static void BuildPools()
    {
        GameObject tap = SceneKit.Root("TapObjectPool", typeof(TapObjectPool));
        TapObjectPool tapPool = tap.GetComponent<TapObjectPool>();
        SceneKit.Set(tapPool, "pooledObject", tapPrefab);
        tapPool.multikillObject = multikillPrefab;

        GameObject message = SceneKit.Root("MessagePool", typeof(MessagePool));
        SceneKit.Set(message.GetComponent<MessagePool>(), "pooledObject", messagePrefab);
    }

    static void BuildTutorialHandler()
    {
        GameObject go = SceneKit.Root("TutorialHandler", typeof(TutorialHandler));
        GameObject hint = SceneKit.Obj("Hint", go.transform);
        Text text = SceneKit.Text("Text", hint.transform, "");
        hint.SetActive(false);
        SceneKit.Set(go.GetComponent<TutorialHandler>(), "hint", hint);
        SceneKit.Set(go.GetComponent<TutorialHandler>(), "descriptionText", text);
    }

    /// <summary>The card-found animation: RootUI initializes it (it then hides itself until a card is found).</summary>
    static void BuildCardFoundHandler()
    {
        GameObject go = SceneKit.Root("CardFoundHandler", typeof(RectTransform), typeof(CardFoundHandler));
        UnityArmatureComponent armature = SceneKit.Armature("Armature", go.transform);
        SceneKit.Set(go.GetComponent<CardFoundHandler>(), "_armatureComponent", armature);
    }

    /// <summary>
    /// The continue offer (a PopupBase). It opens while Time.timeScale is 0, so it has no armature: the
    /// background fade (unscaled DOTween) brings the buttons in and starts the 5 second meter.
    /// </summary>
    static ContinueUI BuildContinueUI(RootUI rootUI)
    {
        ContinueUI continueUI = SceneKit.Popup<ContinueUI>("ContinueUI", null);
        Transform t = continueUI.transform;
        SceneKit.Text("Title", t, "Continue?");
        Image meter = SceneKit.Image("Meter", t);
        Button buy = SceneKit.Button("Buy", t);
        SceneKit.Text("Text", buy.transform, "Use potions");
        Text buyCost = SceneKit.Text("BuyCost", buy.transform, "1");
        Button watch = SceneKit.Button("Watch", t);
        SceneKit.Text("Text", watch.transform, "Watch ad");

        SceneKit.Set(continueUI, "rootUI", rootUI);
        SceneKit.Buttons(continueUI, buy, watch);
        SceneKit.Set(continueUI, "meter", meter);
        SceneKit.Set(continueUI, "buyButton", buy);
        SceneKit.Set(continueUI, "watchButton", watch);
        SceneKit.Set(continueUI, "buyCost", buyCost);
        return continueUI;
    }
}
