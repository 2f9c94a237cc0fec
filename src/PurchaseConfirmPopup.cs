/*
 * Shows itself whenever BuyShopPanel reports a finished purchase. It sets the title to Success or
 * Failed and the description to a thank-you with quantity and item name, or a request to retry.
 * Okay plays a tap sound and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirmPopup : PopupBase {
	[SerializeField]
	protected Button okay;

	/// <summary>
	/// Protected so subclasses can fill the same title and description from other purchase events.
	/// </summary>
	[SerializeField]
	protected Text title;

	[SerializeField]
	protected Text description;

	protected override void InitializeEvents() {
		base.InitializeEvents();
		okay.onClick.AddListener(OnOkayHandler);
		BuyShopPanel.PurchaseFinished += OnPurchaseFinishedHandler;
	}

	private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false) {
		Show();
		if (title != null) {
			title.text = success ? "Success" : "Failed";
		}

		if (description != null) {
			description.text = success ? ("Thank you for purahsing " + quantity + " " + itemName + "!") : "Something went wrong, please try again!";
		}
	}

	private void OnOkayHandler() {
		SFXManager.Instance.PlaySoundTap();
		Hide();
	}


	protected override void RemoveEvents() {
		base.RemoveEvents();
		okay.onClick.RemoveListener(OnOkayHandler);
		BuyShopPanel.PurchaseFinished -= OnPurchaseFinishedHandler;
	}
}
