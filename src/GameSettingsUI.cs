using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings popup opened from the pause menu (PauseUI.SHOW_SETTING_MENU): its toggles show and set
/// music, sfx, vibration and ads in GameData. The pause menu stays open underneath, so closing
/// returns to it.
/// </summary>
public class GameSettingsUI : PopupBase {

	[SerializeField]
	private Toggle music;

	[SerializeField]
	private Toggle sfx;

	[SerializeField]
	private Toggle vibration;

	[SerializeField]
	private Toggle ads;

	/// <summary>
	/// While true, the toggle callbacks below do not write back to GameData.
	/// </summary>
	private bool hack = true;

	/// <summary>
	/// This method initializes all event handlers of this particular script.
	/// </summary>
	protected override void InitializeEvents() {
		PauseUI.SHOW_SETTING_MENU += ShowPopup;
	}

	/// <summary>
	/// Reads the settings into the toggles, then shows the popup.
	/// </summary>
	private void ShowPopup() {
		// Setting isOn raises the toggles' change events; the flag stops those from saving the
		// values just read.
		hack = true;
		if (music != null) {
			music.isOn = GameData.Instance.IsSoundOn;
		}
		if (sfx != null) {
			sfx.isOn = GameData.Instance.IsSfxOn;
		}
		if (vibration != null) {
			vibration.isOn = GameData.Instance.IsVibrationOn;
		}
		if (ads != null) {
			ads.isOn = GameData.Instance.IsAdsOn;
		}
		hack = false;
		Show();
	}

	/// <summary>
	/// Music toggle; music is reapplied from GameData as MainMenuUI does.
	/// </summary>
	public void OnMusicUpdate() {
		if (music != null && !hack) {
			GameData.Instance.IsSoundOn = music.isOn;
		}

		SoundManager.Instance.PlayBackgroundMusic(GameData.Instance.IsSoundOn);
	}

	/// <summary>
	/// Sfx toggle; sfx is reapplied from GameData as MainMenuUI does.
	/// </summary>
	public void OnSfxUpdate() {
		if (sfx != null && !hack) {
			GameData.Instance.IsSfxOn = sfx.isOn;
		}

		SFXManager.Instance.PlaySoundEffects(GameData.Instance.IsSfxOn);
	}

	/// <summary>
	/// Vibration toggle.
	/// </summary>
	public void OnVibrationUpdate() {
		if (vibration != null && !hack) {
			GameData.Instance.IsVibrationOn = vibration.isOn;
		}
	}

	/// <summary>
	/// Ads toggle.
	/// </summary>
	public void OnAdsUpdate() {
		if (ads != null && !hack) {
			GameData.Instance.IsAdsOn = ads.isOn;
		}
	}

	/// <summary>
	/// Close button: hides this popup, leaving the pause menu open.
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
		PauseUI.SHOW_SETTING_MENU -= ShowPopup;
	}
}
