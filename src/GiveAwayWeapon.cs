/*
 * A collectible drop that credits its reward when its holder is revealed. Initialize stores the
 * drop name, count, holder and HUD, and looks up a Weapon for any name other than Coin, Health or
 * Potions. UpdateDataBase branches on the name. Currency and NPC drops raise the matching static
 * event. Weapons read their stored count from the Weapons table, add this drop's count and raise
 * Collect. Enable shows or hides the sprite and flies currency icons to the HUD.
 */
using UnityEngine;
using System;
using DG.Tweening;
using BitStrap;

/// <summary>
/// The int passed is the drop's count.
/// </summary>
public delegate void GiveAwayWeaponEvent(int count);
public delegate void GiveAwayWeaponCollectEvent(string dropName, UnityEngine.Transform giveAway);


public class GiveAwayWeapon : MonoBehaviour {

	public static event GiveAwayWeaponEvent HealthChanged;
    public static event GiveAwayWeaponEvent CoinsRecieved;
    public static event GiveAwayWeaponEvent PotionChanged;
    public static event GiveAwayWeaponEvent NPCFound;
	public static event GiveAwayWeaponCollectEvent Collect;
	[SerializeField] private int count;
	private SqliteDatabase database;
	private string dropName;
	private Weapon weaponInstance;
	private SpriteRenderer spriteRend;
    private HudUI hudUI;
	public GiveAwayWeaponHolder parentRef;

	public override string ToString() {
		return string.Format(gameObject.name);
	}

	public void Initialize(string dropName, int count, GiveAwayWeaponHolder parentRef, HudUI hudUI) {
		this.parentRef = parentRef;
		this.count = count;
		this.dropName = dropName;
        this.hudUI = hudUI;
		// Only these three names skip the weapon lookup, so NPC names such as Beaver still go
		// through GetWeaponByName.
		if (dropName == "Coin" || dropName == "Health" || dropName == "Potions") {
			
		}
		else {
			this.weaponInstance = WeaponsManager.Instance.GetWeaponByName(dropName);
		} 
		// The Enable property needs this renderer, so Initialize must run before Enable is used.
		this.spriteRend = GetComponent<SpriteRenderer>();
	}

	public void UpdateDataBase() {
		if (dropName == "Coin") {
            CallBackScript call = MessagePool.Instance.GetPooledObject();
            call.transform.position = this.transform.position;
            int shownCount = count;
            // For example, 30 coins with a divider of 3 on a cleared level shows "10" because of
            // integer division, but CoinsRecieved still receives the full 30.
            shownCount = RootUI.cleared ? shownCount/GameData.Instance.ReplayCoinsDevider : shownCount;
            call.Tween(shownCount.ToString());
            if (CoinsRecieved != null) CoinsRecieved(count);
			return;
		}
		else if (dropName == "Health") {
			if (HealthChanged != null) HealthChanged(count);
			return;
		}
        else if (dropName == "Potions") {
            if (PotionChanged != null) PotionChanged(count);
            return;
        }
        else if (dropName == "Beaver" || dropName == "Pig" || dropName == "Chicken") {
            Singleton<NPCManager>.Instance.UnlockNPC(dropName, false);
            if (NPCFound != null) NPCFound(count);
            return;
        }

		// The database is opened on first use and reused afterwards.
		if (database == null) database = new SqliteDatabase(GameData.DATABASE_NAME);
		string tableName = "Weapons";
		string query = string.Empty;

		query = "select * from " + tableName;
		DataTable result = database.ExecuteQuery(query);
		System.Collections.Generic.List<DataRow> rows = result.Rows;
		int newCount = 0;
		// If several rows share the name, the last one wins, and if none does the count starts at
		// 0. For example, a stored count of 4 plus a drop of 2 sets Count to 6.
		foreach(DataRow data in rows) {
			if (data["name"].ToString().Equals(dropName)) newCount = int.Parse(data["counts"].ToString());
		}
		newCount += count;
		weaponInstance.Count = newCount;
		// The drop is detached with its world position kept, so it is not destroyed along with its
		// holder.
		transform.SetParent(null, true);
		if (Collect != null) Collect(dropName, transform);
	}
	
	void OnDestroy() {
    }
	
	public bool Enable {
		get {
			return spriteRend.enabled;
		}
		// Enabling a Coin, Health or Potions icon shrinks it to half size over 0.25 seconds, then
		// flies it to its HUD element over 0.5 seconds. The match is on the GameObject name, not
		// dropName.
		set {
			spriteRend.enabled = value;
            if (value) {
                if (name == "Health" || name == "Coin" || name == "Potions") {
                    if (hudUI != null) {
                        Vector2 pos = Vector2.one;
                        if (name == "Health") {
                            pos = hudUI.HeadIcon.position;
                        }
                        else if (name == "Coin") {
                            pos = hudUI.CoinsText.position;
                        }
                        else if (name == "Potions") {
                            pos = hudUI.PotionsText.position;
                        }
                        // HUD element positions are screen coordinates, so they are converted to
                        // world space through the main camera.
                        Vector2 newPos = Camera.main.ScreenToWorldPoint(pos);
                        
                        transform.DOScale(0.5F, 0.25F);
                        transform.DOMove(newPos, 0.5F).SetDelay(0.25F).SetEase(Ease.InCubic);
                    }
                }
                
            }
		}
	}
	
	/// <summary>
	/// This is null for Coin, Health and Potions drops.
	/// </summary>
	public Weapon WeaponInstance {
		get {
			return this.weaponInstance;
		}
	}
}
