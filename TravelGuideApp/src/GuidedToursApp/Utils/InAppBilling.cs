/*
 * Wraps the in-app billing plugin for a single product: PurchaseItem buys it and WasItemPurchased
 * checks whether it was already bought. Both connect to the store and look up the product among
 * existing in-app purchases. They report results through MainViewModel's NotificationManager with
 * VResources strings, and they disconnect in a finally block. Errors thrown by the billing calls
 * are caught and become a false result. When NotificationManager is null, no notice is shown.
 */
using GuidedToursApp.Data;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GuidedToursApp.Utils
{
    public static class InAppBilling
    {
        /// <summary>
        /// Returns true when no purchase is needed, when the product is already among past
        /// purchases, or when the new purchase returns a result. Returns false when the store is
        /// unreachable, the purchase returns null, or an error is thrown.
        /// </summary>
        public static async Task<bool> PurchaseItem(string productId, string payload)
        {
            // This return comes before the try block, so no connection is opened and the finally
            // disconnect does not run on this path.
            if (!TravelGuideApp.ViewModel.MainViewModel.Instance.NeedToPurchase)
            {
                return true;
            }
            var billing = CrossInAppBilling.Current;
            try
            {
                // A failed connect returns false after telling the user; the finally block still
                // calls DisconnectAsync.
                if (!await billing.ConnectAsync())
                {
                    var noMsg = VResources.Get("purchase_offline");
                    TravelGuideApp.ViewModel.MainViewModel.Instance.NotificationManager?.Notify(noMsg, null, 4000, "OK");
                    return false;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                // A null purchase list counts as no match, so the purchase flow continues. A match
                // returns true without starting a new purchase.
                if (purchases?.Any(p => p.ProductId == productId) ?? false)
                {
                    var resMsg = VResources.Get("purchase_already_restored");
                    TravelGuideApp.ViewModel.MainViewModel.Instance.NotificationManager?.Notify(resMsg, null, 4000, "OK");
                    return true;
                }

                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, payload);
                // A null result from the store is treated as a failed purchase.
                if (purchase == null)
                {
                    var resMsg = VResources.Get("purchase_error");
                    TravelGuideApp.ViewModel.MainViewModel.Instance.NotificationManager?.Notify(resMsg, null, 4000, "OK");
                    return false;
                }
                return true;
            }
            catch (InAppBillingPurchaseException pEx)
            {
                // The text chosen below goes only to debug output; on this path the user gets no
                // notification, even when they cancelled.
                var message = string.Empty;
                switch (pEx.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        message = "Currently the app store seems to be unavailble. Try again later.";
                        break;
                    case PurchaseError.BillingUnavailable:
                        message = "Billing seems to be unavailable, please try again later.";
                        break;
                    case PurchaseError.PaymentInvalid:
                        message = "One of hte payment parameters was not recognized by app store. Payment seems to be invalid, please try again.";
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        message = "User is not allowed to authorize payments. Payment does not seem to be enabled/allowed, please try again.";
                        break;
                    case PurchaseError.DeveloperError:
                        message = "Developer issue.";
                        break;
                    case PurchaseError.ItemUnavailable:
                        message = "Product sku not available.";
                        break;
                    case PurchaseError.UserCancelled:
                        message = "User cancelled the purchase.";
                        break;
                    case PurchaseError.InvalidProduct:
                        message = "The requested product is invalid.";
                        break;
                    case PurchaseError.ProductRequestFailed:
                        message = "The product request failed.";
                        break;
                    case PurchaseError.RestoreFailed:
                        message = "Restoring the transaction failed.";
                        break;
                    case PurchaseError.ServiceUnavailable:
                        message = "Network connection is down.";
                        break;
                    // Error codes not listed leave message empty, so only the code name is logged.
                    default:
                        break;
                }
                // If we reach this part of the code, something went wrong. This could either be due to an user cancelling the purchase, or due to some error	
                System.Diagnostics.Debug.WriteLine($"Issue connecting: {pEx.PurchaseError}:{message}");
                return false;
            }
            catch (Exception)
            {
                // Any other exception shows one generic localized notice and returns false.
                var resMsg = VResources.Get("purchase_exception");
                TravelGuideApp.ViewModel.MainViewModel.Instance.NotificationManager?.Notify(resMsg, null, 4000, "OK");
                return false;
            }
            finally
            {
                // Runs after every return inside the try and after both catch blocks, so each
                // connect attempt is paired with a disconnect.
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Checks whether productId is among the store's in-app purchases. showRes controls the
        /// offline and already-purchased notices. Any exception is swallowed and yields false.
        /// </summary>
        public static async Task<bool> WasItemPurchased(string productId, bool showRes = false)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync())
                {
                    if (showRes)
                    {
                        var resMsg = VResources.Get("purchase_offline_verify");
                        TravelGuideApp.ViewModel.MainViewModel.Instance.NotificationManager?.Notify(resMsg, null, 4000, "OK");
                    }
                    return false;
                }

                // A null list counts as no purchases, which leads to the not-purchased notice
                // below.
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                bool wasPurchased = false;
                if (purchases != null)
                {
                    // The loop keeps going after a match; the flag only moves from false to true,
                    // so later items cannot undo it.
                    foreach (var p in purchases)
                    {
                        if (p.ProductId == productId)
                        {
                            wasPurchased = true;
                        }
                    }
                    
                }
                if (wasPurchased)
                {
                    if (showRes)
                    {
                        var resMsg = VResources.Get("purchase_already");
                        TravelGuideApp.ViewModel.MainViewModel.Instance.NotificationManager?.Notify(resMsg, null, 4000, "OK");
                    }
                    return true;
                } 
                // Reached only when the store answered and the product was not found. Unlike the
                // other notices, this one is shown whether or not showRes is set.
                var needToPurchaseMsg = VResources.Get("purchase_please_purchase");
                TravelGuideApp.ViewModel.MainViewModel.Instance.NotificationManager?.Notify(needToPurchaseMsg, null
                    , 4000, "OK");
                return false;
            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            // Reached only after a swallowed exception, since every path that completes the try
            // block returns inside it.
            return false;
        }
    }
}
