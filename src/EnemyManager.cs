/*
 * Drives enemy spawning for a level. ParseData collects the EnemyCharacter children as templates,
 * sets their stats from the Enemy table, loads the level's LevelData rows into a queue of
 * comma-separated tokens and starts the GenerateEnemy coroutine. The coroutine takes the head
 * token once per tick and either spawns copies of templates or acts on negative control ids: hold,
 * give-away, delay, final wave and coin pouch. It raises the static Generated, BossGenerated and
 * FinalWave events as it goes. The freeze, tutorial and boss/final-wave paths stop and restart the
 * coroutine by name, while pause only makes ticks skip. enemyLeft rises per spawn and falls per
 * kill event, and a -1 token waits on it while LevelStats sums what the tokens hold.
 */
using BitStrap;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The three static events share this signature, but the bool means different things. Generated
/// gets whether the handled id was 0 to 9, false on pause, or the freeze flag on freeze.
/// BossGenerated and FinalWave are only raised with true.
/// </summary>
public delegate void EnemyManagerEvent(bool value);

public class EnemyManager : Singleton<EnemyManager>
{
    /// <summary>
    /// The events are static, so subscribers attach without needing the instance; they are raised
    /// from GenerateEnemy and the pause and freeze handlers.
    /// </summary>
    public static event EnemyManagerEvent Generated;
    public static event EnemyManagerEvent BossGenerated;
    public static event EnemyManagerEvent FinalWave;
    //working variable
    [SerializeField]
    private Transform enemies;

    /// <summary>
    /// Template list. When it is empty, ParseData fills it with the EnemyCharacter components of
    /// this object's direct children, and GetEnemyByName and GetEnemyByID search it.
    /// </summary>
    [SerializeField]
    private List<EnemyCharacter> enemyCharacterList;
    //working variable

    public int sortingOrder = 1000;
    /// <summary>
    /// StartSpawning resets both counters. sortingOrder grows by enemyGenerated after each spawn,
    /// so from 1000 three spawns give 1001, 1003 and 1006, and FloatingBoss reads it for its depth.
    /// </summary>
    public int sortingOrderNPC = 2000;

    /// <summary>
    /// The level node id used in the LevelData query; ParseData sets it and the boss and final-wave
    /// reloads reuse it.
    /// </summary>
    [SerializeField]
    private int currentLevelId;
    /// <summary>
    /// Token queue built by parseLevelDataFromDataBase. Index 0 is the current tick's token,
    /// GenerateEnemy removes it once handled, and the coroutine ends when the list is empty.
    /// </summary>
    [SerializeField]
    private List<string> _levelData;
    //working variable

    [SerializeField]
    private int totalEnemy;
    /// <summary>
    /// Live enemy count: it goes up per spawn and down per Enemykilled event and per child in
    /// RemoveAllEnemy, and a -1 token holds the queue while it is above zero.
    /// </summary>
    private int enemyLeft = 0;
    /// <summary>
    /// Spawns since StartSpawning; it only serves to step sortingOrder.
    /// </summary>
    private int enemyGenerated = 0;

    /// <summary>
    /// Ground y values that GetRandomPosition cycles through. Pos returns this same array, so
    /// changes made through it affect spawning.
    /// </summary>
    private float[] pos = { -0.75f, -1.35f, -2f };

    /// <summary>
    /// Set true only when GenerateEnemy empties the queue; StartSpawning clears it.
    /// </summary>
    private bool allSpawned = false;
    /// <summary>
    /// Index into pos for the next ground spawn, cycling 0, 1, 2.
    /// </summary>
    private int localCounter = 0;
    /// <summary>
    /// Replaced by a fresh LevelStats on every LevelData load, then filled by
    /// ParseIndividualElement.
    /// </summary>
    private LevelStats stats;

    //get functions
    public int TotalEnemy
    {
        get
        {
            return totalEnemy;
        }
    }
    public bool AllSpawned
    {
        get
        {
            return allSpawned;
        }
    }
    public float[] Pos
    {
        get
        {
            return this.pos;
        }
    }
    /// <summary>
    /// Returns the live queue, so callers see tokens disappear as the coroutine consumes them.
    /// </summary>
    public List<string> LevelData
    {
        get
        {
            return this._levelData;
        }
    }
    public LevelStats Stats
    {
        get
        {
            return this.stats;
        }
    }

    /// <summary>
    /// Protected so outside code cannot create the manager with new.
    /// </summary>
    protected EnemyManager() { }
    /// <summary>
    /// Every subscription made here is removed in OnDestroy, so a destroyed manager stops receiving
    /// these static events.
    /// </summary>
    private void Awake()
    {


        EnemyCharacter.Enemykilled += OnEnemyCharacterKilledHandler;
        Penguin.PenguinFreezed += OnPenguineFreez;
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;

        // Tutorial START and END both use the same handler; its bool argument decides whether
        // spawning stops or restarts.
        TutorialHandler.START += this.OnTutorialStartHandler;
        TutorialHandler.END += this.OnTutorialStartHandler;
    }

    private void OnTutorialStartHandler(bool PauseGamePlay)
    {
        // Unity's StopCoroutine with a string only stops coroutines started with that same string,
        // which is why every start of GenerateEnemy passes its name.
        if (PauseGamePlay)
            StopCoroutine("GenerateEnemy");
        else
            StartCoroutine("GenerateEnemy");
    }

    /// <summary>
    /// Entry point for a level, with levelId defaulting to 1. It fills the template list once, sets
    /// every template's stats from the Enemy table, reloads the level tokens with totalEnemy reset
    /// and then starts spawning.
    /// </summary>
    public void ParseData(int levelId = 1)
    {
        this.currentLevelId = levelId;
        if (enemyCharacterList == null)
        {
            enemyCharacterList = new List<EnemyCharacter>();
        }
        // Children are only collected on the first call; later calls keep the same templates and
        // initialize them again.
        if (this.enemyCharacterList.Count == 0)
            foreach (Transform character in this.transform)
            {
                if (character.GetComponent<EnemyCharacter>() != null)
                {
                    this.enemyCharacterList.Add(character.GetComponent<EnemyCharacter>());
                    character.gameObject.SetActive(false);
                }
            }
        SqliteDatabase sqlDB = new SqliteDatabase(GameData.DATABASE_NAME);
        string query = "select * from Enemy";
        DataTable dt = sqlDB.ExecuteQuery(query);
        List<DataRow> Rows = dt.Rows;
        // Rows whose Name matches no template are skipped, and GetEnemyByName logs the miss. Each
        // column is parsed from its string form, so a malformed value throws out of ParseData
        // before spawning starts.
        foreach (DataRow row in Rows)
        {
            string name = row["Name"].ToString();
            IEnemyCharacter enemyCharacter = GetEnemyByName(name);
            if (enemyCharacter != null)
            {
                enemyCharacter.Initialize(int.Parse(row["id"].ToString()),
                    name,
                    Convert.ToDouble(row["Health"].ToString()),
                    Convert.ToBoolean(row["CanFly"].ToString()),
                    Convert.ToDouble(row["Speed"].ToString()),
                    Convert.ToDouble(row["Interval"].ToString()),
                    int.Parse(row["Damage"].ToString()),
                    Convert.ToDouble(row["StopAt"].ToString()),
                    Convert.ToBoolean(row["CanShoot"].ToString()),
                    int.Parse(row["coins"].ToString()),
                    int.Parse(row["elixier_points"].ToString()));
            }
        }

        // Passing true resets totalEnemy and parses every token into stats and the enemy count.
        parseLevelDataFromDataBase(true);

        this.StartSpawning();
    }

    /// <summary>
    /// Rebuilds _levelData from the LevelData rows of currentLevelId, splitting each data value on
    /// commas and appending the tokens in row order. stats is replaced every time, but tokens go
    /// into stats and totalEnemy only when resetEnemy is true; with false the caller parses a
    /// trimmed list itself.
    /// </summary>
    private void parseLevelDataFromDataBase(bool resetEnemy = true)
    {
        SqliteDatabase sqlDB = new SqliteDatabase(GameData.DATABASE_NAME);
        string query = "select * from LevelData where node_id = " + currentLevelId;
        DataTable dt = sqlDB.ExecuteQuery(query);
        List<DataRow> Rows = dt.Rows;

        _levelData = new List<string>();
        stats = new LevelStats();

        if (resetEnemy)
            totalEnemy = 0;

        foreach (DataRow row in Rows)
        {
            if (row["data"] != null)
            {
                string data = row["data"].ToString();
                string[] info = data.Split(',');
                foreach (string i in info)
                {
                    _levelData.Add(i);

                    if (resetEnemy)
                    {
                        ParseIndividualElement(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Token grammar: "0" is an empty tick, a leading '-' marks a control token, and anything else
    /// is one or more enemies joined by '_', each written
    /// "id&gt;moreHealth&gt;version|dropId|dropCount".
    /// Example: "3&gt;1_5" adds enemies 3 and 5 and raises totalEnemy by 2.
    /// </summary>
    private void ParseIndividualElement(string s)
    {
        if (s.Equals(",") || s.Equals("0"))//32,29,0,0,18,0,24,0,12,0,30,33,0,0,16,0,26
            stats.addEmpty(s);
        else if (!s.StartsWith("-"))
        {
            string[] enemies_to_generate = s.Split('_');
            if (enemies_to_generate == null)
            {
                totalEnemy++;//for counter
                int id = int.Parse(s);
                stats.AddEnemy(GetEnemyByID(id));
            }
            else
            {
                foreach (string i in enemies_to_generate)
                {
                    // Only the part before '>' is the id; extra health, version and the '|' extras
                    // are not used for stats.
                    int id = int.Parse(i.Split('|')[0].Split('>')[0]);
                    stats.AddEnemy(GetEnemyByID(id));
                }
                this.totalEnemy += enemies_to_generate.Length;//for counter
            }

        }
        else//if levelData starts with -2 can be weapon/health/etc to be given away..
        {
            // Among control tokens only -2 parts feed stats. The weapon name is recorded with the
            // extra time from the third '|' field, written as count>time, and a repeated name
            // keeps the last value. Example: "-2|7|3>15" records the name for give-away 7 with 15.
            string[] enemies_to_generate = s.Split('_');
            foreach (string individualInfo in enemies_to_generate)
            {
                int giveAwayId = 0;
                int extraTime = 0;
                string[] tokenParts = individualInfo.Split('|');
                int enemyId = int.Parse(tokenParts[0].Split('>')[0]);

                if (enemyId == -2 && tokenParts.Length > 1)
                {
                    giveAwayId = int.Parse(tokenParts[1]);
                    if (tokenParts.Length > 2)
                    {
                        string[] countAndTime = tokenParts[2].Split('>');
                        if (countAndTime.Length == 2)
                        {
                            extraTime = int.Parse(countAndTime[1]);
                        }
                    }
                    string weaponName = WeaponsManager.Instance.GetGiveAwayWeaponName(giveAwayId);
                    this.stats.AddOtherStats(weaponName, extraTime);
                }
            }
        }
    }

    /// <summary>
    /// Resets every per-run counter and the pause flag, finds the child named "enemies" to parent
    /// spawns under, and starts the coroutine. ParseData calls it last.
    /// </summary>
    public void StartSpawning()
    {
        enemyLeft = 0;
        enemyGenerated = 0;
        paused = false;
        sortingOrder = 1000;
        sortingOrderNPC = 2000;
        localCounter = 0;
        allSpawned = false;
        this.enemies = this.transform.Find("enemies");
        StartCoroutine("GenerateEnemy");
    }

    /// <summary>
    /// Returns early while this object is inactive, since Unity cannot start a coroutine on an
    /// inactive object. Unfreezing restarts the coroutine from the current head of _levelData.
    /// </summary>
    private void OnPenguineFreez(bool freez)
    {
        if (!this.gameObject.activeSelf)
            return;
        if (freez)
            StopCoroutine("GenerateEnemy");
        else
            StartCoroutine("GenerateEnemy");

        if (Generated != null)
            Generated(freez);
    }


    /// <summary>
    /// Each kill event lowers enemyLeft by one, which lets a held -1 token pass once no live
    /// enemies remain.
    /// </summary>
    private void OnEnemyCharacterKilledHandler(IEnemyCharacter enemy, Weapon weapon, Vector3 Position)
    {
        enemyLeft--;
    }

    private bool paused = false; //variable for game pause
    // Pause the game during pause...
    private void OnGamePausedHandler()
    {
        paused = true; //change to value true
        // Subscribers get Generated(false) on pause; unpausing raises nothing, and the coroutine
        // keeps waiting through pause without handling tokens.
        if (Generated != null)
            Generated(false);
    }
    private void OnGameUnPausedHandler()
    {
        paused = false; //change to false
    }
    // Boss Fight ......!!!!
    public void GenrateBossSequence()
    {
        // Reloads the tokens without resetting totalEnemy, drops everything before the first token
        // exactly equal to "8", and parses the rest into the new stats. Example: tokens 3,0,8,5
        // become 8,5 and add 2 to totalEnemy. Without an "8" token the whole list is kept and
        // parsed.
        parseLevelDataFromDataBase(false);
        int index = _levelData.IndexOf("8");
        if (index > -1)
            _levelData.RemoveRange(0, index);

        foreach (string i in _levelData)
            ParseIndividualElement(i);

        StartCoroutine("GenerateEnemy");
    }

    /// <summary>
    /// Works like the boss sequence, but the cut point is the first token exactly equal to "-4",
    /// which GenerateEnemy handles as the final-wave marker.
    /// </summary>
    public void GenrateFinalWave()
    {
        parseLevelDataFromDataBase(false);
        int index = _levelData.IndexOf("-4");
        if (index > -1)
            _levelData.RemoveRange(0, index);

        foreach (string i in _levelData)
            ParseIndividualElement(i);

        StartCoroutine("GenerateEnemy");
    }

    /// <summary>
    /// Each pass handles the head token, then waits one second unless a -3 part set a different
    /// delay. While paused no token is handled but the wait still runs. When the list empties,
    /// allSpawned is set.
    /// </summary>
    private System.Collections.IEnumerator GenerateEnemy()
    {
        while (this._levelData.Count > 0)
        {
            float waitForSecond = 1f;
            if (!paused)//in order to pass when game is on pause
            {
                // A token can hold several '_'-joined parts, and all of them are handled in the
                // same frame.
                string levelEnemies = this._levelData[0]; //string for Level_Enamy
                string[] enemies_to_generate = levelEnemies.Split('_');
                bool continueOnSameIndex = false;

                foreach (string i in enemies_to_generate)
                {
                    //give-away id and count
                    int giveAwayId = 0;
                    int giveAwayCount = 0;
                    //get variables for extra health and version name ..
                    string[] tokenParts = i.Split('|');
                    // The text before the first '|' is id>moreHealth>version. Example: "4>20>2"
                    // gives id 4, moreHealth 20 and version "V2_", and "4>20" leaves version
                    // empty.
                    string[] info_split = tokenParts[0].Split('>');
                    int enemyId = int.Parse(info_split[0]);
                    int moreHealth = 0;
                    string version = String.Empty;
                    if (info_split.Length == 2)
                    {
                        moreHealth = int.Parse(info_split[1]);
                    }
                    if (info_split.Length == 3)
                    {
                        moreHealth = int.Parse(info_split[1]);
                        version = "V" + info_split[2] + "_";
                    }

                    // While enemies are alive, -1 keeps the token at the head. With none left the
                    // part falls through to the enemy branch, spawns nothing unless a template has
                    // that id, and the token is consumed.
                    if (enemyId == -1 && enemyLeft > 0)//if no enemy has been killed skip new enemy generation..
                        continueOnSameIndex = true;
                    else if (enemyId == -2)
                    {//get weapon whick can be given away while playing..
                        //give-away id
                        if (tokenParts.Length > 1)
                        {
                            // Give-away parts read -2|id|count>time. When the third field or its
                            // time is missing, count and time stay 0.
                            giveAwayId = int.Parse(tokenParts[1]);
                            int extraTime = 0;
                            if (tokenParts.Length > 2)
                            {
                                string[] countAndTime = tokenParts[2].Split('>');
                                giveAwayCount = int.Parse(countAndTime[0]);

                                if (countAndTime.Length == 2)
                                {
                                    extraTime = int.Parse(countAndTime[1]);
                                }
                            }

                            WeaponsUI weaponsUI = FindObjectOfType(typeof(WeaponsUI)) as WeaponsUI;
                            string weaponName = WeaponsManager.Instance.GetGiveAwayWeaponName(giveAwayId);
                            // Unless the unlock check below skips it, a first play (PlayedCount 0)
                            // gives the named weapon as written. On replays, ids -1 and -2 give it
                            // directly and other ids may give a random unlocked weapon instead.
                            int playedCount = NodesManager.Instance.GetNodeById(RootUI.selectedLevel).PlayedCount;
                            // Give-away ids of 50 or more are skipped once
                            // NPCManager reports the weapon unlocked.
                            if (giveAwayId >= 50 && NPCManager.Instance.isUnlocked(weaponName))
                            {
                                //already unlocked, nothing to give away..
                            }
                            else if (playedCount > 0)
                            {//unlck without any condition..

                                // Ids -1 and -2 hand out the named weapon directly.
                                if (giveAwayId == -1 || giveAwayId == -2)//Give whatever..
                                    weaponsUI.GenerateGiveAwayWeaponHolder(weaponName, giveAwayCount, extraTime);
                                else
                                {

                                    //choose randomly..

                                    List<string> unlockedWeapon = WeaponsManager.Instance.UnlockedWeapons;
                                    // The upper bound of int Random.Range is exclusive, so the
                                    // index falls between 1 and Count-1; with one weapon unlocked
                                    // nothing is given.
                                    int randomNumber = UnityEngine.Random.Range(1, unlockedWeapon.Count);

                                    if (randomNumber != 0 && randomNumber < unlockedWeapon.Count)
                                    {
                                        Weapon requestedWeapon = WeaponsManager.Instance.GetWeaponByName(weaponName);
                                        Weapon givingAwayWeapon = WeaponsManager.Instance.GetWeaponByName(unlockedWeapon[randomNumber]);
                                        string[] mainWeaponsForChar = WeaponsManager.Instance.MainCharWeapons;
                                        // The random weapon is handed out only when its name
                                        // appears in MainCharWeapons; otherwise this part gives
                                        // nothing.
                                        int index = Array.IndexOf(mainWeaponsForChar, givingAwayWeapon.Name);
                                        if (index > -1)
                                        {
                                            // Example: a written count of 5 rolls 1 to 4, say 3. A
                                            // primary weapon replacing a non-primary request then
                                            // gets 60, one replacing a primary request rerolls to
                                            // 1 or 2, and a non-primary weapon gets 1.
                                            giveAwayCount = UnityEngine.Random.Range(1, giveAwayCount);
                                            if (giveAwayCount != 0)
                                            {
                                                if (givingAwayWeapon.IsPrimary)
                                                {
                                                    if (requestedWeapon.IsPrimary)
                                                    {
                                                        giveAwayCount = UnityEngine.Random.Range(1, giveAwayCount);
                                                    }
                                                    else
                                                        giveAwayCount = giveAwayCount * 20;
                                                }
                                                else
                                                    giveAwayCount = 1;

                                                // The handed-out weapon's name replaces the
                                                // requested one before the holder is created.
                                                weaponName = givingAwayWeapon.Name;
                                                weaponsUI.GenerateGiveAwayWeaponHolder(weaponName, giveAwayCount, extraTime);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                                weaponsUI.GenerateGiveAwayWeaponHolder(weaponName, giveAwayCount, extraTime);
                        }
                    }
                    else if (enemyId == -3)//wait time..
                    {
                        if (tokenParts.Length > 1)
                        {
                            waitForSecond = (float)Convert.ToDouble(tokenParts[1]);//put deplay to generate next enemies..

                        }
                    }
                    else if (enemyId == -4)//Boss Sequence
                    {
                        // -4 changes the sound state and raises FinalWave(true); nothing spawns
                        // for it.
                        SoundManager.Instance.PlayState(SoundManager.State.Breaks);
                        if (FinalWave != null)
                            FinalWave(true);
                    }
                    else if (enemyId == -5)//coinPouch..
                    {
                        // -5 asks WeaponsUI for a coin pouch and is skipped when no WeaponsUI is
                        // in the scene.
                        WeaponsUI weaponsUI = FindObjectOfType(typeof(WeaponsUI)) as WeaponsUI;

                        if (weaponsUI != null)
                            weaponsUI.GenerateCoinPouchHolder();
                    }
                    else
                    {
                        // Any other id is an enemy, with optional drop id and count in the second
                        // and third '|' fields. Example: "5|3|2" passes dropId 3 and dropCount 2
                        // to Create.
                        int dropId = 0;
                        int dropCount = 0;


                        // While RootUI.cleared is set, drop id and drop count stay 0.
                        if (!RootUI.cleared)
                        {
                            if (tokenParts.Length > 1)
                            {
                                dropId = int.Parse(tokenParts[1]);
                            }

                            if (tokenParts.Length > 2)
                            {
                                dropCount = int.Parse(tokenParts[2]);
                            }
                        }

                        // Ids with no template spawn nothing and leave the counters unchanged, but
                        // Generated is still raised below.
                        EnemyCharacter enemy_aka_prefab = GetEnemyByID(enemyId);
                        if (enemy_aka_prefab != null)
                        {
                            EnemyCharacter spawnedEnemy = Instantiate(enemy_aka_prefab);
                            spawnedEnemy.gameObject.name = enemy_aka_prefab.name; //add a good indentification..
                            spawnedEnemy.Create(dropId, dropCount, moreHealth, version);
                            spawnedEnemy.transform.parent = this.enemies;

                            enemyGenerated++;
                            enemyLeft++;
                            sortingOrder += enemyGenerated;
                            //Publish Event..
                            if (enemyId == 8 && BossGenerated != null)
                            {
                                // Only id 8 raises BossGenerated, the same id GenrateBossSequence
                                // cuts at.
                                BossGenerated(true);
                            }
                        }
                    }


                    if (Generated != null)
                    {
                        // Raised for every part, spawned or not. Control ids and ids of 10 or more
                        // report false.
                        Generated(enemyId >= 0 && enemyId < 10);
                    }
                }

                // A held token stays whole, so any other parts in it run again on the next tick.
                if (!continueOnSameIndex)
                    this._levelData.RemoveAt(0);
            }
            //wait for certain amount of second..
            yield return new WaitForSeconds(waitForSecond);

        }
        // Only reached when the queue drains; stopping the coroutine by name leaves allSpawned
        // false.
        allSpawned = true;
    }

    /// <summary>
    /// Destroys every child of the enemies parent and returns how many there were. It lowers
    /// enemyLeft per child directly rather than through kill events. Unity defers Destroy to the
    /// end of the frame, so iterating the children stays valid.
    /// </summary>
    public int RemoveAllEnemy()
    {
        int counterForEnemyKilled = 0;
        foreach (Transform i in enemies)
        {
            enemyLeft--;
            counterForEnemyKilled++;
            Destroy(i.gameObject);
        }
        return counterForEnemyKilled;
    }

    /// <summary>
    /// Linear search that returns the first template whose Name matches exactly, or null, logging
    /// the miss when the list is not empty.
    /// </summary>
    public EnemyCharacter GetEnemyByName(string enemyName)
    {
        if (this.enemyCharacterList == null || this.enemyCharacterList.Count == 0)
            return null;
        foreach (EnemyCharacter enemy in this.enemyCharacterList)
        {
            if (enemy.Name.Equals(enemyName))
            {
                return enemy;
            }
        }
        Debug.Log("couldnt found: " + enemyName);
        return null;
    }
    /// <summary>
    /// The same search by Id, returning null without a log.
    /// </summary>
    public EnemyCharacter GetEnemyByID(int id)
    {
        if (this.enemyCharacterList == null || this.enemyCharacterList.Count == 0)
            return null;
        foreach (EnemyCharacter enemy in this.enemyCharacterList)
        {
            if (enemy.Id.Equals(id))
            {
                return enemy;
            }
        }
        return null;
    }

    /// <summary>
    /// Fliers start at (10, 0, 0). Ground enemies get x in 7 to 8 and the next y from pos, so three
    /// calls give -0.75, -1.35 and -2, then back to -0.75.
    /// </summary>
    public Vector3 GetRandomPosition(bool fly = false)
    {
        if (fly)
            return new Vector3(10f, 0f, 0f);

        float yPos = this.pos[localCounter];
        localCounter++;
        if (localCounter > 2)
            localCounter = 0;
        return new Vector3(UnityEngine.Random.Range(7f, 8f), yPos, 0f);
    }

    /// <summary>
    /// Stops the coroutine and removes every handler that Awake added; subclasses can extend it.
    /// </summary>
    protected virtual void OnDestroy()
    {
        StopCoroutine("GenerateEnemy");
        EnemyCharacter.Enemykilled -= OnEnemyCharacterKilledHandler;
        Penguin.PenguinFreezed -= OnPenguineFreez;
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;

        TutorialHandler.START -= this.OnTutorialStartHandler;
        TutorialHandler.END -= this.OnTutorialStartHandler;
    }
}

/// <summary>
/// Summary of a level's parsed tokens: the summed health and coins of enemy templates, a Total
/// counting enemies and "0" ticks, and give-away weapon names mapped to extra time.
/// </summary>
public class LevelStats
{
    private double health;
    private int coins;

    private Dictionary<string, int> others;
    public int Total { get; private set; }
    public LevelStats()
    {
        this.health = 0;
        this.coins = 0;
        this.Total = 0;

        this.others = new Dictionary<string, int>();
    }


    /// <summary>
    /// Adds one template's health and coins and counts it in Total.
    /// </summary>
    public void AddEnemy(IEnemyCharacter enemy)
    {
        this.health += enemy.Health;
        this.coins += enemy.Coins;

        this.Total++;
    }

    /// <summary>
    /// A repeated key overwrites the earlier value.
    /// </summary>
    public void AddOtherStats(string key, int value)
    {
        others[key] = value;
    }

    /// <summary>
    /// Only the exact token "0" counts in Total; "," adds nothing.
    /// </summary>
    public void addEmpty(string s)
    {
        if (s.Equals("0"))
            this.Total++;
    }

    public double Health
    {
        get
        {
            return this.health;
        }
    }

    public int Coins
    {
        get
        {
            return this.coins;
        }
    }

    /// <summary>
    /// Lists health, coins, each give-away entry on its own line, and Total, wrapped in a rich-text
    /// color tag.
    /// </summary>
    public override string ToString()
    {
        string other = "\nother data\n";
        foreach (KeyValuePair<string, int> pair in others)
        {
            other += pair.Key + " : " + pair.Value + "\n";
        }
        return string.Format("<color=#ff00ffff>" + string.Format("LevelEnemyStats:\nHealth={0}, Coins={1}{2}\nTotal={3}", Health, Coins, other, Total) + "</color>");
    }
}
