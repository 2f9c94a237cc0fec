/*
 * Offers a timed choice after MainChar raises GamePotion: spend potions, watch an ad, or let the
 * meter run out. Each path ends in mainChar.HandlePosionResponse, with true to continue or false
 * to give up, and then hides the popup. The meter drains from full over five seconds. Each
 * continue path kills its tween so its OnComplete cannot also answer false. Lacking potions pauses
 * the meter and raises ShowMiniShop. A store purchase started through PurchaseSlot returns as
 * PurchaseFinished, which this class also listens to and treats as paying for the continue.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public delegate void ContinueUIEvent(ContinueUI continueUI);

public delegate void ContinueUIEvents(string itemName = null, int quantity = 0, bool success = false);

public class ContinueUI : PopupBase {

    public static event ContinueUIEvent ShowMiniShop;

    public static event ContinueUIEvents PurchaseFinished;

    [SerializeField]
    private Image meter;

    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private Button watchButton;
    [SerializeField]
    private Text buyCost;

    [SerializeField]
    private MainChar mainChar;

    /// <summary>
    /// Potions needed for the next continue. It is set in ShowPopup and mirrored in buyCost's text,
    /// which the spending code parses back.
    /// </summary>
    private int requiredPotion;

    [SerializeField]
    private AudioClip purchaseSound;

    /// <summary>
    /// Id of the purchase in progress, read when the store reports the transaction finished; only
    /// this one id is held at a time.
    /// </summary>
    private string currentPurchaseProductId;
    protected override void InitializeEvents()
    {
        base.InitializeEvents();
        MainChar.GamePotion += ShowPopup;

        buyButton.onClick.AddListener(OnContinueHandler);
        watchButton.onClick.AddListener(OnWatchHandler);
    }

    private void OnInAppPurchaseBegineHandler(string productId, int quantity)
    {
        if (purchaseSound != null)
        {
            SFXManager.Instance.PlaySound(purchaseSound, false);
        }
        currentPurchaseProductId = productId;
        // The sound plays and the id is stored before the store is asked, so the result handler
        // can map the finished transaction back to a reward.
        BillingProduct product = NPBinding.Billing.GetStoreProduct(productId);
        NPBinding.Billing.BuyProduct(product);
    }

    protected virtual void ShowPopup(MainChar mainChar)
    {
        this.mainChar = mainChar;
        // The cost grows with each continue: attempt 0 costs 1, attempt 1 costs 3, attempt 2 costs
        // 5.
        requiredPotion = (this.mainChar.AttemptCount * 2) + 1;
        buyCost.text = requiredPotion.ToString();

        // Refills the meter for this offer; Shown then tweens it down.
        meter.fillAmount = 1;
        Show();

        watchButton.gameObject.SetActive(GameData.Instance.IsAdsAvailable);
        // This second call decides: the ad button shows only when ads are available and this
        // MainChar has not yet used one.
        watchButton.gameObject.SetActive(GameData.Instance.IsAdsAvailable && !mainChar.AdsUsed);
    }

    private void OnWatchHandler()
    {
        // Marked before the ad plays, so the ad is offered once per MainChar even if it is skipped
        // or fails.
        mainChar.AdsUsed = true;
        ShowOptions options = new ShowOptions();
        options.resultCallback = OnWatchContinueHandler;
        Advertisement.Show("replay",options);
        // Stops the countdown so it cannot give up while the ad is on screen.
        meter.DOKill(false);
    }

    public void CloseWithoutContinue()
    {
        // Resumes the countdown that was paused when the mini shop opened.
        meter.DOPlay();
    }

    private void OnContinueHandler()
    {
        // When potions are short, the countdown pauses and the mini shop is asked to open, leaving
        // the popup up.
        if (requiredPotion > GameData.Instance.Potions)
        {
            meter.DOPause();
            if(ShowMiniShop!= null)
            {
                ShowMiniShop(this);
            }
        }
        else
        {
            // Deducts the displayed cost, which equals requiredPotion, then counts the attempt so
            // the next offer costs two more.
            GameData.Instance.Potions -= int.Parse(buyCost.text);
            mainChar.AttemptCount++;
            Analytics.CustomEvent("potionUsed", new System.Collections.Generic.Dictionary<string, object>
        {
            { "from", "continueUI" },
            { "level", RootUI.selectedLevel },
            { "potions", GameData.Instance.Potions },
            { "potionsUsed", int.Parse(buyCost.text) },
            { "coins", GameData.Instance.Coins },
            { "coinsEarned", 0 },
            { "version", Application.version }
        });
            // Kills the tween without completing it, so the meter's OnComplete does not also send
            // a false response.
            meter.DOKill(false);
            mainChar.HandlePosionResponse(true);
            Hide();
        }
    }

    private void OnWatchContinueHandler(ShowResult result)
    {
        meter.DOKill(false);
        // Only a finished ad continues; a skipped or failed one answers false.
        if (result == ShowResult.Finished)
        {
            mainChar.HandlePosionResponse(true);
            Analytics.CustomEvent("AdWateched", new System.Collections.Generic.Dictionary<string, object>
        {
            { "from", "continueUI" },
            { "level", RootUI.selectedLevel },
            { "potions", GameData.Instance.Potions },
            { "coins", GameData.Instance.Coins },
            { "coinsEarned", 0 },
            { "version", Application.version }
        });
        }
        else
        {
            mainChar.HandlePosionResponse(false);
        }
        Hide();
    }

    protected override void Shown()
    {
        base.Shown();
        // The meter goes from full to empty in five seconds; if nothing else answers first, the
        // player gives up.
        meter.DOFillAmount(0, 5).OnComplete(() =>
        {
            mainChar.HandlePosionResponse(false);
            Hide();
        });
    }

    private void OnDidFinishTransaction(BillingTransaction _transaction)
    {
        if (_transaction != null)
        {
            // A failure is reported with an empty name, zero quantity and false, whether the
            // transaction is null, unverified or not purchased.
            if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
            {
                if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
                {
                    ConsoleApp.Log("product purchased success: " + currentPurchaseProductId);
                    // Each known product adds its fixed reward and reports it; an unknown id adds
                    // nothing and raises no event.
                    switch (currentPurchaseProductId)
                    {
                        case "com.mibenix.ragemo.small_coins_pack_1000":
                            GameData.Instance.Coins += 2000;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins",2000, true);
                            }
                            break;
                        case "com.mibenix.ragemo.small.milk.pack":
                            GameData.Instance.Potions += 10;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 10, true);
                            }
                            break;
                        case "com.mibenix.ragemo.medium_coins_5000":
                            GameData.Instance.Coins += 5000;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins", 5000, true);
                            }
                            break;
                        case "com.mibenix.ragemo.large.medium.pack":
                            GameData.Instance.Potions += 25;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 25, true);
                            }
                            break;
                        case "com.mibenix.ragemo.large.coins.pack":
                            GameData.Instance.Coins += 20000;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Coins", 20000, true);
                            }
                            break;
                        case "com.mibenix.ragemo.large.milk.pack":
                            GameData.Instance.Potions += 100;
                            if (PurchaseFinished != null)
                            {
                                PurchaseFinished("Potions", 100, true);
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    ConsoleApp.Log("product purchased Fail");
                    if(PurchaseFinished != null)
                    {
                        PurchaseFinished(string.Empty, 0, false);
                    }
                }
            }
            else
            {
                if (PurchaseFinished != null)
                {
                    PurchaseFinished(string.Empty, 0, false);
                }
            }
        }
        else
        {
            if(PurchaseFinished != null)
            {
                PurchaseFinished(string.Empty, 0, false);
            }
        }
    }
    void OnEnable () {
        PurchaseSlot.PurchaseBegine += OnInAppPurchaseBegineHandler;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        // Subscribing to its own event makes a successful purchase continue the game directly.
        ContinueUI.PurchaseFinished += OnPurchaseFinishedHandler;
	}

    private void OnPurchaseFinishedHandler(string itemName = null, int quantity = 0, bool success = false)
    {
        // Only success is read: any successful purchase, coins or potions, spends the current cost
        // and continues as the buy button would.
        if (success)
        {
            GameData.Instance.Potions -= int.Parse(buyCost.text);
            mainChar.AttemptCount++;
            Analytics.CustomEvent("potionUsed", new System.Collections.Generic.Dictionary<string, object>
        {
            { "from", "continueUI" },
            { "level", RootUI.selectedLevel },
            { "potions", GameData.Instance.Potions },
            { "potionsUsed", int.Parse(buyCost.text) },
            { "coins", GameData.Instance.Coins },
            { "coinsEarned", 0 },
            { "version", Application.version }
        });
            meter.DOKill(false);
            mainChar.HandlePosionResponse(true);
            Hide();
        }
    }

    /// <summary>
    /// Detaches the same three handlers as OnEnable, so a disabled popup does not respond to
    /// purchases.
    /// </summary>
    void OnDisable()
    {
        PurchaseSlot.PurchaseBegine -= OnInAppPurchaseBegineHandler;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        ContinueUI.PurchaseFinished -= OnPurchaseFinishedHandler;
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();
        MainChar.GamePotion -= ShowPopup;
        buyButton.onClick.RemoveListener(OnContinueHandler);
    }
}
