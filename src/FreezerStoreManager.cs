/*
 * Keeps in-app purchases in PlayerPrefs and retries server validation until each is redeemed. Add
 * starts a store purchase and caches its info; a store success attaches a receipt, and a failure
 * drops the pending entry. Each frame Process hands one ready entry to Validate, which counts the
 * attempt, marks it redeemed on a non-error reply, tracks analytics and saves. Init must run once
 * to create the instance the static helpers use.
 */
using UnityEngine;
using System.Collections.Generic;

using Client;

public class FreezerStoreManager : StaticScript
{
    public static FreezerStoreManager instance = null;
    /// <summary>
    /// An entry is pending while its receipt is empty, ready once it has one, and done once
    /// redeemed.
    /// </summary>
    public List<PurchaseRequest.PurchaseInfo> cache = new List<PurchaseRequest.PurchaseInfo>();
    
    /// <summary>
    /// Set from sending a validation request until its reply, so only one request is in flight.
    /// </summary>
    private bool processing;
    private static bool isGeneratingID;
    
    public static void Init()
    {
        if (instance != null) return;

        var go = new GameObject("FreezerStoreManager");
        instance = go.AddComponent<FreezerStoreManager>();
    }

    protected override void Awake()
    {
        base.Awake();

        Load();
    }

    void Update()
    {
        Process();
    }
    
    void OnEnable()
    {
        StoreManager.OnPurchaseSuccess += HandlePurchaseSuccess;
        StoreManager.OnPurchaseFailed += HandlePurchaseFailed;
    }

    private void HandlePurchaseFailed(StorePurchase purchase, string reason)
    {
        TrackingManager.TrackGAEvent("Player", "Purchase Failed", reason);
        TrackingManager.Track("PurchaseFailed", reason);

        if (purchase == null)
            return;

        // Remove purchase from cache list.
        var cachedPurchase = cache.Find(obj => obj.redeemed == false && string.IsNullOrEmpty(obj.receipt) && obj.type == purchase.product.id);
        // Only the first pending entry for this product is dropped.
        cache.Remove(cachedPurchase);

        Save();
    }

    private void HandlePurchaseSuccess(StorePurchase purchase)
    {
        TrackingManager.Track("PurchaseSuccess");
		
        var cachedPurchase = cache.Find(obj => obj.redeemed == false && string.IsNullOrEmpty(obj.receipt) && obj.type == purchase.product.id);
       
        if (cachedPurchase == null)
        {
            // With no pending entry, one is created for the logged-in user; when no one is logged
            // in, nothing is cached.
            if (ClientManager.client.isLoggedIn)
            {
                cachedPurchase = new PurchaseRequest.PurchaseInfo(ClientManager.client.User._id, purchase.product.id, purchase.rawReceipt);
                AddToCache(cachedPurchase);
            }
        }

        if (cachedPurchase != null)
        {
            // An empty receipt becomes "NoReceipt" so Process still treats the entry as ready.
            cachedPurchase.receipt = string.IsNullOrEmpty(purchase.rawReceipt) ? "NoReceipt" : purchase.rawReceipt;

            Save();
        }
		
		ClientManager.client.SendPing();
    }

    void OnDisable()
    {
        StoreManager.OnPurchaseSuccess -= HandlePurchaseSuccess;
        StoreManager.OnPurchaseFailed -= HandlePurchaseFailed;
    }
    
    void Load()
    {
        cache.Clear();

        // The default gives an empty list when nothing has been stored yet.
        string json = PlayerPrefs.GetString("SpacePurchaseCache", "{\"all\":[]}");
        var wrapper = new JSONWrapper(json);
        wrapper.Get("all", ref cache);
    }

    static void AddToCache(PurchaseRequest.PurchaseInfo info)
    {
        // An empty list is reloaded first. Save writes the whole list, so without the reload it
        // would replace stored entries.
        if (instance.cache.Count == 0)
        {
            instance.Load();
        }

        instance.cache.Add(info);
        instance.Save();
    }
    
    public static bool Add(PurchaseRequest.PurchaseInfo info)
    {
        Debug.Log("FreezerStoreManager.Add - info.reason:" + info.reason);

        bool added = false;
        // The info is cached only when the store accepted the purchase request.
        added = StoreManager.instance.MakePurchase(info.type);

        if (added)
        {
            AddToCache(info);

            return true;
        }

        return false;
    }
    
    void Save()
    {
        string cacheString = string.Empty;

        // Joins entries with commas, e.g. A and B give {"all":[A,B]} and none gives {"all":[]},
        // which matches Load's default.
        cache.ForEach(obj =>
        {
            cacheString += ((string.IsNullOrEmpty(cacheString)) ? string.Empty : ",") + obj.ConvertToJSON();
        });

        PlayerPrefs.SetString("SpacePurchaseCache", "{\"all\":[" + cacheString + "]}");
        PlayerPrefs.Save();
    }

    void Validate(PurchaseRequest.PurchaseInfo info, bool showLoader)
    {
        TrackingManager.Track("PurchaseValidate");

        // Stamped before sending and again on reply. Process's 30-second filter then skips the
        // entry while the request is pending, and afterwards waits 30 seconds from the response.
        info.lastAttempt = System.DateTime.Now;
        processing = true;
        ClientManager.client.Send(new PurchaseRequest(info.userid, info.type, info.receipt, info.reason), (request, result) =>
        {
            info.lastAttempt = System.DateTime.Now;
            info.attempts++;

            processing = false;

            // Any non-error reply redeems the entry, valid or not. On error the entry keeps its
            // receipt and is retried later, with valid left unchanged.
            if (result.error == null)
            {
                info.redeemed = true; // request is successful so purchase redemption completed
                info.valid = result.json.GetBool("valid", false);

                Track(info);
            }
            else
            {
                Track(info);
            }

            Save();
        });
    }

    void Track(PurchaseRequest.PurchaseInfo info)
    {
        TrackingManager.Track(info.valid ? "Purchase" : "PurchaseInvalid", info.type, ClientManager.client.isLoggedIn ? ClientManager.client.Username : string.Empty);
		
        TrackingManager.TrackGAEvent("IAP", info.valid ? "Purchase" : "PurchaseInvalid", info.type);
		TrackingManager.TrackTiming("Player2", (long) (ClientManager.client.userData.profile.totalPlayTime * 1000), "IAP", info.type);

		Debug.Log("FSM.Track---valid:" + info.valid);
		Debug.Log("---code:" + info.currencyCode + ", price:" + info.price + ", EUR:" + Client.Data.Codex.CodexGeneral.instance.ConvertCurrencyToEuro(info.currencyCode, info.price));

        // Revenue and tier events go out only for valid purchases.
        if (info.valid)
        {
            UnityEngine.Cloud.Analytics.UnityAnalytics.Transaction(info.type, info.price, info.currencyCode, "null", "null");

            var param = new Dictionary<string, string>();
            param.Add("reason", info.reason);

            TrackingManager.TrackAdjustRevenue((double)info.price, "IAP", param);
            // Small and medium chests send PurchaseSmall, and large and huge chests send
            // PurchaseMedium. Other products send no tier event but still send the transaction
            // below.
            if (info.type == IAPManager.GetIAP(IAPManager.IAP.SMALL_CHEST_CRYSTAL))
            {
                TrackingManager.TrackAdjust("PurchaseSmall");
            }
            else if (info.type == IAPManager.GetIAP(IAPManager.IAP.MEDIUM_CHEST_CRYSTAL))
            {
                TrackingManager.TrackAdjust("PurchaseSmall");
            }
            else if (info.type == IAPManager.GetIAP(IAPManager.IAP.LARGE_CHEST_CRYSTAL))
            {
                TrackingManager.TrackAdjust("PurchaseMedium");
            }
            else if (info.type == IAPManager.GetIAP(IAPManager.IAP.HUGE_CHEST_CRYSTAL))
            {
                TrackingManager.TrackAdjust("PurchaseMedium");
            }
            else if (info.type == IAPManager.GetIAP(IAPManager.IAP.MASSIVE_CHEST_CRYSTAL))
            {
                TrackingManager.TrackAdjust("PurchaseLarge");
            }
            else if (info.type == IAPManager.GetIAP(IAPManager.IAP.ENORMOUS_CHEST_CRYSTAL))
            {
                TrackingManager.TrackAdjust("PurchaseEnormous");
            }
            TrackingManager.TrackGATransaction(info.type, string.Empty, (double)info.price);
        }
    }

    void Process()
    {
        if (processing || !ClientManager.client.isLoggedIn) return;

        // Entries stored without a user take the current user's id, one per frame.
        var p = cache.Find(obj => obj.userid == null);
        if (p != null)
        {
            p.userid = ClientManager.client.User._id;
        }
        
        // An entry needs a user, a receipt, no redemption and over 30 seconds since its last
        // attempt; one tried 45 seconds ago qualifies, one tried 10 seconds ago waits.
        var info = cache.Find(obj => obj.userid != null && string.IsNullOrEmpty(obj.receipt) == false && obj.redeemed == false && (System.DateTime.Now - obj.lastAttempt).TotalSeconds > 30);
        if (info == null) return;

        // Waits while the current window is a TinyMessageMenu, the menu type the first attempt
        // opens.
        if(WindowManager2.GetInstance().currentWindow != null && WindowManager2.GetInstance().currentWindow is TinyMessageMenu) return;

        // Only the first attempt shows the overlay; retries run without it.
        if (info.attempts == 0)
        {
            WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams() {
                message = "Processing purchase",
                showBackground = true
            });
            
            Validate(info, true);
        }
        else
        {
            Validate(info, false);
        }
    }

    public void TriggerCheckPurchases()
    {
    }
}
