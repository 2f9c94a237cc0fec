/*
 * Weapon holds one weapon's data: id, name, damage and upgrade cost for each level, and count. It
 * also keeps JSON parsed from cost_per_weapon into priceData and from extra into extraData.
 * Derived properties choose values by currentLevel. Weapon id 1 instead reads a "secondary_weapon"
 * object in extraData, with a current_level and comma-separated prices, and weapon id 4 divides
 * its damage by a step count. The Count and CurrentLevel setters and UpdateCount write straight to
 * the Weapons table through a SqliteDatabase opened on first use. The Count setter may also fill a
 * free slot in the Player row and raise WeaponUnlocked, WeaponThrown and CountChanged.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public delegate void WeaponEvents(Weapon weapon);

[Serializable]
public class Weapon {
	
	/// <summary>
	/// Static events are shared by all Weapon instances.
	/// </summary>
	public static event WeaponEvents CountChanged;
	public static event WeaponEvents WeaponThrown;
	public static event WeaponEvents WeaponUnlocked;
	
	protected string name;
	public string Name
	{
		get{
			return name;
		}
	}
	
	protected string subTitle;
	protected string description;
	protected string extra;
	
	/// <summary>
	/// For id 1 with secondary_weapon data, the price is prices[current_level]: with "100,250,500",
	/// level 1 costs 250 and level 3 returns 0. Otherwise the priceData entry for currentLevel is
	/// multiplied by buy_multiplier: an entry of 1.5 times 5 gives 7, since the cast truncates 7.5.
	/// </summary>
	public int RequiredCoinsForAmmoCountChange {
		get {
			
			if(id == 1 && extraData != null && extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null)
			{
				Dictionary<string, object> quiverExtraData = (Dictionary<string, object>)extraData["secondary_weapon"];
				int level = 0;
				string[] prices = null;
				if(quiverExtraData.ContainsKey("current_level"))
				{
					level = Convert.ToInt32(quiverExtraData["current_level"]);
				}
				if(quiverExtraData.ContainsKey("prices"))
				{
					prices = Convert.ToString(quiverExtraData["prices"]).Split(new char[] {','});
				}
				
				if(level < prices.Length)
				{
					return Convert.ToInt32(prices[level]);
				}else{
					return 0;	
				}
			}

			float multiplier = 1f;
			if(priceData != null && priceData.ContainsKey(currentLevel.ToString()))
			{
				multiplier = (float)Convert.ToDouble(priceData[currentLevel.ToString()]);
			}
			return (int)(multiplier * buy_multiplier);
		}
		
	}
	
	/// <summary>
	/// Returns the cost of reaching the next level: currentLevel 0 reads upgrade_level_1 and 5
	/// reads upgrade_level_6. At level 6 or above it returns 0.
	/// </summary>
	public int RequiredCoinsForLevelupgrade {
		get {
			int cost = 0;
			switch (currentLevel) {
				case 0:
				cost = upgrade_level_1;
				break;
				
				case 1:
				cost = upgrade_level_2;
				break;
				
				case 2:
				cost = upgrade_level_3;
				break;
				
				case 3:
				cost = upgrade_level_4;
				break;
				
				case 4:
				cost = upgrade_level_5;
				break;
				
				case 5:
				cost = upgrade_level_6;
				break;
				
				default:
				break;
				
			}
			return cost;
		}
	}
	
	/// <summary>
	/// Levels 0 to 6 map to their damage fields, and any other level gives 0.
	/// </summary>
	public double Damage {
		get {
			double dmg = 0;
			switch (currentLevel) {
				
				case 0:
				dmg = damage_level_0;
				break;
				
				case 1:
				dmg = damage_level_1;
				break;
				
				case 2:
				dmg = damage_level_2;
				break;
				
				case 3:
				dmg = damage_level_3;
				break;
				
				case 4:
				dmg = damage_level_4;
				break;
				
				case 5:
				dmg = damage_level_5;
				break;
				
				case 6:
				dmg = damage_level_6;
				break;
			}
			
			// Weapon id 4 reports damage per step, with 10 steps unless slow_damage sets them. For
			// example, 50 damage over 10 steps gives 5.
			if(id == 4)
			{
				int steps = 10;
				if(extraData != null && extraData.ContainsKey("slow_damage") && extraData["slow_damage"] != null)
				{
					Dictionary<string, object> slowExtraData = (Dictionary<string, object>)extraData["slow_damage"];
					if(slowExtraData.ContainsKey("steps"))
					{
						steps = Convert.ToInt32(slowExtraData["steps"]);
					}
				}
				return dmg/ steps;
			}
			
			return dmg;
		}
	}

	/// <summary>
	/// Id 1 can upgrade while current_level is below the number of prices. Other weapons can
	/// upgrade while one more purchase stays within max_weapon: a count of 196 plus 5 makes 201,
	/// over 200, so the result is false.
	/// </summary>
	public bool CanUpgradeCount {
		get {
			if(id == 1 && extraData != null && extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null)
			{
				Dictionary<string, object> quiverExtraData = (Dictionary<string, object>)extraData["secondary_weapon"];
				int level = 0;
				string[] prices = null;
				if(quiverExtraData.ContainsKey("current_level"))
				{
					level = Convert.ToInt32(quiverExtraData["current_level"]);
				}
				if(quiverExtraData.ContainsKey("prices"))
				{
					prices = Convert.ToString(quiverExtraData["prices"]).Split(new char[] {','});
				}
				return level < prices.Length;
			}
			return count + buy_multiplier <= max_weapon;
		}
		
	}

	public bool CanUpgradeLevel {
		get {
			// Levels run from 0 to 6, the highest one with a damage field.
			return currentLevel < 6;
		}
	}

	public bool IsPrimary {
		get {
			return primary;
		}
	}
	#region Protected Vars	
	protected bool primary;
	protected int id;
	protected int currentLevel = 0;
	protected bool has_quiver;
	protected int quiver_max;
	public int signature = 0;
	protected int count = 0;
	protected int upgrade_level_1;
	protected int upgrade_level_2;
	protected int upgrade_level_3;
	protected int upgrade_level_4;
	protected int upgrade_level_5;
	protected int upgrade_level_6;
	protected int max_weapon;
	protected int buy_multiplier;
	protected int buy_cost;
	protected double spawn_time = 0;
	protected double damage_level_0 = 0;
	protected double damage_level_1 = 0;
	protected double damage_level_2 = 0;
	protected double damage_level_3 = 0;
	protected double damage_level_4 = 0;
	protected double damage_level_5 = 0;
	protected double damage_level_6 = 0;
	protected string cost_per_weapon;
	protected SqliteDatabase database;
	protected Dictionary<string, object> extraData;
	protected Dictionary<string, object> priceData;
	#endregion

	#region Constructor
	public Weapon(int id, string name, bool primary, string subTitle, string description, int count, int currentLevel, 
		double damage_level_0, double damage_level_1, double damage_level_2,
		double damage_level_3, double damage_level_4, double damage_level_5, double damage_level_6, 
		int upgrade_level_1, int upgrade_level_2, int upgrade_level_3, 
		int upgrade_level_4, int upgrade_level_5, int upgrade_level_6, double spawn_time = 0, 
              string cost_per_weapon = "", int max_weapon = 200, int buy_multiplier = 5, bool has_quiver = false, int quiver_max= 0, int buy_cost = 1000, string extra = null) {
		this.id = id;
		this.name = name;
		this.primary = primary;
		this.subTitle = subTitle;
		this.description = description;
		this.currentLevel = currentLevel;
		
		this.damage_level_0 = damage_level_0;
		this.damage_level_1 = damage_level_1;
		this.damage_level_2 = damage_level_2;
		this.damage_level_3 = damage_level_3;
		this.damage_level_4 = damage_level_4;
		this.damage_level_5 = damage_level_5;
		this.damage_level_6 = damage_level_6;
		
		this.upgrade_level_1 = upgrade_level_1;
		this.upgrade_level_2 = upgrade_level_2;
		this.upgrade_level_3 = upgrade_level_3;
		this.upgrade_level_4 = upgrade_level_4;
		this.upgrade_level_5 = upgrade_level_5;
		this.upgrade_level_6 = upgrade_level_6;
		
		this.spawn_time = spawn_time;
		this.count = count;
		this.cost_per_weapon = cost_per_weapon;
		// Parsed once here. The properties check priceData for null before use.
		priceData = (Dictionary<string, object>)Json.Deserialize(cost_per_weapon);
		this.max_weapon = max_weapon;
		this.buy_multiplier = buy_multiplier;
		this.has_quiver = has_quiver;
		this.quiver_max = quiver_max;
		this.buy_cost = buy_cost;
		this.extra = extra;
		// extraData stays null when no extra JSON is given.
		if(extra != null)
		{
			extraData = (Dictionary<string, object>) Json.Deserialize(extra);
		}
	}
	#endregion
	#region Public Properties
	public int Id {
		get {
			return id;
		}
	}

	public double SpawnTime {
		get {
			return spawn_time;
		}
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Ids other than 1 add buy_multiplier to count and store the counts column. Id 1 raises
	/// current_level inside secondary_weapon and stores the re-serialized extra JSON.
	/// </summary>
	public void UpdateCount()
	{
		if(database == null)
		{
			database =  new SqliteDatabase(GameData.DATABASE_NAME);
		}
		if(id != 1)
			count += buy_multiplier;
		
		string queryText = null;
		if(id == 1)
		{
			if(extraData != null && extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null)
			{
				extra = Json.Serialize(extraData);
				Dictionary<string, object> quiverExtraData = (Dictionary<string, object>)extraData["secondary_weapon"];
				int level = 0;
				if(quiverExtraData.ContainsKey("current_level"))
				{
					level = Convert.ToInt32(quiverExtraData["current_level"]);
					level ++;
					// Stored as a string. Convert.ToInt32 reads it back the same as a number.
					quiverExtraData["current_level"] = level.ToString();
					extraData["secondary_weapon"] = quiverExtraData;	
				}
				extra = Json.Serialize(extraData);
			}
			queryText = "update Weapons set extra = '"+ EscapeSql(extra) +"' where id = "+this.id;
		}else{
			queryText = "update Weapons set counts = "+ count + " where id = "+this.id;
		}
		database.ExecuteNonQuery(queryText);
	}


	public int Count {
		get {
			return count;
		}
		set {
			// Weapon id 1 changes nothing here; it only raises WeaponThrown.
			if (id != 1) {
				if(database == null)
				{
					database =  new SqliteDatabase(GameData.DATABASE_NAME);
				}
				count = value;
				string queryText = "update Weapons set counts = "+ count + " where id = "+this.id;
				// Asked before the count is written. A true result runs the slot assignment below.
				bool isUnlock = WeaponsManager.Instance.UnlockWeapons(this ,false);
				
				
				
				database.ExecuteNonQuery(queryText);
				if(isUnlock)
				{
					// MainCharWeapons holds primary slots at 0 and 1 and secondary slots from 2.
					// The search stops at the first empty slot, and a secondary slot holding
					// "null" also counts as empty. With weapons[2] set to "Bow" and weapons[3]
					// empty, index 3 writes secondary_weapon_2. When no case matches, queryText
					// still holds the counts update, which then runs again.
					int weaponIndex = 0;
					if(WeaponsManager.Instance.MainCharWeapons != null)
					{
						string[] weapons = WeaponsManager.Instance.MainCharWeapons;
						if(IsPrimary)
						{
							for (weaponIndex = 0; weaponIndex < 2; weaponIndex++) {
								if(string.IsNullOrEmpty(weapons[weaponIndex]))
								{
									break;
								}
							}
							
							if(weaponIndex == 1){
								queryText = "UPDATE Player Set primary_weapon_2 = '"+EscapeSql(name)+"'";	
							}
						}else{
							for (weaponIndex = 2; weaponIndex < weapons.Length; weaponIndex++) {
								if(string.IsNullOrEmpty(weapons[weaponIndex]) || weapons[weaponIndex].Equals("null"))
								{
									break;
								}
							}
							
							switch(weaponIndex)
							{
							case 2:
								queryText = "UPDATE Player Set secondary_weapon_1 = '"+EscapeSql(name)+"'";	
								break;
							case 3:
								queryText = "UPDATE Player Set secondary_weapon_2 = '"+EscapeSql(name)+"'";	
								break;
							case 4:
								queryText = "UPDATE Player Set secondary_weapon_3 = '"+EscapeSql(name)+"'";	
								break;
							}
						}
					}
					database.ExecuteNonQuery(queryText);
					
					// Reloads the slots so WeaponUnlocked listeners see the new Player row.
					WeaponsManager.Instance.ParseMainCharWeapons();
					
					if(WeaponUnlocked != null)
					{
						WeaponUnlocked(this);
					}
				}
				// WeaponThrown fires only for quiver weapons; CountChanged fires for every count
				// change.
				if(has_quiver && WeaponThrown != null)
				{
					WeaponThrown(this);
				}
				if(CountChanged != null)
				{
					CountChanged(this);
				}
			}else if(WeaponThrown != null){
				WeaponThrown(this);
			}		
		}
	}

	/// <summary>
	/// Writes this instance's currentLevel into the row whose id is weaponId, which can differ from
	/// this weapon's own id.
	/// </summary>
	public void Unlock (int weaponId) {
		if(database == null)
		{
			database =  new SqliteDatabase(GameData.DATABASE_NAME);
		}
		string queryText = "update Weapons set currentLevel = "+ currentLevel + " where id = "+weaponId;
		database.ExecuteNonQuery(queryText);
	}

	public int CurrentLevel {
		get {
			return currentLevel;
		}
		// Each assignment is written to the database at once.
		set {
			if(database == null)
			{
				database =  new SqliteDatabase(GameData.DATABASE_NAME);
			}
			currentLevel = value;
			string queryText = "update Weapons set currentLevel = "+ currentLevel + " where id = "+this.id;
			database.ExecuteNonQuery(queryText);
		}
	}
	

	

	public string SubTitle {
		get {
			return subTitle;
		}
	}
	public bool HasQuiver {
		get {
			return has_quiver;
		}
	}

	public int MaxQuiver {
		get {
			return quiver_max;
		}
	}

	public int BuyCost {
		get {
			return buy_cost;
		}			
	}
	#endregion
	#region Public Properties

	public string Description {
		get {
			return description;
		}
	}

	public Dictionary<string, object> ExtraData
	{
		get{
			return extraData;
		}
	}

	/// <summary>
	/// Adds the quiver size for the current level to quiver_max: quiver_max 10, current_level 2 and
	/// data {"2":5} give 15. extraData must be non-null here.
	/// </summary>
	public int TotalQuever
	{
		get{
			int level = 0;
			int extra = 0;
			if(extraData.ContainsKey("secondary_weapon") && extraData["secondary_weapon"] != null)
			{
				Dictionary<string, object> quiverExtraData = (Dictionary<string, object>)extraData["secondary_weapon"];
				if(quiverExtraData.ContainsKey("current_level"))
				{
					level = Convert.ToInt32(quiverExtraData["current_level"]);
					if(quiverExtraData.ContainsKey("data"))
					{
						Dictionary<string, object> data = (Dictionary<string, object>) quiverExtraData["data"]; 
						if(data != null && data.ContainsKey(level.ToString()))
						{
							extra = Convert.ToInt32(data[level.ToString()]);
						}
					}
				}
			}
			return quiver_max + extra;
		}
	}
	#endregion

	/// <summary>
	/// Doubles single quotes so a value fits inside a quoted SQL literal, so a'b becomes a''b. Null
	/// passes through unchanged.
	/// </summary>
	static string EscapeSql(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}
}
