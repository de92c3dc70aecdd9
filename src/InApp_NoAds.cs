/*
 * Handles the single in-app purchase that removes ads, through the Prime31 GoogleIAB plugin. Start
 * initialises billing and queries the product, OnEnable and OnDisable attach and detach handlers
 * on GoogleIABManager's static events, and NoAds starts the purchase. A successful purchase writes
 * RingsNOADS = 1 to PlayerPrefs, which GameManager reads to hide its no-ads button and skip
 * interstitials, then consumes the product; the other handlers only log.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using System;


public class InApp_NoAds : MonoBehaviour
{
    void Start()
    {
        // set our public key
        var key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        GoogleIAB.init(key);

        // Optionally you can pre-load your SKUs at startup as well. This can be used instead of the verification done in the
        // billingSupportedEvent event. If you call queryInventory it makes the most sense to do it from the billingSupportedEvent
        var skus = new string[] { "com.outthinking.ringgame.noads" };
        // The same product id appears here, in purchaseSucceededEvent and in NoAds, so all three
        // must change together.
        GoogleIAB.queryInventory(skus);




    }



    void OnEnable()
    {
        // Listen to all events for illustration purposes
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        // Every += here has a matching -= in OnDisable; keep them paired so a disabled or
        // destroyed component is not left on the static events.
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }



    void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
    }


    void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }


    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);
    }


    void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
    }


    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent received");
    }


    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        // The flag is saved before consuming, so ads stay off whatever the consume call reports.
        PlayerPrefs.SetInt("RingsNOADS", 1);

        GoogleIAB.consumeProduct("com.outthinking.ringgame.noads");
        Debug.Log("purchaseSucceededEvent: " + purchase);



    }


    void purchaseFailedEvent(string error, int response)
    {
        Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
    }


    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }


    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }

    public void NoAds()
    {
        // Only starts the purchase; the outcome arrives through purchaseSucceededEvent or
        // purchaseFailedEvent.
        GoogleIAB.purchaseProduct("com.outthinking.ringgame.noads");
    }



}
