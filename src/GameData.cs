/*
 * Singleton holding player settings and counters, loaded from the GameSettings table and written
 * back when properties are assigned. Initialize reads the table. The boolean setters only write
 * after the database has been opened, while UserLevel, Coins, Potions, SaveKey and
 * GetKilledCountByKey open it themselves when needed. Coins and Potions raise static events when
 * their value actually changes. The constructor's defaults stay in effect until Initialize runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public delegate void CoinEvent(int value);

public sealed class GameData
{
	private bool isSoundOn;
	private bool isSfxOn;
	private bool isAdsOn;
    private bool isVibrationOn;
    private bool codeShared;
    private bool betaAccepted;

    private int coins;
    private int userLevel;
    private int potions;
    private int replayCoinsDevider;
    private int multikill;
    private int bonusUnlocksAtLevel;
    private int elixierFillTime;

    private SqliteDatabase database;

	/// <summary>
	/// BonusDaysData opens the same file, so both singletons share one database.
	/// </summary>
	public static string DATABASE_NAME = "RageMo_exlixier_on_time.db";

	private static GameData instance = null;
	private static readonly object padlock = new object();

	private GameData ()
	{
        coins = 0;
        potions= 5;
        multikill = 0;

		isSoundOn = true;
		isSfxOn = true;
		isAdsOn = true;
        isVibrationOn = true;
        replayCoinsDevider = 5;
        bonusUnlocksAtLevel = 2;
        elixierFillTime = 10;

        codeShared = false;
        betaAccepted = false;
        userLevel = 1;
		unityAdsId = "1707648";
	}

	public string unityAdsId { get; private set; }

	public static event CoinEvent CoinsChanged;
    public static event CoinEvent PotionsChanged;

    public static GameData Instance
	{
		get
		{
			lock (padlock)
			{
				if (instance == null)
				{
					instance = new GameData();
				}
				return instance;
			}
		}
	}

    /// <summary>
    /// Each row overwrites every field, so the last row wins, and an empty table leaves the
    /// constructor defaults in place. int.Parse throws if a numeric column holds non-numeric text.
    /// </summary>
    public void Initialize()
    {
        string tableName = "GameSettings";

        database = new SqliteDatabase(GameData.DATABASE_NAME);
        string query = "select * from " + tableName;
        DataTable dt = database.ExecuteQuery(query);

        foreach (DataRow dr in dt.Rows)
        {
            userLevel = int.Parse(dr["userLevel"].ToString());
            // Convert.ToBoolean accepts "True" and "False" in any letter case, which matches the
            // bool text that the setters store.
            isSoundOn = Convert.ToBoolean(dr["music"].ToString());
            isSfxOn = Convert.ToBoolean(dr["sfx"].ToString());
            isAdsOn = Convert.ToBoolean(dr["ad_choice"].ToString());
            codeShared = Convert.ToBoolean(dr["code_shared"].ToString());
            betaAccepted = Convert.ToBoolean(dr["betaAccepted"].ToString());
            isVibrationOn = Convert.ToBoolean(dr["vibrates"].ToString());


            coins = int.Parse(dr["coins"].ToString());
            potions = int.Parse(dr["potions"].ToString());
            multikill = int.Parse(dr["multikill"].ToString());

            replayCoinsDevider = int.Parse(dr["replay_coins_divider"].ToString());
            bonusUnlocksAtLevel = int.Parse(dr["bonus_unlocks_at_level"].ToString());
            elixierFillTime = int.Parse(dr["elixir_fill_time"].ToString());
        }
    }

	public void SaveKey(string key, bool achieved)
	{
		if(database == null){
			database = new SqliteDatabase(GameData.DATABASE_NAME);
		}

		// Doubling single quotes keeps the key inside the SQL string literal; a null key is
		// treated as an empty one.
		string safeKey = (key ?? "").Replace("'", "''");
		// The bool is stored as its text form, "True" or "False".
		string query = "UPDATE Objectives SET completed = '" + achieved + "' where key = '" + safeKey + "'";
		database.ExecuteNonQuery(query);
	}


	/// <summary>
	/// The listed ids all share the "Crate" icon; any other id gets a "_Black" suffix, so "Rifle"
	/// becomes "Rifle_Black".
	/// </summary>
	public string LockIcon(string id)
	{

		string key =id;
		switch(id){
		case "Shotgun":
		case "Mp5":
		case "M29":
		case "Moltov":
		case "Kamikaze Bee":
		case "Penguin":
		case "Handgun":
		case "Beaver":
		case "Pig":
		case "Chicken":
			key = "Crate";
			break;
		default:
			key = id+"_Black";
			break;
		}
		return key;
	}
		
	public bool IsSoundOn
	{
		get
		{
			return isSoundOn;
		}
		set
		{
			// Until Initialize or another method has opened the database, assigning this property
			// changes neither the stored value nor the field; the same holds for the other boolean
			// setters.
			if(database != null){
				string query = "UPDATE GameSettings SET music = '" + value + "'";
				database.ExecuteNonQuery(query);
				isSoundOn = value;
			}
		}
	}
		

	public bool IsSfxOn
	{
		get
		{
			return isSfxOn;
		}
		set
		{
			if(database != null){
				string query = "UPDATE GameSettings SET sfx = '" + value + "'";
				database.ExecuteNonQuery(query);
				isSfxOn = value;
			}
		}
	}

    public bool IsAdsOn
    {
        get
        {
            return isAdsOn;
        }
        set
        {
            if (database != null)
            {
                string query = "UPDATE GameSettings SET ad_choice = '" + value + "'";
                database.ExecuteNonQuery(query);
                isAdsOn = value;
            }
        }
    }

    public bool BetaAccepted
    {
        get
        {
            return betaAccepted;
        }
        set
        {
            if (database != null)
            {
                string query = "UPDATE GameSettings SET betaAccepted = '" + value + "'";
                database.ExecuteNonQuery(query);
                betaAccepted = value;
            }
        }
    }
		
	public bool CodeShared
	{
		get
		{
			return codeShared;
		}
		set
		{
			if(database != null){
				string query = "UPDATE GameSettings SET code_shared = '" + value + "'";
				database.ExecuteNonQuery(query);
				codeShared = value;
			}
		}
	}

    /// <summary>
    /// True only when the player allows ads and Unity Ads reports it is ready.
    /// </summary>
    public bool IsAdsAvailable
    {
        get
        {
            if (isAdsOn && Advertisement.IsReady())
            {
                return true;
            }
            return false;
        }
    }

    public bool IsVibrationOn
    {
        get
        {
            return isVibrationOn;
        }
        set
        {
            if (database != null)
            {
                string query = "UPDATE GameSettings SET vibrates = '" + value + "'";
                database.ExecuteNonQuery(query);
                isVibrationOn = value;
            }
        }
    }

    /// <summary>
    /// Returns the killed count from the first matching row, or 0 when no row matches.
    /// </summary>
    public int GetKilledCountByKey(string key)
	{
		string tableName = "Objectives";

		if(database == null){
			database = new SqliteDatabase(GameData.DATABASE_NAME);
		}

		string safeKey = (key ?? "").Replace("'", "''");
		string query = "select killed from " + tableName + " where key = '" + safeKey + "'";
		DataTable dt = database.ExecuteQuery(query);
		foreach (DataRow dr in dt.Rows)
		{
			return int.Parse(dr["killed"].ToString());
		}
		return 0;
	}

	public int UserLevel
	{
		get
		{
			return userLevel;
		}
		// Writes to the database on every assignment, even when the value is unchanged; only the
		// log line depends on a change.
		set
		{
            int lastUserLevel = userLevel;
            userLevel = value;
            if (lastUserLevel != userLevel) //if value has been changed
            {
                ConsoleApp.Log("setting userLevel " + value);
            }
			if(database == null){
				database = new SqliteDatabase(GameData.DATABASE_NAME);
			}
			string query = "update GameSettings set userLevel = " + userLevel;
			database.ExecuteNonQuery(query);
		}
	}

    public int Coins
    {
        get
        {
            return coins;
        }
        set
        {
            int lastCoins = coins;
            coins = value;

            // The event fires before the new value is saved, and only when the value actually
            // differs.
            if (lastCoins != coins && CoinsChanged != null)
            {
                CoinsChanged.Invoke(coins);
            }

            if (database == null)
            {
                database = new SqliteDatabase(GameData.DATABASE_NAME);
            }
            string query = "update GameSettings set coins = " + coins;
            database.ExecuteNonQuery(query);
        }
    }

    public int Potions
    {
        get
        {
            return potions;
        }
        set
        {
            int lastPotions = potions;
            potions = value;

            // Same order as Coins: notify on a change first, then always save.
            if (lastPotions != potions && PotionsChanged != null)
            {
                PotionsChanged.Invoke(potions);
            }

            if (database == null)
            {
                database = new SqliteDatabase(GameData.DATABASE_NAME);
            }
            string query = "update GameSettings set potions = " + potions;
            database.ExecuteNonQuery(query);
        }
    }

    /// <summary>
    /// Read-only after Initialize; these values come only from the GameSettings row.
    /// </summary>
    public int ReplayCoinsDevider
    {
        get
        {
            return replayCoinsDevider;
        }
    }

    public int Multikill
    {
        get
        {
            return multikill;
        }
    }

    public int BonusUnlocksAtLevel
    {
        get
        {
            return bonusUnlocksAtLevel;
        }
    }

    public int ElixierFillTime
    {
        get
        {
            return elixierFillTime;
        }
    }
}
