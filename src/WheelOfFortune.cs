using UnityEngine;

/// <summary>
/// Wheel of fortune popup: shows on LevelSelectionUI.WheelOfFortuneDisplay and hides with its close
/// button. It grants no reward.
/// </summary>
public class WheelOfFortune : PopupBase {

	/// <summary>
	/// This method initializes all event handlers of this particular script.
	/// </summary>
	protected override void InitializeEvents() {
		LevelSelectionUI.WheelOfFortuneDisplay += Show;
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
		LevelSelectionUI.WheelOfFortuneDisplay -= Show;
	}
}
