// Stand-in for Plugin.InAppBilling (the app store's billing client). The store connects, knows no
// purchase, and a purchase gives nothing (the user does not pay). AddPurchase is for a test's own
// call only: nothing in the device or the app calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseError
    {
        BillingUnavailable, DeveloperError, ItemUnavailable, UserCancelled,
        AppStoreUnavailable, PaymentNotAllowed, PaymentInvalid, InvalidProduct,
        ProductRequestFailed, RestoreFailed, ServiceUnavailable
    }

    public class InAppBillingPurchaseException : Exception
    {
        public PurchaseError PurchaseError { get; }
        public InAppBillingPurchaseException(PurchaseError error, string message = null) : base(message ?? error.ToString()) { PurchaseError = error; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public DateTime TransactionDateUtc { get; set; }
    }
}

namespace Plugin.InAppBilling
{
    public class InAppBillingImplementation
    {
        readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();
        public bool IsConnected { get; private set; }

        public Task<bool> ConnectAsync() { IsConnected = true; return Task.FromResult(true); }

        public Task DisconnectAsync() { IsConnected = false; return Task.CompletedTask; }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            if (!IsConnected) throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable);
            lock (purchases) return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.ToList());
        }

        /// <summary>The stand-in store's user never pays: the purchase flow ends with nothing.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            if (!IsConnected) throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable);
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        /// <summary>For a test's own call only: the store account then owns productId.</summary>
        public void AddPurchase(string productId)
        {
            lock (purchases) purchases.Add(new InAppBillingPurchase { ProductId = productId, TransactionDateUtc = DateTime.UtcNow });
        }
    }

    public static class CrossInAppBilling
    {
        static readonly Lazy<InAppBillingImplementation> impl = new Lazy<InAppBillingImplementation>(() => new InAppBillingImplementation());
        public static InAppBillingImplementation Current => impl.Value;
    }
}
