/*
 * Connects static C# calls to native iOS store functions and turns native results back into C#
 * events. Each public call reaches native code only when Config.Platform.iOS_Device is set;
 * elsewhere the calls do nothing and CanMakePayments returns true. Native results arrive as JSON
 * strings in OnProductList and OnBuyProduct, are parsed into response models, and are raised as
 * onProductList and onBuyProduct for subscribers such as StoreHandler.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using Logic;

namespace Tablets.Billing.Apple
{
    public class StoreManager : MonoBehaviour
    {
        #region Events
        public static event Action<ProductListResponseModel> onProductList;
        public static event Action<BuyProductResponseModel> onBuyProduct;
        #endregion

        #region Methods

        /// <summary>
        /// Keeps this object alive across scene loads so native results still have a receiver.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public static bool CanMakePayments()
        {
            Log.d("CanMakePayments");

            if (Config.Platform.iOS_Device)
            {
                return StoreManager_CanMakePayments();
            }
            else
            {
                return true;
            }
        }

        public static void CheckForPendingTransactions()
        {
            Log.d("CheckForPendingTransactions");

            if (Config.Platform.iOS_Device)
            {
                StoreManager_CheckForPendingTransactions();
            }
        }

        /// <summary>
        /// A null or empty list is rejected before the platform check. The ids are sent to native
        /// code as one JSON array string.
        /// </summary>
        public static void RequestProductList(List<string> productIds)
        {
            Log.d("RequestProductList");

            if (productIds == null || productIds.Count == 0)
            {
                Log.e("Failed to request product list, productIds is null or empty");
                return;
            }
                       
            if (Config.Platform.iOS_Device)
            {
                string data = LitJson.JsonMapper.ToJson(productIds);

                if (data != null)
                {
                    StoreManager_RequestProductList(data);
                }
                else
                {
                    Log.e("Failed to convert product ids to json");
                }                
            }
        }

        public static void BuyProduct(string productId)
        {
            Log.d("productId = {0}", productId);
            
            if (Config.Platform.iOS_Device)
            {
                if (productId != null)
                {
                    StoreManager_BuyProduct(productId);
                }
                else
                {
                    Log.e("Failed to buy product, productId is null");
                }
            }
        }

        /// <summary>
        /// Called after the server's verdict on a receipt.
        /// </summary>
        public static void FinishTransaction(string transactionId)
        {
            Log.d("transactionId = {0}", transactionId);

            if (Config.Platform.iOS_Device)
            {
                if (transactionId != null)
                {
                    StoreManager_FinishTransaction(transactionId);
                }
                else
                {
                    Log.e("Failed to finish transaction, transactionId is null");
                }
            }
        }

        private void OnProductList(string data)
        {
            Log.d("OnProductList");

            // The event is raised only when it has subscribers; otherwise the result is not
            // parsed.
            if (onProductList != null)
            {
                onProductList.Invoke(PropertyBinder.readDataModel_Json<ProductListResponseModel>(JsonExtention.getJsonData(data)));
            }    
        }

        private void OnBuyProduct(string data)
        {
            Log.d("OnBuyProduct");

            if (onBuyProduct != null)
            {
                onBuyProduct.Invoke(PropertyBinder.readDataModel_Json<BuyProductResponseModel>(JsonExtention.getJsonData(data)));
            }
        }
        #endregion

        #region Import methods     
          
        /// <summary>
        /// "__Internal" binds each entry point to native functions linked into the iOS app itself.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "StoreManager_CanMakePayments")]
        private static extern bool StoreManager_CanMakePayments();

        [DllImport("__Internal", EntryPoint = "StoreManager_CheckForPendingTransactions")]
        private static extern void StoreManager_CheckForPendingTransactions();

        [DllImport("__Internal", EntryPoint = "StoreManager_RequestProductList")]
        private static extern void StoreManager_RequestProductList(string data);        

        [DllImport("__Internal", EntryPoint = "StoreManager_BuyProduct")]
        private static extern void StoreManager_BuyProduct(string data);

        [DllImport("__Internal", EntryPoint = "StoreManager_FinishTransaction")]
        private static extern void StoreManager_FinishTransaction(string data);

        #endregion
    }
}
