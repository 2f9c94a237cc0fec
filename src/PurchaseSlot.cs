/*
 * One buy button in the mini shop: Initialize stores the product id and quantity and shows them,
 * and a click raises the static PurchaseBegine with both values.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void PurchaseSlotEvent(string productId, int quantity);

public class PurchaseSlot : MonoBehaviour{
	[SerializeField]
	private Button button;
	[SerializeField]
	private Text costText;
	[SerializeField]
	private Text quantityText;

	private string productId;
	private int quantity;

	public static event PurchaseSlotEvent PurchaseBegine;

	public void Initialize(bool isPotion = false, double cost = 0.99, int quantity = 1000, string purchaseId = ""){
		productId = purchaseId;
		this.quantity = quantity;
		if(costText != null) {
			// Cost gets a dollar prefix, so 0.99 gives $0.99 under a culture that uses a decimal
			// point.
			costText.text = "$"+cost.ToString();
		}

		if(quantityText != null) {
			quantityText.text = quantity.ToString();
		}
	}

	/// <summary>
	/// The click listener follows the enabled state, so a disabled slot never raises the event.
	/// </summary>
	private void OnEnable(){
		button.onClick.AddListener(BuyItem);
	}

	private void BuyItem(){
		if(PurchaseBegine != null){
			PurchaseBegine(productId, this.quantity);
		}
	}

	private void OnDisable(){
		button.onClick.RemoveListener(BuyItem);
	}
}
