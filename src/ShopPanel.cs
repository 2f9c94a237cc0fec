/*
 * In-app purchase panel. Initialize fills the purchase slots once from the InAppPurchase table of
 * the game database. A slot's PurchaseBegine event starts a store purchase through the native
 * billing plugin, and the finished-transaction callback grants coins or potions and raises
 * PurchaseFinished. Both events are subscribed only while the component is enabled. A single field
 * carries the product id from the start of a purchase to its callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using VoxelBusters.NativePlugins;

public delegate void BuyShopPanelEvent(string category, int quantity, bool success);

public class BuyShopPanel : MonoBehaviour {
    public static event BuyShopPanelEvent PurchaseFinished;

    [SerializeField]
    private RectTransform baseRect;

    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private List<PurchaseSlot> slots;
    
    private bool initialized;

    /// <summary>
    /// Written when a purchase starts and read when the transaction finishes to decide the reward.
    /// </summary>
    private string currentPurchaseProductId;

    [SerializeField]
    private AudioClip purchaseSound;

    private void Start() {
        content.DOMoveY(0, 0f);
    }

    private void OnInAppPurchaseBegineHandler(string productId, int quantity) {
        if(purchaseSound != null) {
            SFXManager.Instance.PlaySound(purchaseSound, false, false);
        }
        // The purchase sound, when set, plays as the purchase starts, before the store responds.
        currentPurchaseProductId = productId;
        VoxelBusters.NativePlugins.BillingProduct myProduct = NPBinding.Billing.GetStoreProduct(productId);
        NPBinding.Billing.BuyProduct(myProduct);                
        ConsoleApp.Log("purchasing product with id: " + currentPurchaseProductId + ", description: " + myProduct.Description);
    }

    public void Initialize() {
        // The initialized flag turns later calls into no-ops, so slots are filled from the table
        // once per instance.
        if(initialized) {
            return;
        }

        initialized = true;

        if(slots != null) {
            if(slots.Count > 0) {
                const string TABLE_NAME = "InAppPurchase";

                SqliteDatabase database = new SqliteDatabase(GameData.DATABASE_NAME);
                string query = "select * from " + TABLE_NAME;
                DataTable result = database.ExecuteQuery(query);
                var rows = result.Rows;
                int id = 0;
                // Rows map to slots in query order, and rows past the last slot are skipped.
                // Convert.ToBoolean needs the isPosion text to be "True" or "False" in any letter
                // case, and a malformed cost or quantity throws a FormatException.
                foreach(DataRow row in rows) {
                    if(slots.Count > id) {
                        bool isPotions = Convert.ToBoolean(row["isPosion"].ToString());
                        double cost = Convert.ToDouble(row["cost"].ToString());
                        int quantity = int.Parse(row["quantity"].ToString());
                        PurchaseSlot slot = slots[id];
                        slot.Initialize(isPotions, cost, quantity, row["android"].ToString());
                    }
                    id++;
                }
            }
        }
    }

    /// <summary>
    /// The getter reports the GameObject's own active flag. The setter only tweens baseRect's scale
    /// and never activates or deactivates the object.
    /// </summary>
    public bool Activate {
        get {
            return gameObject.activeSelf;
        }
        set {
            if(value) {
                if(baseRect != null) {
                    // Showing scales baseRect to 1 over 0.25 s after a 0.1 s delay, then moves
                    // content to world Y 10; Start put it at world Y 0.
                    baseRect.DOScale(1, 0.25f).SetEase(Ease.InOutExpo).SetDelay(0.1f).OnComplete( () => { content.DOMoveY(10f, 0f); } );                    
                }
            } else {
                if(baseRect != null) {
                    baseRect.DOScale(0, 0.25f).SetEase(Ease.InOutExpo);                    
                }
            }
        }
    }

    private void OnEnable() {
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        PurchaseSlot.PurchaseBegine += OnInAppPurchaseBegineHandler;
    }

    /// <summary>
    /// Only a verified transaction in the purchased state grants anything. A null transaction,
    /// failed verification or any other state raises PurchaseFinished with an empty category, 0 and
    /// false.
    /// </summary>
    private void OnDidFinishTransaction(BillingTransaction _transaction) {
        if(_transaction != null) {
            if(_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS) {
                if(_transaction.TransactionState == eBillingTransactionState.PURCHASED) {
                    ConsoleApp.Log("product purchased success: " + currentPurchaseProductId);
                    // Rewards follow the stored id, not the transaction. For example, the small
                    // coin pack adds 2500 coins and reports ("Coins", 2500, true). An id that
                    // matches no case grants nothing and raises no event.
                    switch(currentPurchaseProductId) {
                        case "com.mibenix.ragemo.small_coins_pack_1000":
                            GameData.Instance.Coins += 2500;
                            if(PurchaseFinished != null) {
                                PurchaseFinished("Coins", 2500, true);
                            }                            
                            break;
                        case "com.mibenix.ragemo.small.milk.pack":
                            GameData.Instance.Potions += 10;
                            if(PurchaseFinished != null) {
                                PurchaseFinished("Potions", 10, true);
                            }
                            break;
                        case "com.mibenix.ragemo.medium_coins_5000":
                            GameData.Instance.Coins += 7500;
                            if(PurchaseFinished != null) {
                                PurchaseFinished("Coins", 7500, true);
                            }
                            break;
                        case "com.mibenix.ragemo.large.medium.pack":
                            GameData.Instance.Potions += 25;
                            if(PurchaseFinished != null) {
                                PurchaseFinished("Potions", 25, true);
                            }
                            break;
                        case "com.mibenix.ragemo.large.coins.pack":
                            GameData.Instance.Coins += 25000;
                            if(PurchaseFinished != null) {
                                PurchaseFinished("Coins", 25000, true);
                            }
                            break;
                        case "com.mibenix.ragemo.large.milk.pack":
                            GameData.Instance.Potions += 100;
                            if(PurchaseFinished != null) {
                                PurchaseFinished("Potions", 100, true);
                            }
                            break;
                    }
                } else {
                    ConsoleApp.Log("product purchased Fail");
                    if(PurchaseFinished != null) {
                        PurchaseFinished(string.Empty, 0, false);
                    }
                }
            } else {
                if(PurchaseFinished != null) {
                    PurchaseFinished(string.Empty, 0, false);
                }
            }
        } else {
            if(PurchaseFinished != null) {
                PurchaseFinished(string.Empty, 0, false);
            }
        }
    }

    private void OnDisable() {
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        PurchaseSlot.PurchaseBegine -= OnInAppPurchaseBegineHandler;
    }
}
