// Plain stand-ins for the VoxelBusters native plugins: store (billing), local notifications and sharing.
// The store answers unpaid, notifications are only logged, and sharing closes at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>Entry point of the native services (global namespace, as the game uses it without a using).</summary>
public static class NPBinding
{
    private static readonly Billing billing = new Billing();
    private static readonly NotificationService notificationService = new NotificationService();
    private static readonly Sharing sharing = new Sharing();

    public static Billing Billing
    {
        get { return billing; }
    }

    public static NotificationService NotificationService
    {
        get { return notificationService; }
    }

    public static Sharing Sharing
    {
        get { return sharing; }
    }
}

namespace VoxelBusters.NativePlugins
{
    /// <summary>A store product.</summary>
    public class BillingProduct
    {
        public BillingProduct(string productIdentifier, string description)
        {
            ProductIdentifier = productIdentifier;
            Description = description;
        }

        public string ProductIdentifier { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>The plugin's billing settings: the products the game sells.</summary>
    public class BillingSettings
    {
        private BillingProduct[] products = new BillingProduct[0];

        /// <summary>The player sets the product ids; never null.</summary>
        public BillingProduct[] Products
        {
            get { return products; }
            set { products = value ?? new BillingProduct[0]; }
        }
    }

    /// <summary>The plugin's settings.</summary>
    public static class NPSettings
    {
        private static readonly BillingSettings billing = new BillingSettings();

        public static BillingSettings Billing
        {
            get { return billing; }
        }
    }

    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED
    }

    public enum eBillingTransactionVerificationState
    {
        SUCCESS,
        FAILED
    }

    /// <summary>The outcome of one purchase.</summary>
    public class BillingTransaction
    {
        public BillingTransaction(eBillingTransactionState transactionState,
            eBillingTransactionVerificationState verificationState)
        {
            TransactionState = transactionState;
            VerificationState = verificationState;
        }

        public eBillingTransactionState TransactionState { get; private set; }

        public eBillingTransactionVerificationState VerificationState { get; private set; }
    }

    /// <summary>A store that takes no money: every purchase fails, unless a test paid for the next one.</summary>
    public class Billing
    {
        public delegate void BuyProductCompletion(BillingTransaction _transaction);

        public delegate void RequestForBillingProductsCompletion(BillingProduct[] _products, string _error);

        public static event BuyProductCompletion DidFinishProductPurchaseEvent;

        public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;

        private static bool payNextPurchase;

        private BillingProduct[] storeProducts = new BillingProduct[0];

        /// <summary>
        /// For tests only; nothing in the game or player calls it. The next BuyProduct of a known
        /// product ends PURCHASED and verified SUCCESS.
        /// </summary>
        public static void PayNextPurchase()
        {
            payNextPurchase = true;
        }

        public void RequestForBillingProducts(BillingProduct[] _products)
        {
            storeProducts = _products ?? new BillingProduct[0];
            Debug.Log("[Billing] RequestForBillingProducts " +
                string.Join(", ", storeProducts.Where(p => p != null).Select(p => p.ProductIdentifier)));
            if (DidFinishRequestForBillingProductsEvent != null)
            {
                // Fires before RequestForBillingProducts returns, echoing the requested products
                // with a null error; the real plugin answers later with the store's own product
                // data.
                DidFinishRequestForBillingProductsEvent(storeProducts, null);
            }
        }

        /// <summary>One of the requested products, or null.</summary>
        public BillingProduct GetStoreProduct(string _productIdentifier)
        {
            return storeProducts.FirstOrDefault(p => p != null && p.ProductIdentifier == _productIdentifier);
        }

        public void BuyProduct(BillingProduct _product)
        {
            BillingTransaction transaction;
            if (_product != null && payNextPurchase)
            {
                payNextPurchase = false;
                transaction = new BillingTransaction(eBillingTransactionState.PURCHASED, eBillingTransactionVerificationState.SUCCESS);
            }
            else
            {
                transaction = new BillingTransaction(eBillingTransactionState.FAILED, eBillingTransactionVerificationState.FAILED);
            }
            Debug.Log("[Billing] BuyProduct " + (_product == null ? "null" : _product.ProductIdentifier) + ": " +
                transaction.TransactionState + "/" + transaction.VerificationState);
            // Raised before BuyProduct returns, with no purchase dialog; the real plugin reports
            // the purchase later, after the store's flow.
            if (DidFinishProductPurchaseEvent != null)
            {
                DidFinishProductPurchaseEvent(transaction);
            }
        }
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    /// <summary>A local notification.</summary>
    public class CrossPlatformNotification
    {
        /// <summary>Android-only display fields.</summary>
        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }

            public string TickerText { get; set; }

            public string LargeIcon { get; set; }
        }

        public string AlertBody { get; set; }

        public DateTime FireDate { get; set; }

        public eNotificationRepeatInterval RepeatInterval { get; set; }

        public IDictionary UserInfo { get; set; }

        public AndroidSpecificProperties AndroidProperties { get; set; }
    }

    /// <summary>Local notifications: scheduling only logs; nothing ever fires.</summary>
    public class NotificationService
    {
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

#pragma warning disable 0067 // nothing raises them here
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;

        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
#pragma warning restore 0067

        private int nextId = 1;

        /// <summary>Logs the notification and returns its id.</summary>
        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            // Ids count up from 1 per instance and nothing is scheduled, unlike the real plugin,
            // which registers the notification with the device.
            string id = (nextId++).ToString();
            string userInfo = "";
            if (_notification != null && _notification.UserInfo != null)
            {
                List<string> entries = new List<string>();
                foreach (DictionaryEntry entry in _notification.UserInfo)
                {
                    entries.Add(entry.Key + "=" + entry.Value);
                }
                userInfo = string.Join(", ", entries);
            }
            Debug.Log("[Notification] ScheduleLocalNotification id=" + id +
                (_notification == null ? " null" :
                " AlertBody=" + _notification.AlertBody +
                " FireDate=" + _notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss") +
                " RepeatInterval=" + _notification.RepeatInterval +
                " UserInfo={" + userInfo + "}"));
            return id;
        }
    }

    public enum eShareResult
    {
        CLOSED
    }

    public delegate void SharingCompletion(eShareResult _result);

    /// <summary>A view that the sharing service can show.</summary>
    public interface IShareView
    {
    }

    public class FBShareComposer : IShareView
    {
        public string Text { get; set; }

        public string URL { get; set; }
    }

    public class WhatsAppShareComposer : IShareView
    {
        public string Text { get; set; }
    }

    /// <summary>Sharing without a share sheet: every view closes at once.</summary>
    public class Sharing
    {
        public void ShowView(IShareView _shareView, SharingCompletion _onCompletion)
        {
            Debug.Log("[Sharing] ShowView " + (_shareView == null ? "null" : _shareView.GetType().Name) + ": CLOSED");
            // Called before ShowView returns, with CLOSED for any view; the real plugin calls it
            // once the share sheet is dismissed.
            if (_onCompletion != null)
            {
                _onCompletion(eShareResult.CLOSED);
            }
        }
    }
}
