/*
 * Reuses the confirm popup's okay button and texts for results from ContinueUI.PurchaseFinished.
 * Its overrides do not call the base methods, so it never listens to BuyShopPanel.PurchaseFinished
 * and the base's private handlers stay unattached.
 */
using UnityEngine;
using UnityEngine.UI;

public class PotionPurchaseConfirmPopup : PurchaseConfirmPopup {

	protected override void InitializeEvents() {
		okay.onClick.AddListener(OnOkayHandler);
		ContinueUI.PurchaseFinished += OnPurchaseFinishedHandler;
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
		okay.onClick.RemoveListener(OnOkayHandler);
		ContinueUI.PurchaseFinished -= OnPurchaseFinishedHandler;
	}
}
