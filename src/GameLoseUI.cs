using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Lose popup shown on MainChar.GameLose: records the loss like GameWinUI.updateDB(false) and
/// replays the level or goes back to the level map once the close animation finishes.
/// </summary>
public class GameLoseUI : PopupBase {

	/// <summary>
	/// Reference to gameInit script.
	/// </summary>
	[SerializeField]
	protected GameInit gameInit;

	/// <summary>
	/// This method initializes all event handlers of this particular script.
	/// </summary>
	protected override void InitializeEvents() {
		MainChar.GameLose += ShowPopup;
	}

	/// <summary>
	/// This method shows the popup for the character that lost.
	/// </summary>
	/// <param name="mainChar">Main char.</param>
	protected virtual void ShowPopup(MainChar mainChar) {
		Show();
	}

	/// <summary>
	/// Called by Show: records the loss as GameWinUI.updateDB(false) does, adding one play to the
	/// level and sending the "gameLose" analytics event.
	/// </summary>
	protected override void UpdateDatabase() {
		base.UpdateDatabase();
		bool cleared = false;
		int stars = 0;
		RootUI.cleared = cleared;
		NodesManager.Instance.UpdateNode(RootUI.selectedLevel, cleared, stars);
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("level", RootUI.selectedLevel);
		parameters.Add("potions", GameData.Instance.Potions);
		parameters.Add("coins", GameData.Instance.Coins);
		parameters.Add("stars", stars);
		parameters.Add("cleared", cleared);
		parameters.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
		parameters.Add("version", Application.version);
		Analytics.CustomEvent("gameLose", parameters);
	}

	/// <summary>
	/// Replay button: the level starts again after the popup has closed.
	/// </summary>
	public void Replay() {
		lastAction = "replay";
		Hide();
	}

	/// <summary>
	/// Level map button: the level selection shows after the popup has closed.
	/// </summary>
	public void ShowLevelSelection() {
		lastAction = "level_selection";
		Hide();
	}

	/// <summary>
	/// This method performs action on popup closed status.
	/// </summary>
	protected override void Closed() {
		base.Closed();
		switch(lastAction) {
			case "replay":
				if (gameInit != null) {
					SFXManager.Instance.PlaySoundTap();
					gameInit.StartRound();
				}
				break;
			case "level_selection":
				if (rootUI != null) {
					SFXManager.Instance.PlaySoundTap();
					rootUI.ShowLevelSelection();
				}
				break;
		}
	}

	/// <summary>
	/// This method removes all event handlers.
	/// </summary>
	protected override void RemoveEvents() {
		base.RemoveEvents();
		MainChar.GameLose -= ShowPopup;
	}
}
