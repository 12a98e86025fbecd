/*
 * Reacts to billing events raised by GoogleIABManager and to the server's verdict on a payment.
 * Creating an instance subscribes its handlers to GoogleIABManager's static events and to
 * Logic.SystemHandler.onMobpayResponse. Nothing here unsubscribes, so each new instance adds
 * another set of handlers. A finished purchase, or each order found by an inventory query, is
 * decoded from its base64 check and sent to the server as a "sys.mobpay" query. When the server
 * answers, the purchase is consumed and analytics are recorded. SheduleInventoryQuery is a
 * coroutine that triggers an inventory query after a delay.
 */
using System;
using UnityEngine;
using Logic.ProtocolModels;
using System.Collections;

namespace Tablets.Billing.GooglePlay
{
    public class GoogleIABHandler
    {
        public GoogleIABHandler()
        {
            GoogleIABManager.onBillingSupported += OnBillingSupported;
            GoogleIABManager.onIabServiceDisconnected += OnIabServiceDisconnected;
            GoogleIABManager.onInventoryReceived += OnInventoryReceived;
            GoogleIABManager.onPurchaseFinished += OnPurchaseFinished;
            GoogleIABManager.onConsumingFinished += OnConsumingFinished;
            GoogleIABManager.onConsumingFinishedArray += OnConsumingFinishedArray;
            Logic.SystemHandler.onMobpayResponse += OnMobpayResponse;
        }

        /// <summary>
        /// A false value is ignored here; GoogleIABManager has already stored it before raising the
        /// event.
        /// </summary>
        private void OnBillingSupported(bool isSupported)
        {
            if (isSupported)
            {
                Log.i("OnBillingSupported: isSupported = " + isSupported);
            }
        }

        private void OnIabServiceDisconnected()
        {
            Log.e("OnIabServiceDisconnected: connection with billing service is lost");
        }

        private void OnInventoryReceived(InventoryResponse inventory)
        {
            // A null inventory means GoogleIABManager could not bind the plugin JSON to
            // InventoryResponse.
            if (inventory == null)
            {
                Log.e("GoogleIABHandler.OnInvertoryReceived: Failed to deserialize inventory");
                return;
            }

            if (inventory.statusCode.Equals(0))
            {
                if (inventory.orders != null && inventory.orders.Count > 0)
                {
                    // One request object is reused for the whole loop, with its platform code set
                    // once.
                    var msg = new SysMobilePaymentRequestProtocolModel {platform = 12};

                    // Each order gets its own query. receipts is replaced before every send, so
                    // each query carries exactly one receipt.
                    foreach (var order in inventory.orders)
                    {
                        // order.check holds base64 of ASCII JSON. Its developerPayload field is
                        // itself a JSON string, so it is parsed a second time to read account_id.
                        var data = Convert.FromBase64String(order.check);
                        var json = System.Text.Encoding.ASCII.GetString(data);
                        var jsonData = JsonExtention.getJsonData(json);
                        var meta = JsonExtention.getObject<string>(jsonData, "developerPayload");
                        var developerPayload = JsonExtention.getJsonData(meta);
                        var productId = JsonExtention.getObject<string>(jsonData, "productId");
                        // The currency comes from the product's SKU details. getSkuDetails returns
                        // null when billing is not marked as supported.
                        var skuData = GoogleIABManager.getSkuDetails(productId);
                        var skuDetails = JsonExtention.getJsonData(skuData);
                        var currency = JsonExtention.getObject<string>(skuDetails, "price_currency_code");
                        // The receipt id is a random float written as text. The check and
                        // signature are forwarded unchanged for the server to validate.
                        msg.receipts = new SysMobileReceiptProtocolModel
                        {
                            id = UnityEngine.Random.value.ToString(), 
                            accountId = JsonExtention.getObject<int>(developerPayload, "account_id"), 
                            packet = order.check,
                            signature = order.signature,
                            currency = currency
                        };

                        GameCore.NetworkClient.SendQuery("sys.mobpay", msg);
                    }
                }
                else
                {
                    Log.d("OnInventoryReceived: order list is empty");
                }
            }
            else
            {
                Log.e("Inventory request failed");
            }
        }

        private void OnPurchaseFinished(PurchaseResponse response)
        {
            // Same decoding path as the inventory loop, but for one new purchase. For non-zero
            // codes other than -1005 nothing is done.
            if (response.statusCode == 0)
            {
                var data = Convert.FromBase64String(response.order.check);
                var json = System.Text.Encoding.ASCII.GetString(data);
                var jsonData = JsonExtention.getJsonData(json);
                var meta = JsonExtention.getObject<string>(jsonData, "developerPayload");
                var developerPayload = JsonExtention.getJsonData(meta);
                var productId = JsonExtention.getObject<string>(jsonData, "productId");
                var skuData = GoogleIABManager.getSkuDetails(productId);
                var skuDetails = JsonExtention.getJsonData(skuData);
                var currency = JsonExtention.getObject<string>(skuDetails, "price_currency_code");

                var receipt = new SysMobileReceiptProtocolModel
                    {
                        id = UnityEngine.Random.value.ToString(), 
                        accountId = JsonExtention.getObject<int>(developerPayload, "account_id"), 
                        packet = response.order.check,
                        signature = response.order.signature,
                        currency = currency
                    };

                // Uses the same platform code as the inventory path, with a single receipt.
                var model = new SysMobilePaymentRequestProtocolModel() { platform = 12, receipts = receipt };
                GameCore.NetworkClient.SendQuery("sys.mobpay", model);
              
            }
            else if (response.statusCode == -1005)
            {
                //it is not an error - user have cancelled the payment
            }
        }

        private void OnConsumingFinished(ConsumingResponse response)
        {
            if (response.statusCode == 0)
            {
                // The check is decoded only to make the log line readable; both branches log the
                // same text.
                Log.d("Successfully consuming purchase: " +
                           System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(response.order.check)));
            }
            else
            {
                Log.e("Error while consuming purchase: " +
                           System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(response.order.check)));
            }
        }

        private void OnConsumingFinishedArray(ConsumingArrayResponse result)
        {
            // Each element goes through the single-response handler, so each one is logged
            // separately.
            foreach (var response in result.responses)
            {
                OnConsumingFinished(response);
            }
        }

        /// <summary>
        /// CANCEL, COMPLETED and WAIT all lead to consuming the purchase and recording analytics;
        /// only COMPLETED shows the success message. Any other result is treated as rejected.
        /// </summary>
        private void OnMobpayResponse(SysMobileReceiptResultProtocolModel receipt)
        {
            string productId = String.Empty;
            if (receipt.result.Equals("CANCEL") || receipt.result.Equals("COMPLETED") || receipt.result.Equals("WAIT"))
            {
                if (receipt.result.Equals("COMPLETED"))
                {
                    //This is final and success result
                    Gui.MessageForm.Success("PAYMENT_SUCCESS_MESSAGE");
                }

                // consumePurchase only logs an error if another GoogleIABManager request is still
                // pending. The lookups after it are synchronous and do not depend on it.
                GoogleIABManager.consumePurchase(receipt.purchaseToken);
                //Flurry LogEvent purchaseRealCompleted
                var imJson = JsonExtention.getJsonData(GoogleIABManager.getPurchaseCheck(receipt.purchaseToken));
                productId = JsonExtention.getObject<string>(imJson, "productId");
                
                var skuData = GoogleIABManager.getSkuDetails(productId);
                var skuDetails = JsonExtention.getJsonData(skuData);
                float price = JsonExtention.getObject<int>(skuDetails, "price_amount_micros") / 10000f;
                string currency = JsonExtention.getObject<string>(skuDetails, "price_currency_code");

                AppsFlyer.setCurrencyCode(currency);
                AppsFlyer.trackEvent("purchase", (100d * price).ToString());
                AppsFlyer.trackEvent("purchaseItem:" + productId);
                // The (int) cast truncates the float price toward zero before it is logged as a
                // Numeric parameter.
                Statistics.FlurryStatistics.logEvent(Statistics.FlurryStatistics.EVT_PURCHASE_REAL_COMPLETED,
                    Statistics.FlurryStatistics.makePurchaseSuccessParamList(productId, (int) price));
            }
            else
            {
                Log.e("Purchase is not validated by server: " + receipt.ToString());

                Statistics.FlurryStatistics.logEvent(Statistics.FlurryStatistics.EVT_PURCHASE_REAL_FAILED,
                    Statistics.FlurryStatistics.makePurchaseFailedParamList(productId, receipt.result));
                AppsFlyer.trackEvent(Statistics.FlurryStatistics.EVT_PURCHASE_REAL_FAILED + ":" + productId + ":" + receipt.result);
            }
        }

        /// <summary>
        /// Returns an IEnumerator, so it does nothing unless run with StartCoroutine. It waits for
        /// the end of the current frame, then fTime seconds. queryInventory still applies its own
        /// checks for billing support and pending requests.
        /// </summary>
        public static IEnumerator SheduleInventoryQuery(float fTime)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(fTime);
            GoogleIABManager.queryInventory();
        }
    }
}
