/*
 * Fills purchase slots from the InAppPurchase table and shows itself when ContinueUI raises
 * ShowMiniShop. It keeps that ContinueUI so Closepopup can call CloseWithoutContinue. A successful
 * purchase hides it, and it listens for purchases only while enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniShopUI : PopupBase {
	[SerializeField]
	private List<PurchaseSlot> slots;

	private ContinueUI continueUI;

	protected override void InitializeEvents(){
		ContinueUI.ShowMiniShop += ShowPopup;
	}

	protected override void InitializeUI() {
		base.InitializeUI();
		string table = "InAppPurchase";
		SqliteDatabase db = new SqliteDatabase(GameData.DATABASE_NAME);
		string query = "select * from " + table;

		DataTable dt = db.ExecuteQuery(query);
		List<DataRow> rows = dt.Rows;

		// Rows fill slots in table order, but i advances only after an isPosion row, so a row
		// without the flag initializes the current slot and the next row overwrites it; rows past
		// the last slot are skipped.
		int i = 0;
		foreach (DataRow row in rows) {
			if (slots.Count > i) {
				bool isPosion = System.Convert.ToBoolean(row["isPosion"].ToString());
				double cost = System.Convert.ToDouble(row["cost"].ToString());
				int quantity = int.Parse(row["quantity"].ToString());
				slots[i].Initialize(isPosion, cost, quantity, row["android"].ToString());


				if (isPosion) {
					i++;
				}
			}
		}
	}

	private void OnEnable(){
		ContinueUI.PurchaseFinished += OnPurchaseFinishedHandler;
	}

	private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false){
		if(success){
			Hide();
		}
	}

	private void OnDisable(){
		ContinueUI.PurchaseFinished -= OnPurchaseFinishedHandler;
	}

	protected virtual void ShowPopup(ContinueUI continueUI){
		this.continueUI = continueUI;
		Show();
	}

	public void Closepopup(){
		if(continueUI != null) {
			continueUI.CloseWithoutContinue();
		}

		Hide();
	}
}
