/*
 * Runs the game side of iOS in-app purchases. StoreManager events deliver the product list, which
 * is cached in the static availableProducts with its currencies saved to PlayerPrefs. They also
 * deliver purchase results, whose receipts are kept by transaction id and sent to the server as a
 * "sys.mobpay" query. The server's verdict arrives through SystemHandler.onMobpayResponse, which
 * finishes the store transaction, shows a message and records analytics events.
 */
using System;
using System.Collections.Generic;
using Gui;
using Logic;
using Logic.ProtocolModels;
using LitJson;

namespace Tablets.Billing.Apple
{
    public class StoreHandler
    {
        /// <summary>
        /// Receipts awaiting the server's verdict, keyed by transaction id so OnMobpayResponse can
        /// match replies.
        /// </summary>
        private Dictionary<string, ReceiptModel> pendingTransactions = new Dictionary<string, ReceiptModel>();

        /// <summary>
        /// Static, so ProductAvailable and GetProduct see products loaded by any instance.
        /// </summary>
        private static Dictionary<string, ProductModel> availableProducts = new Dictionary<string, ProductModel>();

        private JsonData _lastKnownCurrencies;

        /// <summary>
        /// JSON object that maps a product id to its currency. It is loaded lazily from
        /// PlayerPrefs, with "{}" as the default, and the setter saves it right away so currencies
        /// survive a restart.
        /// </summary>
        private JsonData LastKnownCurrencies
        {
            get
            {
                if (_lastKnownCurrencies == null)
                {
                    string lastCurrency = UnityEngine.PlayerPrefs.GetString("LastKnownCurrencies", "{}");
                    _lastKnownCurrencies = JsonExtention.getJsonData(lastCurrency);
                }

                return _lastKnownCurrencies;
            }
            set
            {
                _lastKnownCurrencies = value;
                UnityEngine.PlayerPrefs.SetString("LastKnownCurrencies", _lastKnownCurrencies.ToJson());
                UnityEngine.PlayerPrefs.Save();
            }
        }

        public static bool ProductListLoaded { get; private set; }

        /// <summary>
        /// Subscribes to static events, which then keep this instance reachable.
        /// </summary>
        public StoreHandler()
        {
            StoreManager.onProductList += OnProductList;
            StoreManager.onBuyProduct += OnBuyProduct;

            SystemHandler.onMobpayResponse += OnMobpayResponse;
            SystemHandler.onMobpayFail += OnMobpayFail;          
        }

        public static bool ProductAvailable(string productId)
        {
            return availableProducts.ContainsKey(productId);
        }

        public static ProductModel GetProduct(string productId)
        {
            ProductModel product = null;

            if (!availableProducts.TryGetValue(productId, out product))
            {
                Log.e("Product with id {0} not found", productId);
            }

            return product;
        }

        private void OnProductList(ProductListResponseModel response)
        {
            Log.d("StoreHandler.OnProductList");

            if (response == null)
            {
                Log.e("product list response is null");
                return;
            }

            // Each valid product overwrites any earlier entry with the same id in both the cache
            // and the saved currencies. ProductListLoaded becomes true on success even when
            // validProducts is null.
            if (response.success)
            {
                if (response.validProducts != null)
                {
                    JsonData lastKnownVal = LastKnownCurrencies;

                    foreach (ProductModel product in response.validProducts)
                    {
                        availableProducts[product.productIdentifier] = product;
                        lastKnownVal[product.productIdentifier] = product.currency;
                    }

                    LastKnownCurrencies = lastKnownVal;
                }
                else
                {
                    Log.e("validProducts is null");
                }

                ProductListLoaded = true;
            }
            else
            {
                Log.e("failed request product list, error: {0}", response.error);
            }
        }

        private void OnBuyProduct(BuyProductResponseModel response)
        {
            Log.d("StoreHandler.OnBuyProduct");

            if (response == null)
            {
                Log.e("buy product response is null");
                return;
            }

            // Purchase results are ignored until network login, social login and a nonzero hero id
            // are all in place; the receipt is not sent in that case.
            if (!GameCore.NetworkClient.isLogin() || !GameCore.MainSocialApi.isLogin || GameData.hero.id == 0)
            {
                Log.w("Client is not ready for purchase processing");
                return;
            }

            if (response.success)
            {
                try
                {
                    ReceiptModel receipt = new ReceiptModel(response.receipt);
                    pendingTransactions[receipt.transaction_id] = receipt;

                    SysMobilePaymentRequestProtocolModel protocolModel = new SysMobilePaymentRequestProtocolModel();
                    protocolModel.platform = 7;

                    SysMobileReceiptProtocolModel receiptsProtocolModel = new SysMobileReceiptProtocolModel();
                    receiptsProtocolModel.id = receipt.transaction_id;
                    receiptsProtocolModel.packet = response.receipt;
                    // The currency comes from the loaded product, then the saved cache, then
                    // "USD".
                    receiptsProtocolModel.currency = GetCurrency(receipt.product_id);
                    receiptsProtocolModel.accountId = GameData.hero.id;

                    protocolModel.receipts = receiptsProtocolModel;
                    GameCore.NetworkClient.SendQuery("sys.mobpay", protocolModel);
                }
                catch (Exception ex)
                {
                    Log.wtf(ex);
                }
            }
            else if (response.error != "SKErrorPaymentCancelled")
            {
                Log.e("failed to buy product, error: {0}", response.error);
                MessageForm.Error("PAYMENT_ERROR_MESSAGE").setMessageTextParams(response.error);                
            }
            else
            {
                Log.d("User canceled purchase");
            }
        }

        /// <summary>
        /// If no receipt matches the response id, the result is still handled but analytics are
        /// skipped. Only "COMPLETED" and "CANCEL" finish the store transaction; other results only
        /// log.
        /// </summary>
        private void OnMobpayResponse(SysMobileReceiptResultProtocolModel response)
        {            
            Log.d("StoreHandler.OnMobpayResponse response.result = " + response.result);

            ReceiptModel receipt = null;
            ProductModel product = null;

            if (pendingTransactions.TryGetValue(response.id, out receipt))
            {
                product = GetProduct(receipt.product_id);
            }
            else
            {
                Log.e("receipt with transaction id {0} not found", response.id);
            }            

            switch (response.result)
            {
                case "COMPLETED":
                    StoreManager.FinishTransaction(response.id);
                    MessageForm.Success("PAYMENT_SUCCESS_MESSAGE");

                    if (receipt != null && product != null)
                    {
                        // The price is multiplied by 100 and truncated to an int for the
                        // statistics event.
                        Statistics.FlurryStatistics.logEvent("purchaseRealCompleted", Statistics.FlurryStatistics.makePurchaseSuccessParamList(receipt.product_id, (int)(product.price * 100)));

                        AppsFlyer.setCurrencyCode(GetCurrency(receipt.product_id));
                        AppsFlyer.trackEvent("purchase", product.price.ToString());
                        AppsFlyer.trackEvent("purchaseItem:" + receipt.product_id);
                    }

                    break;

                case "CANCEL":
                    StoreManager.FinishTransaction(response.id);
                    MessageForm.Error("PAYMENT_ERROR_MESSAGE").setMessageTextParams("revalidation");

                    if (receipt != null)
                    {
                        Statistics.FlurryStatistics.logEvent("purchaseRealFailed", Statistics.FlurryStatistics.makePurchaseFailedParamList(receipt.product_id, response.result));
                        AppsFlyer.trackEvent("purchaseRealFailed:" + receipt.product_id);
                    }

                    break;
            }
        }

        private void OnMobpayFail(eErrors error)
        {
            Log.e("StoreHandler.OnMobpayFail error = " + error);
        }

        /// <summary>
        /// Fallback chain: a loaded product's currency, else the saved LastKnownCurrencies entry,
        /// else "USD". For example, a product missing from this session's list but saved earlier as
        /// "EUR" gives "EUR".
        /// </summary>
        private string GetCurrency(string productId)
        {
            ProductModel product = GetProduct(productId);

            if (product != null)
            {
                return product.currency;
            }
            else
            {                
                Log.e("failed to get actual currency");
                
                if (LastKnownCurrencies.Contains(productId))
                {
                    return LastKnownCurrencies[productId].GetString();
                }
                else
                {
                    Log.e("failed to get cached currency, using default: USD");
                    return "USD";
                }
            }
        }
    }
}
