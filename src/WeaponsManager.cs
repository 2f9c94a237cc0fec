/*
 * Loads weapon definitions, the player's five equipped weapon names and the unlocked weapon names
 * from the SQLite tables Weapons, Player and Unlocked_Weapon into one shared instance, and answers
 * lookups by name or id. ParseData must run before any lookup or isUnlocked call, because the
 * lists stay null until then. It fills the equipped names first, then the weapon list, then the
 * unlocked names. UnlockWeapons writes a new Unlocked_Weapon row and reloads the unlocked names,
 * so later isUnlocked checks see it at once. Each parse assigns new objects, so a caller still
 * holding an old list or array keeps the old contents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BitStrap;
public sealed class WeaponsManager
{

        private WeaponsManager(){//private constructor to block other object to call constructor externally
         
        }
	 
        //making singleton class thread safe
        private static WeaponsManager instance = null;
        private static readonly object padlock = new object();
        
        /// <summary>
        /// Created on first read; the lock keeps two threads from both seeing null and building two
        /// instances.
        /// </summary>
        public static WeaponsManager Instance {
            get {
                lock (padlock) {
                    if (instance == null) {
                        instance = new WeaponsManager();
                    }
                    return instance;
                }
            }
        }

        private List<Weapon> weapons;
        private List<string> unlockedWeapons; 
        private string[] mainCharWeapons;

        /// <summary>
        /// Each call rebuilds all three collections from the database, replacing earlier ones.
        /// Every column is parsed with int.Parse, bool.Parse or Convert. A row with an empty or
        /// non-numeric value in a numeric column therefore throws and stops the load partway. The
        /// weapons list then holds only the rows read so far, and the unlocked names are not
        /// reloaded.
        /// </summary>
        public void ParseData(){
                // Called through Instance, which is this same object whenever ParseData itself was
                // reached via Instance.
                Instance.ParseMainCharWeapons();
                SqliteDatabase database = new SqliteDatabase(GameData.DATABASE_NAME);
                string query = "select * from Weapons";
                DataTable table = database.ExecuteQuery (query);
                 weapons = new List<Weapon> ();
                 foreach (DataRow row in table.Rows) {
                    // Argument order must match the Weapon constructor: seven damage values for
                    // levels 0 to 6, six upgrade values for levels 1 to 6, and cost_per_weapon
                    // kept as text.
                    Weapon w = new Weapon (int.Parse(row ["id"].ToString()),
					       	row ["name"].ToString (),
						bool.Parse(row["primary"].ToString()),
                                                row["subTitle"].ToString(),
                                                row["description"].ToString(),
					       	int.Parse (row ["counts"].ToString ()),
						int.Parse(row["currentLevel"].ToString()),
						Convert.ToDouble(row["damage_level_0"].ToString()),
						Convert.ToDouble(row["damage_level_1"].ToString()),
						Convert.ToDouble(row["damage_level_2"].ToString()),
						Convert.ToDouble(row["damage_level_3"].ToString()),
				  		Convert.ToDouble(row["damage_level_4"].ToString()),
				 	 	Convert.ToDouble(row["damage_level_5"].ToString()),
				 	 	Convert.ToDouble(row["damage_level_6"].ToString()),
				                int.Parse(row["upgrade_level_1"].ToString()),
					 	int.Parse(row["upgrade_level_2"].ToString()),
                                         	int.Parse(row["upgrade_level_3"].ToString()),
						int.Parse(row["upgrade_level_4"].ToString()),
                                         	int.Parse(row["upgrade_level_5"].ToString()),
						int.Parse(row["upgrade_level_6"].ToString()),
                                                Convert.ToDouble(row["spawn_time"].ToString()),
						row["cost_per_weapon"].ToString(),
						int.Parse(row["max_weapon"].ToString()),
						int.Parse(row["buy_multiplier"].ToString()),
                                                Convert.ToBoolean(row["has_quiver"].ToString()),
						int.Parse(row["quiver_max"].ToString()),
						int.Parse(row["buy_cost"].ToString()),
						row["extra"].ToString());
                    weapons.Add (w);
                }
                ParseUnlockedData();
            }



        /// <summary>
        /// Each Player row overwrites all five slots, so only the last row counts; with no rows
        /// every slot stays null. Slots 0 and 1 hold the primary weapon names and slots 2 to 4 the
        /// secondary ones.
        /// </summary>
        public void ParseMainCharWeapons(){
                SqliteDatabase database = new SqliteDatabase(GameData.DATABASE_NAME);
                string query = "select * from Player";
                DataTable table = database.ExecuteQuery (query);
                mainCharWeapons = new string[5];
                foreach (DataRow row in table.Rows) 
                {
                       object primary_weapon_1 = row["primary_weapon_1"];
                       object primary_weapon_2 = row["primary_weapon_2"];
                       object secondary_weapon_1 = row["secondary_weapon_1"];
                       object secondary_weapon_2 = row["secondary_weapon_2"];
                       object secondary_weapon_3 = row["secondary_weapon_3"];
                       // A null column value stays null instead of throwing on ToString.
                       var pw1 = (primary_weapon_1 == null ? null : primary_weapon_1.ToString());
                       var pw2 = (primary_weapon_2 == null ? null : primary_weapon_2.ToString());
                       var sw1 = (secondary_weapon_1 == null ? null : secondary_weapon_1.ToString());
                       var sw2 = (secondary_weapon_2 == null ? null : secondary_weapon_2.ToString());
                       var sw3 = (secondary_weapon_3 == null ? null : secondary_weapon_3.ToString());
                       mainCharWeapons[0] = pw1;
                       mainCharWeapons[1] = pw2;
                       mainCharWeapons[2] = sw1;
                       mainCharWeapons[3] = sw2;
                       mainCharWeapons[4] = sw3;
                }
        }



        
        /// <summary>
        /// Replaces the unlocked list with the name column of every Unlocked_Weapon row; the id
        /// column is not read back.
        /// </summary>
        private void ParseUnlockedData(){
                SqliteDatabase database = new SqliteDatabase(GameData.DATABASE_NAME);
                string query = "select * from Unlocked_Weapon";
                DataTable table = database.ExecuteQuery (query);
                 unlockedWeapons = new List<string> ();
                 foreach (DataRow row in table.Rows) {
                    unlockedWeapons.Add(row["name"].ToString());
                }
        }

        public List<Weapon> Weapons{
            get{
                return weapons;
            }
        }
        /// <summary>
        /// Linear scan, case-sensitive, returning the first weapon with that exact name, or null
        /// when none matches.
        /// </summary>
        public Weapon GetWeaponByName(string name)
        {
            foreach (Weapon weapon in weapons)
            {
                if (weapon.Name.Equals(name))
                {
                    return weapon;
                }
            }
            return null;
        }
        /// <summary>
        /// Same scan by id; called without an argument, it looks up id 4.
        /// </summary>
        public Weapon GetWeaponsById(int id=4)
        {
            foreach (Weapon weapon in weapons)
            {
                if (weapon.Id.Equals(id))
                {
                    return weapon;
                }
            }
            return null;
        }
	
	/// <summary>
	/// Returns false without writing anything when the name is already unlocked. Otherwise it
	/// inserts the row, reloads the unlocked names from the table and then shows the card
	/// animation, passing fromShop through.
	/// </summary>
	public bool UnlockWeapons (Weapon w, bool fromShop = false)
	{
            if (!isUnlocked(w.Name)) { 

		SqliteDatabase database = new SqliteDatabase (GameData.DATABASE_NAME);
		string query = "Insert into Unlocked_Weapon(id,name) VALUES ";
		// A single quote inside the name is doubled so it stays inside the SQL string literal; a
		// null name is stored as an empty string.
		string param = "('" + w.Id + "','" + (w.Name ?? "").Replace("'", "''") + "')";
		query = query + param;
		DataTable table = database.ExecuteQuery (query);
                ParseUnlockedData();
                Singleton<CardFoundHandler>.Instance.ShowAnimation(w.Name,fromShop);
                return true;
            }
            return false;
            
		
	}	
	/// <summary>
	/// Maps a drop id to its name. Negative ids are the non-weapon drops: for example -1 gives
	/// Coin, while 5 gives Kamikaze Bee. Any id not listed, such as 0 or 8, gives null.
	/// </summary>
	public string GetGiveAwayWeaponName (int id)
	{
		string dropName = null;
			switch (id) {
			case -3:
				dropName = "Potions";
				break;
			case -2:
			   dropName = "Health";
			   break;
			case -1:
			   dropName = "Coin";
			   break;
			case 1:
                           dropName = "Shotgun";
			   break;
			case 2:
                           dropName = "Mp5";
			   break;
			case 3:
			   dropName = "M29";
			   break;
			case 4:
			   dropName = "Moltov";
			   break;
                        case 5:
			   dropName = "Kamikaze Bee";
			   break;
			case 6:
			   dropName = "Penguin";
			   break;
			case 7:
			   dropName = "Handgun";
			   break;
			case 50:
			   dropName = "Beaver";
			   break;
			case 51:
			   dropName = "Pig";
			   break;
			case 52:
			   dropName = "Chicken";
			   break;
			default:
			   dropName = null;
			   break;
			}
			return dropName;
		}
		/// <summary>
		/// Exact, case-sensitive match against the names loaded by the last ParseUnlockedData.
		/// </summary>
		public bool isUnlocked(string weaponName){
			if(unlockedWeapons.Contains(weaponName)){
				return true;
			}
			return false;
		}
		
		 public string[] MainCharWeapons{
                       get{
                           return mainCharWeapons;
		       }
                }
	
		public List<string> UnlockedWeapons{
                       get{
                           return unlockedWeapons;
		       }
                }
		
	

       
}
