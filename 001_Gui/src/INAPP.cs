using UnityEngine;
using Common.Logger;

using System;
using System.Collections.Generic;

public class INAPP
{
    private static Logger _log = Logger.Get(typeof(INAPP));

    private static System.Action        onRequestAppleProductComplette = null;
    private static bool                 isNeedCallCallback = false;


    public static void Update()
    {
        if (isNeedCallCallback)
        {
            if (onRequestAppleProductComplette != null)
            {
                onRequestAppleProductComplette();
            }
            
            isNeedCallCallback          = false;
            onRequestAppleProductComplette               = null;
        }
    }

    public static void RequestAppleProducts(List<MarketStore.InAppInfo> itemsList, System.Action onComplette)
    {
        onRequestAppleProductComplette = onComplette;

        bool isIphone = false;

        #if (UNITY_IPHONE || UNITY_XCODE_API)
                    isIphone = true;
        #endif

        if (isIphone)
        {
            FinishValidateProductInITunes();
        }
        else
        {
            FinishValidateProductInITunes();
        }
    }

    static void StartValidateProductInITunes(List<MarketStore.InAppInfo> itemsList)
    {
        LitJson.JsonData arDict = new LitJson.JsonData();

        foreach (MarketStore.InAppInfo item in itemsList)
        {
            if (String.IsNullOrEmpty(item.inappID)) continue;
            arDict.Add(item.inappID);
        }                 

        string InappIDDictJson      = LitJson.JsonMapper.ToJson(arDict);
        IOSNative.INAP_RequestAllAviableItem(InappIDDictJson);
    }


    public static void FinishValidateProductInITunes()
    {
        isNeedCallCallback = true;
    }
}
