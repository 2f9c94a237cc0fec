/*
 * The main menu UI loads saved data and tutorial state, then mirrors the saved sound settings onto
 * its toggles and applies them to the music and effect managers. It also requests billing products
 * and logs a failed reply. Show slides the panel to x=0 and fades its background in. Hide runs the
 * reverse chain: fade out, move off-screen, then deactivate.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainMenuUI : MonoBehaviour {
	[SerializeField] private Image background;
	[SerializeField] private RectTransform rectTrans;
	[SerializeField] private RootUI rootUI;

	[SerializeField] private Toggle sfx, music;
	[SerializeField] private Button start;

	/// <summary>
	/// While this is true, OnSfxUpdate and OnMusicUpdate do not copy toggle state into GameData.
	/// </summary>
	[SerializeField] private bool hack = true;

	public void Initialize (RootUI rootUI) {
		this.rootUI = rootUI;
		GameData.Instance.Initialize ();

		TutorialHandler.Instance.Initialize ();

		// Assigning isOn can raise a toggle's value-changed event. The flag keeps that echo from
		// writing the loaded value back into GameData.
		hack = true;
		if (sfx != null) {
			sfx.isOn = GameData.Instance.IsSfxOn;
		}
		if (music != null) {
			music.isOn = GameData.Instance.IsSoundOn;
		}
		hack = false;

		SoundManager.Instance.PlayBackgroundMusic (GameData.Instance.IsSoundOn);
		SFXManager.Instance.PlaySoundEffects (GameData.Instance.IsSfxOn);

		RequestBillingProducts ();
	}

	public void RequestBillingProducts ()
	{
		NPBinding.Billing.RequestForBillingProducts (VoxelBusters.NativePlugins.NPSettings.Billing.Products);
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable ties the billing reply to the menu being
	/// enabled.
	/// </summary>
	void OnEnable () {
		VoxelBusters.NativePlugins.Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
	}

	void OnDisable () {
		VoxelBusters.NativePlugins.Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
	}

	void OnDidFinishProductsRequest (VoxelBusters.NativePlugins.BillingProduct[] _regProductsList, string _error)
	{
		if (_error != null) {
			ConsoleApp.LogError("Something went wrong with billing");
		}
		else {

		}
	}

	/// <summary>
	/// Sfx is reapplied from GameData even when the toggle is missing or the flag is set.
	/// </summary>
	public void OnSfxUpdate () {
		if (sfx != null) { 
			if (!hack) {
				GameData.Instance.IsSfxOn = sfx.isOn;
			}
		}

		SFXManager.Instance.PlaySoundEffects (GameData.Instance.IsSfxOn);
	}

	public void OnMusicUpdate () {
		if (music != null) {
			if (!hack) {
				GameData.Instance.IsSoundOn = music.isOn;
			}
		}

		SoundManager.Instance.PlayBackgroundMusic (GameData.Instance.IsSoundOn);
	}

	public void OnMainMenuStart () {
		// Without a rootUI reference the start button does nothing.
		if (rootUI != null) {
			Hide ();
		}
	}

	void Awake(){
		// These replace any references assigned in the inspector with the components on this same
		// object.
		background = GetComponent<Image> ();
		rectTrans = GetComponent<RectTransform> ();
	}

	public void Show(){
		gameObject.SetActive (true);
		// A zero-duration tween snaps the panel back on-screen before the 0.5 s fade to 70%
		// opacity.
		rectTrans.DOAnchorPosX (0, 0);
		background.DOFade (0.7f, 0.5f);
	}

	public void Hide(){
		if (background != null) {
			// MoveBG runs only after the 0.25 s fade finishes, and DisableMe runs only after the
			// move.
			background.DOFade (0, 0.25f).OnComplete (MoveBG);
		}
	}

	void MoveBG(){
		rectTrans.DOAnchorPosX (-1500, 0f).OnComplete(DisableMe);
	}

	void DisableMe () {
		gameObject.SetActive (false);
	}
}
