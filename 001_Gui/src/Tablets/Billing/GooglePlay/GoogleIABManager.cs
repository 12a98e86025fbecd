/*
 * Bridges Unity code and the Android billing plugin through AndroidJavaWrapper.GoogleBilling.
 * Outgoing requests are static methods. The plugin answers by calling the private On... methods by
 * name on this component's GameObject, whose name is registered in Awake. Static state records
 * whether billing is supported and whether a started request is still awaiting an answer. Each
 * starting call (check, query, purchase, single or array consume) sets the pending flag and is
 * refused while it is set. Each callback clears the flag, then parses its JSON and raises the
 * matching static event. All starting calls except the check also need isBilligSupported.
 * getSkuDetails and getPurchaseCheck are synchronous lookups that ignore the pending flag.
 */
using System;
using UnityEngine;
using LitJson;
using Logic;

namespace Tablets.Billing.GooglePlay
{
    class GoogleIABManager : MonoBehaviour
    {
        public static event Action<bool> onBillingSupported;
        public static event Action onIabServiceDisconnected;
        public static event Action<InventoryResponse> onInventoryReceived;
        public static event Action<PurchaseResponse> onPurchaseFinished;
        public static event Action<ConsumingResponse> onConsumingFinished;
        public static event Action<ConsumingArrayResponse> onConsumingFinishedArray;

        /// <summary>
        /// Set from the billing-supported callback, forced true in the editor by
        /// checkBillingSupported, and reset to false on disconnect.
        /// </summary>
        private static bool isBilligSupported = false;

        public static bool IsBilligSupported
        {
            get { return isBilligSupported; }
        }

        /// <summary>
        /// True from a starting call until any callback arrives; any callback clears it, not only
        /// the one that answers the pending request. In the editor it never becomes true.
        /// </summary>
        private static bool isTransactionStarted;

        public static bool IsTransactionStarted
        {
            get { return isTransactionStarted; }
        }

        /// <summary>
        /// Name of the pending request, used only in the refusal log message.
        /// </summary>
        private static string transactionName;

        /// <summary>
        /// The name is registered before the check so the plugin knows which object receives the
        /// billing-supported answer. DontDestroyOnLoad keeps that object alive across scene loads,
        /// so later callbacks still have a target.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            setGameObjectName(gameObject.name);
            checkBillingSupported();
        }

        /// <summary>
        /// Sets the name of the game object which receives callbacks from java
        /// </summary>
        /// <param name="gameObjectName">Game object name.</param>
        public static void setGameObjectName(string gameObjectName)
        {
            AndroidJavaWrapper.GoogleBilling.setGameObjectName(gameObjectName);
        }

        /// <summary>
        /// Sets the billing supported callback.
        /// </summary>
        /// <param name="methodName">Callback method name.</param>
        public static void setBillingSupportedCallback(string methodName)
        {
            AndroidJavaWrapper.GoogleBilling.setBillingSupportedCallback(methodName);
        }

        /// <summary>
        /// Sets the iab service disconnected callback.
        /// </summary>
        /// <param name="methodName">Callback method name.</param>
        public static void setIabServiceDisconnectedCallback(string methodName)
        {
            AndroidJavaWrapper.GoogleBilling.setIabServiceDisconnectedCallback(methodName);
        }

        /// <summary>
        /// Sets the inventory received callback.
        /// </summary>
        /// <param name="methodName">Callback method name.</param>
        public static void setInventoryReceivedCallback(string methodName)
        {
            AndroidJavaWrapper.GoogleBilling.setInventoryReceivedCallback(methodName);
        }

        /// <summary>
        /// Sets the purchase finished callback.
        /// </summary>
        /// <param name="methodName">Callback method name.</param>
        public static void setPurchaseFinishedCallback(string methodName)
        {
            AndroidJavaWrapper.GoogleBilling.setPurchaseFinishedCallback(methodName);
        }

        /// <summary>
        /// Sets the consuming finished callback.
        /// </summary>
        /// <param name="methodName">Callback method name.</param>
        public static void setConsumingFinishedCallback(string methodName)
        {
            AndroidJavaWrapper.GoogleBilling.setConsumingFinishedCallback(methodName);
        }

        /// <summary>
        /// Sets the consuming finished array callback.
        /// </summary>
        /// <param name="methodName">Callback method name.</param>
        public static void setConsumingFinishedArrayCallback(string methodName)
        {
            AndroidJavaWrapper.GoogleBilling.setConsumingFinishedArrayCallback(methodName);
        }

        /// <summary>
        /// Sets the log enabled.
        /// </summary>
        /// <param name="isEnable">Value.</param>
        public static void setLogEnabled(bool isEnable)
        {
            AndroidJavaWrapper.GoogleBilling.setLogEnabled(isEnable);
        }

        /// <summary>
        /// Checks billing supported
        /// </summary>
        public static void checkBillingSupported()
        {
            // The check does not need billing to be known as supported; only a pending request
            // blocks it.
            if (!IsTransactionStarted)
            {
                addTransaction("checkBillingSupported");
                AndroidJavaWrapper.GoogleBilling.checkBillingSupported();
            }
            else
            {
                logImcompleteTransaction("checkBillingSupported");
            }

            // In the editor support is forced true whatever the plugin reports. Since
            // addTransaction does nothing there, no pending flag is left set.
            if (Config.Platform.Editor)
            {
                isBilligSupported = true;
            }
        }

        /// <summary>
        /// Requests the details for purchases that done earlier
        /// </summary>
        public static void queryInventory()
        {
            // When either gate blocks the call it only logs. No callback follows, so
            // onInventoryReceived is not raised for that call.
            if (isBilligSupported)
            {
                if (!IsTransactionStarted)
                {
                    addTransaction("queryInventory");
                    AndroidJavaWrapper.GoogleBilling.queryInventory();
                }
                else
                {
                    logImcompleteTransaction("queryInventory");
                }
            }
            else
            {
                logBillingNotSupported();
            }
        }

        /// <summary>
        /// Starts the purchase process
        /// </summary>
        /// <param name="sku">Sku.</param>
        /// <param name="developerPayload">Developer payload.</param>
        public static void launchPurchaseFlow(string sku, string developerPayload)
        {
            // developerPayload goes to the plugin unchanged; GoogleIABHandler later reads
            // account_id from it inside the decoded order.
            if (isBilligSupported)
            {
				if (!IsTransactionStarted)
				{
					addTransaction("launchPurchaseFlow");
					AndroidJavaWrapper.GoogleBilling.launchPurchaseFlow(sku, developerPayload);
				}
				else
				{
					logImcompleteTransaction("launchPurchaseFlow");
				}
            }
            else
            {
                logBillingNotSupported();
            }
        }

        /// <summary>
        /// Requests item details from Google Play
        /// </summary>
        /// <returns>The sku details.</returns>
        /// <param name="sku">Item sku.</param>
        public static string getSkuDetails(string sku)
        {
            // Returns the plugin's JSON text directly, or null when billing is not marked as
            // supported, so callers that parse the result must handle null.
            if (isBilligSupported)
            {
                return AndroidJavaWrapper.GoogleBilling.getSkuDetails(sku);
            }
            else
            {
                logBillingNotSupported();
            }

            return null;
        }

        /// <summary>
        /// Receive purchase check from Google Play
        /// </summary>
        /// <returns>The purchase check.</returns>
        /// <param name="purchaseToken">Purchased item token.</param>
        public static string getPurchaseCheck(string purchaseToken)
        {
            if (isBilligSupported)
            {
                return AndroidJavaWrapper.GoogleBilling.getPurchaseCheck(purchaseToken);
            }
            else
            {
                logBillingNotSupported();
            }

            return null;
        }

        /// <summary>
        /// Requests purchase consuming. 
        /// Google Play allows purchasing only unique product. 
        /// For purchasing product more than once it need to be consumed before next purchasing process.
        /// </summary>
        /// <param name="token">Purchased item token.</param>
        public static void consumePurchase(string token)
        {
            // Same two gates as the other requests. A refused consume leaves the purchase
            // unconsumed, and only a log line records it.
            if (isBilligSupported)
            {
                if (!IsTransactionStarted)
                {
                    addTransaction("consumePurchase");
                    AndroidJavaWrapper.GoogleBilling.consumePurchase(token);
                }
                else
                {
                    logImcompleteTransaction("consumePurchase");
                }
            }
            else
            {
                logBillingNotSupported();
            }
        }

        /// <summary>
        /// Requests purchase consuming for array of purchases if it is support by Google Play
        /// </summary>
        /// <param name="tokens">Purchased items tokens.</param>
        public static void consumePurchaseArray(string[] tokens)
        {
            if (isBilligSupported)
            {
                if (!IsTransactionStarted)
                {
                    addTransaction("consumePurchaseArray");
                    // The tokens are packed into one JSON array string, so tokens "t1" and "t2"
                    // become ["t1","t2"]; a null tokens array throws here, after the pending flag
                    // has already been set.
                    JsonData jsonArray = new JsonData();
                    foreach (var token in tokens)
                    {
                        jsonArray.Add(token);
                    }
                    AndroidJavaWrapper.GoogleBilling.consumePurchaseArray(jsonArray.ToJson());
                }
                else
                {
                    logImcompleteTransaction("consumePurchaseArray");
                }
            }
            else
            {
                logBillingNotSupported();
            }
        }

        /// <summary>
        /// Shared log line for any request refused because billing support is false.
        /// </summary>
        private static void logBillingNotSupported()
        {
            Log.e("Billing is not supported or not is not ready yet!");
        }

        /// <summary>
        /// Names both the refused call and the pending one, e.g. consumePurchase refused while
        /// launchPurchaseFlow is pending.
        /// </summary>
        private static void logImcompleteTransaction(string actionName)
        {
            Log.e(actionName + " called while previous transaction " + transactionName + " is not completed");
        }

        /// <summary>
        /// Returns early in the editor, so the pending flag never blocks editor calls.
        /// </summary>
        private static void addTransaction(string name)
        {
            if (Config.Platform.Editor)
                return;
            isTransactionStarted = true;
            transactionName = name;
        }

        /// <summary>
        /// Called first in every callback, so any plugin answer frees the next request.
        /// </summary>
        private static void clearTransaction()
        {
            isTransactionStarted = false;
            transactionName = null;
        }

        //----------Callbacks----------

        private void OnBillingSupported(string json)
        {
            // The flag is cleared before the event is raised, so subscribers can start a new
            // request from inside their handler.
            clearTransaction();
            JsonData jsonData = JsonExtention.getJsonData(json);
            // Expects a boolean billingSupported field in the plugin JSON.
            isBilligSupported = (bool) jsonData["billingSupported"];
            if (onBillingSupported != null)
            {
                onBillingSupported(isBilligSupported);
            }
        }

        private void OnIabServiceDisconnected()
        {
            clearTransaction();
            // After a disconnect, every gated request logs billing-not-supported until a new
            // billing-supported callback reports true.
            isBilligSupported = false;
            if (onIabServiceDisconnected != null)
            {
                onIabServiceDisconnected();
            }
        }

        private void OnInventoryReceived(string json)
        {
            clearTransaction();
            // The result can be null when binding fails; GoogleIABHandler checks for that.
            InventoryResponse invResp =
                PropertyBinder.readDataModel_Json<InventoryResponse>(JsonExtention.getJsonData(json));
            if (onInventoryReceived != null)
            {
                onInventoryReceived(invResp);
            }
        }

        private void OnPurchaseFinished(string json)
        {
            clearTransaction();
            PurchaseResponse response =
                PropertyBinder.readDataModel_Json<PurchaseResponse>(JsonExtention.getJsonData(json));
            if (onPurchaseFinished != null)
            {
                onPurchaseFinished(response);
            }
        }

        private void OnConsumingFinished(string json)
        {
            clearTransaction();
            ConsumingResponse response =
                PropertyBinder.readDataModel_Json<ConsumingResponse>(JsonExtention.getJsonData(json));
            if (onConsumingFinished != null)
            {
                onConsumingFinished(response);
            }
        }

        private void OnConsumingFinishedArray(string json)
        {
            clearTransaction();
            // The plugin sends a bare JSON array. It is wrapped as {"responses": [...]} so it
            // binds to the responses field of ConsumingArrayResponse.
            var argumentsJson = new JsonData();
            argumentsJson.SetJsonType(JsonType.Object);
            argumentsJson.Add("responses", JsonExtention.getJsonData(json));
            ConsumingArrayResponse response = PropertyBinder.readDataModel_Json<ConsumingArrayResponse>(argumentsJson);
            if (onConsumingFinishedArray != null)
            {
                onConsumingFinishedArray(response);
            }
        }
    }
}
