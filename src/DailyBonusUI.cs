using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily login bonus popup: on BonusDaysData.BonusDay it shows the streak day and each drawn
/// reward, and credits the rewards as NotificationGift.SaveRewards does.
/// </summary>
public class DailyBonusUI : PopupBase {

	/// <summary>
	/// Shows the day of the streak.
	/// </summary>
	[SerializeField]
	private Text dayText;

	/// <summary>
	/// Shows the rewards, one line each.
	/// </summary>
	[SerializeField]
	private Text rewardsText;

	private Dictionary<string, int> rewards;

	/// <summary>
	/// Subscribed in Start, so before RootUI.ShowLevelSelection calls BonusDaysData.Initialize.
	/// </summary>
	protected override void InitializeEvents() {
		BonusDaysData.BonusDay += ShowPopup;
	}

	private void ShowPopup(int successivePlayedDays, Dictionary<string, int> rewards) {
		this.rewards = rewards;

		dayText.text = "Day " + successivePlayedDays;
		string lines = string.Empty;
		foreach (KeyValuePair<string, int> reward in rewards) {
			if (lines.Length > 0) {
				lines += "\n";
			}
			lines += reward.Value + " " + reward.Key;
		}
		rewardsText.text = lines;
		Show();
	}

	/// <summary>
	/// Called by Show: credits every reward once.
	/// </summary>
	protected override void UpdateDatabase() {
		base.UpdateDatabase();
		if (rewards == null) {
			return;
		}
		foreach (KeyValuePair<string, int> reward in rewards) {
			SaveRewards(reward.Key, reward.Value);
		}
		rewards = null;
	}

	/// <summary>
	/// As NotificationGift.SaveRewards: Coins and Potions go to GameData, any other name to the
	/// count of the weapon so named, if found.
	/// </summary>
	private void SaveRewards(string giveAwayName, int quantity) {
		switch (giveAwayName) {
			case "Potions":
				GameData.Instance.Potions += quantity;
				break;
			case "Coins":
				GameData.Instance.Coins += quantity;
				break;
			default:
				// The weapon list is loaded by the first round or the shop; it may not be yet.
				if (WeaponsManager.Instance.Weapons == null) {
					WeaponsManager.Instance.ParseData();
				}
				Weapon weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayName);
				if (weapon != null) {
					weapon.Count += quantity;
				}
				break;
		}
		print("saving reward: " + giveAwayName + ", count: " + quantity);
	}

	/// <summary>
	/// Close button.
	/// </summary>
	public void HideUI() {
		SFXManager.Instance.PlaySoundTap();
		Hide();
	}

	/// <summary>
	/// This method removes all event handlers.
	/// </summary>
	protected override void RemoveEvents() {
		base.RemoveEvents();
		BonusDaysData.BonusDay -= ShowPopup;
	}
}
