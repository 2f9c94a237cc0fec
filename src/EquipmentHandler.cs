/*
 * Drives an equipment panel with four categories and a timed gift briefcase. Resize picks the
 * category, sizes the panel and calls DisplayContent, which rebuilds one card button per listed
 * item and seeds equipedItems with every one of them. SlotsButton.Equiped then reaches
 * OnSlotButtonEquipHandler, which caps that list, writes it to the Player or Npc table and
 * redraws. Separately, each RootUI.TIMER_TICK counts down to BonusDaysData's next notification
 * time. At zero the briefcase loops its ready animation until Claim opens NotificationGift, whose
 * Close calls EnableBriefcase to restart the countdown.
 */
using BitStrap;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EquipmentHandler : Singleton<EquipmentHandler> {
	[SerializeField]
	private SqliteDatabase database;

	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private Button equipButton;

	[SerializeField]
	private Button briefcaseButton;

	/// <summary>
	/// Selects the branch used by both OnSlotButtonEquipHandler and DisplayContent: 0 weapons, 1
	/// gadgets, 2 NPCs, 3 emoji.
	/// </summary>
	[SerializeField]
	private int categorie;

	/// <summary>
	/// Names counted as equipped for the current category; Resize replaces it with an empty list
	/// and DisplayContent refills it.
	/// </summary>
	[SerializeField]
	private List<string> equipedItems;

	/// <summary>
	/// Set once the countdown reaches zero; it stops the ready animation being scheduled again on
	/// every tick, and Claim acts only while it is true.
	/// </summary>
	private bool readyToClaim;

	[SerializeField]
	protected DragonBones.Animation animator;
	[SerializeField]
	protected DragonBones.UnityArmatureComponent _armatureComponent;
	[SerializeField]
	private Text timerText;

	[SerializeField]
	private NotificationGift notificationGift;
	[SerializeField]
	private RootUI rootUI;

	private void Awake() {
		rectTransform = GetComponent<RectTransform>();
		content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();

		// Both handlers hang on static events, which keep this instance reachable until OnDestroy
		// removes them.
		SlotsButton.Equiped += OnSlotButtonEquipHandler;

		RootUI.TIMER_TICK += OnTimerTickHandler;

		if (briefcaseButton == null) {
			briefcaseButton = transform.Find("BrifcaseHolder").GetComponent<Button>();
		}

		readyToClaim = false;
		briefcaseButton.interactable = false;

	}

	protected virtual void Start() {
		if (_armatureComponent == null) {
			_armatureComponent = briefcaseButton.GetComponentInChildren<DragonBones.UnityArmatureComponent>();
		}

		// The check keeps a second copy of the same listener off an armature that already has one.
		if (!_armatureComponent.HasEventListener(DragonBones.EventObject.LOOP_COMPLETE)) {
			_armatureComponent.AddEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}

		animator = _armatureComponent.armature.animation;
		animator.Play("3 Hourly_Static");

		briefcaseButton.interactable = false;

		// Passing this handler with false hides the popup but still hands it the reference it
		// later uses in Close.
		notificationGift.Activate(this, false) ;
	}

	/// <summary>
	/// Runs on every RootUI.TIMER_TICK, and directly from DisplayContent so the label is fresh
	/// whenever the content is redrawn.
	/// </summary>
	private void OnTimerTickHandler() {
		if (!gameObject.activeInHierarchy) {
			return;
		}
		System.DateTime now = System.DateTime.Now;
		System.DateTime nextDate = BonusDaysData.Instance.NextNotificationTime;

		// A positive diff means still waiting; diff.Hours is only the hours part of the span, so 1
		// h 5 min 9 s shows as 01:05:09.
		System.TimeSpan diff = nextDate.Subtract(now);
		if (diff.TotalSeconds <= 0) {
			timerText.text = "Open";
			if (!readyToClaim) {
				// Invoke with zero delay starts the PlayReadyAnim loop when the countdown first
				// reaches zero; while readyToClaim stays true, later ticks do not start it again.
				Invoke("PlayReadyAnim", 0);
			}
			briefcaseButton.interactable = true;
			readyToClaim = true;
		} else {
			briefcaseButton.interactable = false;
			timerText.text = string.Format("{0:00}:{1:00}:{2:00}", diff.Hours, diff.Minutes, diff.Seconds);
		}


	}

	/// <summary>
	/// Called from NotificationGift.Close: it shows the briefcase again but locked, stops the ready
	/// loop and asks BonusDaysData for new dates so the next tick counts down again. Nothing
	/// happens when rootUI is unassigned.
	/// </summary>
	public void EnableBriefcase() {

		if (rootUI != null) {
			rootUI.SendNotification();

			briefcaseButton.gameObject.SetActive(true);
			briefcaseButton.interactable = false;

			animator.Play("3 Hourly_Static");
			CancelInvoke("PlayReadyAnim");
			BonusDaysData.Instance.UpdateNotificationDates();
		}
	}

	/// <summary>
	/// Only works after the countdown is done; clearing readyToClaim first keeps a second tap from
	/// opening the gift twice.
	/// </summary>
	public void Claim() {
		if (readyToClaim) {
			readyToClaim = false;
			CancelInvoke("PlayReadyAnim");
			if (notificationGift != null) {
				notificationGift.Activate(this, true);
			}
			animator.Play("3 Hourly_Open", 1);

			briefcaseButton.interactable = false;
			briefcaseButton.gameObject.SetActive(false);
		}
	}

	protected virtual void AnimationEventHandler(string type, DragonBones.EventObject eventObject) {
	}

	/// <summary>
	/// Plays the ready animation once, punches the timer label and reschedules itself after 3
	/// seconds, so it repeats until Claim or EnableBriefcase cancels it; cancelling first leaves
	/// only one pending call.
	/// </summary>
	private void PlayReadyAnim() {
		CancelInvoke("PlayReadyAnim");
		animator.Play("3 Hourly_ReadytoOpen", 1);
		timerText.GetComponent<RectTransform>().DOPunchScale(new Vector3(1.25f, 1.5f, 1.25f), 0.25f, 10);
		Invoke("PlayReadyAnim", 3);
	}

	/// <summary>
	/// Doubles each single quote so the value stays inside its quoted SQL literal, e.g. O'Neil
	/// becomes O''Neil; null is returned as null.
	/// </summary>
	private static string EscapeSql(string value) {
		return value == null ? null : value.Replace("'", "''");
	}

	/// <summary>
	/// Builds one statement for the current category from equipedItems, runs it and redraws; for
	/// category 3 or any value outside 0 to 2, sqlCommand stays null, so nothing runs and nothing
	/// is redrawn.
	/// </summary>
	public void OnSlotButtonEquipHandler(string itemName, bool isEquip) {
		string sqlCommand = null;
		string columnName = null;
		if (database == null) {
			database = new SqliteDatabase(GameData.DATABASE_NAME);
		}
		if (isEquip) {
			ConsoleApp.Log("adding item: " + itemName);
		}
		switch (categorie) {
			case 0: //equip weapon
				sqlCommand = "UPDATE Player Set ";
				// Weapons keep at most 2 entries; when full, an equip drops the last one to make room
				// for the new item and an unequip removes the named item.
				if (equipedItems.Count >= 2) {
					if (isEquip) {
						equipedItems.RemoveAt(equipedItems.Count - 1);
					} else {
						equipedItems.Remove(itemName);
					}
				}

				if (isEquip) {
					equipedItems.Add(itemName);
				}

				// With ["A","B"] and "C" equipped, the list becomes ["A","C"] and the statement
				// sets current_weapon='A', primary_weapon_1='A', primary_weapon_2='C'.
				sqlCommand += " current_weapon = '" + EscapeSql(equipedItems[0]) +"'";

				if (equipedItems.Count >= 1) {
					sqlCommand += " ,primary_weapon_1 = '" + EscapeSql(equipedItems[0]) + "'";
				}

				if (isEquip) {
					if (equipedItems.Count >= 2) {
						sqlCommand += " ,primary_weapon_2 = '" + EscapeSql(equipedItems[1]) + "'";
					}
				} else {
					// After an unequip the weapon left moves to the first slot and the second is cleared.
					sqlCommand += " ,primary_weapon_2 = (null)";
				}

				break;
			case 1://equip gadget

				sqlCommand = "UPDATE Player Set ";
				// Gadgets keep at most 3: when full, an equip drops the last entry and an unequip
				// removes the named one.
				if (equipedItems.Count >= 3) {
					if (isEquip) {
						equipedItems.RemoveAt(equipedItems.Count - 1);
					} else {
						equipedItems.Remove(itemName);
					}
				}

				if (isEquip) {

					// A gadget already in the list is not added twice, so equipping it again only
					// rewrites the slot columns.
					if(!equipedItems.Contains(itemName))
					equipedItems.Add(itemName);

					if (equipedItems.Count >= 1) {
						sqlCommand += " secondary_weapon_1 = '" + EscapeSql(equipedItems[0]) + "'";
					}
					if (equipedItems.Count >= 2) {
						sqlCommand += " ,secondary_weapon_2 = '" + EscapeSql(equipedItems[1]) + "'";
					}
					if (equipedItems.Count >= 3) {
						sqlCommand += " ,secondary_weapon_3 = '" + EscapeSql(equipedItems[2]) + "'";
					}
				} else {
					// To know which column to clear, the stored row is read back and the first
					// column holding itemName is chosen; the break leaves the row loop at that
					// match.
					DataTable dt = database.ExecuteQuery("Select secondary_weapon_1,secondary_weapon_2,secondary_weapon_3 from Player");
					if (dt != null) {
						foreach (var row in dt.Rows) {
							if (row != null) {
								object secondaryWeapon1Value = row["secondary_weapon_1"];
								object secondaryWeapon2Value = row["secondary_weapon_2"];
								object secondaryWeapon3Value = row["secondary_weapon_3"];

								string secondaryWeapon1 = secondaryWeapon1Value == null ? null : secondaryWeapon1Value.ToString();
								string secondaryWeapon2 = secondaryWeapon2Value == null ? null : secondaryWeapon2Value.ToString();
								string secondaryWeapon3 = secondaryWeapon3Value == null ? null : secondaryWeapon3Value.ToString();

								if (itemName == secondaryWeapon1) {
									columnName = "secondary_weapon_1";
									break;
								} else if (itemName == secondaryWeapon2) {
									columnName = "secondary_weapon_2";
									break;
								}else if (itemName == secondaryWeapon3) {
									columnName = "secondary_weapon_3";
								break;
								}
							}
						}
					}
					if (equipedItems.Contains(itemName)) {
						equipedItems.Remove(itemName);
					}

					sqlCommand += " " + columnName + " = (null)";
				}
				break;
			case 2://equip npc
				sqlCommand = "UPDATE Npc SET unlocked = 'true' where id IN (";
				// NPCs keep at most 4; when full, the last one is dropped whether the call equips
				// or not.
				if (equipedItems.Count >= 4) {
					equipedItems.RemoveAt(equipedItems.Count - 1);
				}

				if (isEquip) {
					equipedItems.Add(itemName);
				}

				NPCCharacter npc =null;
				
				// Each of up to four names is mapped to its NPC id, giving for three entries IN
				// ('idX','idY','idZ'), and every NPC listed is marked unlocked.
				if (equipedItems.Count > 0) {
					npc = NPCManager.Instance.GetNpcCharacterByName(equipedItems[0]);
					sqlCommand += "'"+ npc.Id +"'";
				}
				
				if (equipedItems.Count >= 2) {
					npc= NPCManager.Instance.GetNpcCharacterByName(equipedItems[1]);
					sqlCommand += ",'" + npc.Id + "'";
				}
				if (equipedItems.Count >= 3) {
					npc = NPCManager.Instance.GetNpcCharacterByName(equipedItems[2]);
					sqlCommand += ",'" + npc.Id + "'";
				}
				
				if (equipedItems.Count >= 4) {
					npc = NPCManager.Instance.GetNpcCharacterByName(equipedItems[3]);
					sqlCommand += ",'" + npc.Id + "'";
				}

				sqlCommand += ")";

				break;
			case 3://equip emoji
				break;
		}

		if (sqlCommand != null) {
			print("columnName: " + columnName + ", " + sqlCommand);
			database.ExecuteNonQuery(sqlCommand);
			// Redrawing re-reads the managers, so the buttons match what was just written.
			DisplayContent();
		}
	}

	/// <summary>
	/// Switching category clears equipedItems before DisplayContent refills it. The width tweens
	/// over 0.25 s to 465, 620 or 780 for categories 0, 1 and 2 or 3, and any other value keeps the
	/// current width.
	/// </summary>
	public void Resize(int categorie = 0) {
		equipedItems = new List<string>();
		this.categorie = categorie;
		Vector2 size = GetComponent<RectTransform>().sizeDelta;

		switch (this.categorie) {
			case 0:
				size = new Vector2(465, size.y);
				break;
			case 1:
				size = new Vector2(620, size.y);
				break;
			case 2:
			case 3:
				size = new Vector2(780, size.y);
				break;
		}

		GetComponent<RectTransform>().DOSizeDelta(size, 0.25f);

		DisplayContent();
	}

	private void DisplayContent() {
		// Old cards are removed first; Unity destroys them at the end of the frame.
		RemoveContent();
		OnTimerTickHandler();
		if (equipButton != null) {
			List<string> items = new List<string>();
			switch (categorie) {
				case 0:
				// Categories 0 and 1 share the main character's weapon list and split it by
				// IsPrimary: primary weapons here, the rest as gadgets.
				WeaponsManager.Instance.ParseMainCharWeapons();
					foreach (var wep in WeaponsManager.Instance.MainCharWeapons) {
						if (wep != null) {
							Weapon weapon = WeaponsManager.Instance.GetWeaponByName(wep);
							if (weapon != null && weapon.IsPrimary) {
								items.Add(wep);
							}
						}
					}

					break;
				case 1:
				WeaponsManager.Instance.ParseMainCharWeapons();
					foreach (var gadget in WeaponsManager.Instance.MainCharWeapons) {
						if (gadget != null) {
							Weapon weapon = WeaponsManager.Instance.GetWeaponByName(gadget);
							if (weapon != null && !weapon.IsPrimary) {
								items.Add(gadget);
							}
						}
					}

					break;
				case 2:
					NPCManager.Instance.ParseData(1);
					// items now refers to the manager's own list rather than a new one.
					items = NPCManager.Instance.UnlockedNpcList;
					break;
				case 3:
					break;
				
			}

			if (items != null) {
				for (int i = 0; i < items.Count; i++) {
					if (items[i] != null) {
						Button button = Instantiate(equipButton, content);
						button.name = items[i];
						// Each card is named after its item and plays the animator state with the
						// same name.
						button.GetComponent<Animator>().Play(items[i]);
						button.GetComponent<CardEquipButton>().Initialize(this);
						// Every displayed item is recorded as equipped, so after a redraw
						// equipedItems holds all listed items of the category in display order,
						// and the caps in OnSlotButtonEquipHandler act on that list.
						if (!equipedItems.Contains(items[i])) {
							equipedItems.Add(items[i]);
						}
					}
				}
			} else {
				ConsoleApp.Log("item not found");
			}
		} else {
			ConsoleApp.LogError("no equip button assigned in handler");
		}
	}

	private void RemoveContent() {
		foreach (Transform child in content.transform) {
			Destroy(child.gameObject);
		}
	}

	public bool isEquiped(string itemName) {
		return equipedItems.Contains(itemName);
	}

	private void UnequipItem(string itemName) {
	}

	/// <summary>
	/// Removes the listeners added in Start and Awake, so the static events stop calling a
	/// destroyed object.
	/// </summary>
	public override void OnDestroy() {
		if (_armatureComponent != null) {
			_armatureComponent.RemoveEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}
		SlotsButton.Equiped -= OnSlotButtonEquipHandler;
		RootUI.TIMER_TICK -= OnTimerTickHandler;
	}
}
