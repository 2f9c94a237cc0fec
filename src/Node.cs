/*
 * Node holds one level's saved state, read-only after construction. The constructor splits the
 * title text at its first underscore into Title and Description, and it builds a GameEndBonusData
 * from the bonus string. GameEndBonusData parses that string as JSON. GetBonusCoins maps a health
 * value to a random coin amount and a tier number.
 */
using System.Collections.Generic;
using MiniJSON;
using System;
using UnityEngine;


public class Node {
	private int id;
	private int playedCount;
	private int starRating;
	private int healthOnReplay;
	private bool locked;
	private bool cleared;
	private string title;
	private string description;
	private string bonus;
	private string levelText;
	private string icon;
	private GameEndBonusData roundEndData;

	public Node (int id, bool locked, int playedCount, int starRating, bool cleared, int healthOnReplay, string p_title, string bonus, string p_icon) {
		this.id = id;
		this.locked = locked;
		this.playedCount = playedCount;
		this.starRating = starRating;
		this.cleared = cleared;
		this.healthOnReplay = healthOnReplay;
		this.bonus = bonus;
		this.levelText = p_title;
		// "_"[0] is the character '_'. For example, "Forest_Clear the woods" gives Title "Forest"
		// and Description "Clear the woods". The text needs at least one underscore, or index 1
		// does not exist. Anything after a second underscore is dropped.
		string[] titleParts = levelText.Split ("_"[0]);
		title = titleParts [0];
		description = titleParts [1];
		icon = p_icon;
		// Both RoundEndData and Bonus come from the same string.
		roundEndData = new GameEndBonusData (bonus);
	}

	public int Id {
		get {
			return id;
		}
	}

	public string Level {
		get {
			return id.ToString ();
		}
	}

	public bool Locked {
		get {
			return locked;
		}
	}

	public int PlayedCount {
		get {
			return playedCount;
		}
	}

	public int StarRating {
		get {
			return starRating;
		}
	}

	public bool Cleared {
		get {
			return cleared;
		}
	}

	public int HealthOnReplay {
		get {
			return healthOnReplay;
		}
	}

	public string Bonus {
		get {
			return bonus;
		}
	}

	public GameEndBonusData RoundEndData {
		get {
			return roundEndData;
		}
	}

	public string LevelText {
		get {
			return levelText;
		}
	}

	public string Title {
		get {
			return title;
		}
	}

	public string Description {
		get {
			return description;
		}
	}

	public string Icon {
		get {
			return icon;
		}
	}

	public override string ToString ()
	{
		return string.Format ("[Node: Id={0}, Level={1}, Locked={2}, PlayedCount={3}, StarRating={4}, Cleared={5}, HealthOnReplay={6}, Bonus={7}, RoundEndData={8}, LevelText={9}, Title={10}, Description={11}, Icon={12}]", Id, Level, Locked, PlayedCount, StarRating, Cleared, HealthOnReplay, Bonus, RoundEndData, LevelText, Title, Description, Icon);
	}
}

public class GameEndBonusData {
	private Dictionary<string,object> data;
	private Vector2 bonus;

	public GameEndBonusData (string dataStr) {
		// For a null or empty string, data stays null and GetBonusCoins returns zero.
		if (!string.IsNullOrEmpty (dataStr)) {
			data = (Dictionary<string,object>)Json.Deserialize (dataStr);
			bonus = Vector2.zero;
		}
	}

	public Vector2 GetBonusCoins (double healthParam) {
		// Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4.
		int health = Convert.ToInt32 (healthParam);
		bonus = Vector2.zero;

		if (data != null && data.ContainsKey ("data") && data ["data"] != null) {
			Dictionary<string,object> thresholds = (Dictionary<string,object>)data ["data"];
			// The tier starts at 3 and drops by one for each entry passed over, so the first entry
			// is tier 3, the second tier 2, and so on.
			int i = 3;
			foreach (KeyValuePair<string,object> pair in thresholds) {
				// Keys are health thresholds checked in the dictionary's enumeration order, and
				// the first one strictly below health wins. For example, with keys "80" and "50"
				// and health 60, "80" fails, i becomes 2, and "50" matches with tier 2.
				if (health > int.Parse (pair.Key)) {
					Dictionary<string,object> coinRange = (Dictionary<string,object>)pair.Value;
					int min = 0;
					int max = 0;

					if (coinRange.ContainsKey ("min") && coinRange.ContainsKey ("max")) {
						min = Convert.ToInt32 (coinRange ["min"]);
						max = Convert.ToInt32 (coinRange ["max"]);

						// The integer overload of Random.Range excludes max, so min 10 and max 20
						// gives 10 to 19.
						bonus.x = UnityEngine.Random.Range (min, max);
						bonus.y = i;
					}
					// A matched entry without both min and max still stops the search and leaves
					// zero.
					break;
				}	
				i--;
			}
		}

		// When nothing matches, zero comes back.
		return bonus;
	}
}
