/*
 * Shows itself when ShopInfoPanel raises NotEnoghCoins, passing the source string to Show. Okay
 * only closes it, while buy first switches the shop to its purchase tab. RemoveEvents detaches
 * exactly what InitializeEvents attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughCoinsPopup : PopupBase {
	[SerializeField]
	private Button okay;

	[SerializeField]
	private Button buy;

	[SerializeField]
	private ShopUI shopUI;

	protected override void InitializeEvents() {
		base.InitializeEvents();
		okay.onClick.AddListener(OnOkayHandler);
		buy.onClick.AddListener(OnBuyHandler);
		ShopInfoPanel.NotEnoghCoins += OnNotEnoughCoinsHandler;

	}

	private void OnNotEnoughCoinsHandler(string from) {
		Show(from);
	}

	private void OnOkayHandler() {
		SFXManager.Instance.PlaySoundTap();
		Hide();
	}

	private void OnBuyHandler() {
		// Without a shop reference, buy behaves like okay.
		if(shopUI != null) {
			shopUI.ShowPurchaseTab();
		}

		SFXManager.Instance.PlaySoundTap();
		Hide();
	}


	protected override void RemoveEvents() {
		base.RemoveEvents();
		okay.onClick.RemoveListener(OnOkayHandler);
		buy.onClick.RemoveListener(OnBuyHandler);
		ShopInfoPanel.NotEnoghCoins -= OnNotEnoughCoinsHandler;
	}
}
