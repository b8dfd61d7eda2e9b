using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// classes in charge of illustrating the iap promotions happening
/// randomly on a periodic time. The current promotions will be stored
/// in an obscured list. The promotions will be non consumables that get 
/// activated by a coin or ruby prize for a set amount of time-
/// 
/// Promotions in this class do not require coupons. They will show
/// offers in real money that depend on server time to be activated.
/// 
/// Another important thing to note, is promotions will always be questions for money
/// The original non promotional top up version of another IAP, and the iap prmotion packs
/// only exist if there is an actual time limit desired. Otherwise original iap packs should
/// be modified to reflect the new desired item quantities by changing their current quantities
/// and getting rid of the their promoDurationSecs in the coins.json and rubies.json
/// </summary>


public static class PeriodicalPromotions
{

    /// <summary>
    /// The promo product ID is appended to each key, so each product has at most one saved promo.
    /// </summary>
    private const string PROMO_START_KEY = "PeriodicalPromotions.iapPromotionStart_";
    private const string PROMO_DURATION_KEY = "PeriodicalPromotions.iapPromotionDuration_";
    private const string BASE_IAP_PRODUCT_ID = "PeriodicalPromotions.iapBaseProductID_";
    
    /// <summary>
    /// class that returns all the data important for a currently enabled periodic iap
    /// </summary>
    public class IAPPromoData
    {
        public int durationSecs;
        public long startTime;
        public PMProductInfo promoProductInfo;
        public PMProductInfo baseProductInfo;        

        public IAPPromoData(int durationSecs, long startTime, PMProductInfo promoProductInfo, PMProductInfo baseProductInfo)
        {
            this.durationSecs = durationSecs;
            this.startTime = startTime;
            this.promoProductInfo = promoProductInfo;
            this.baseProductInfo = baseProductInfo;
        }
    }

    /// <summary>
    /// self explanatory,, enables a currently disabled iap promotionalproductInfo and disables its
    /// base product info
    /// </summary>
    /// <param name="promoProductInfo"></param>
    /// <param name="durationSecs"></param>
    public static IAPPromoData SetIAPPromo(PMProductInfo promoProductInfo, PMProductInfo baseProductInfo, int durationSecs)
    {
        //invalid data
        if (promoProductInfo == null ||
            baseProductInfo == null ||
            durationSecs <= 0)
        {
            return null;                            
        }

        // Visibility is switched even when an identical promo already exists.
        baseProductInfo.visibleInStore = false;
        promoProductInfo.visibleInStore = true;
        Debug.Log("dong ci da ci 3");
        

        //set promo exists already
        IAPPromoData currPromoData = GetIAPPromoByID(promoProductInfo.productID);

        // An existing promo with the same base keeps its original start time; a different base
        // restarts the timer.
        if (currPromoData != null &&
            currPromoData.baseProductInfo == baseProductInfo)
        {
            //return as is
            return currPromoData;
        }
        

        //time:
        long startTime = DailyChallengeController.localTime;

        //save as a promo
        ObscuredPrefs.SetLong(PROMO_START_KEY + promoProductInfo.productID, startTime);
        ObscuredPrefs.SetInt(PROMO_DURATION_KEY + promoProductInfo.productID, durationSecs);
        ObscuredPrefs.SetString(BASE_IAP_PRODUCT_ID + promoProductInfo.productID, baseProductInfo.productID);

        return new IAPPromoData(durationSecs, startTime, promoProductInfo, baseProductInfo);
    }

    /// <summary>
    /// returns the iap promo data by its productID
    /// </summary>
    /// <param name="productID"></param>
    /// <returns></returns>
    public static IAPPromoData GetIAPPromoByID(string productID)
    {
        List<IAPPromoData> data = GetCurrIAPPromos();

        foreach (IAPPromoData iapPromoData in data)
        {
            if (iapPromoData.promoProductInfo.productID == productID)
            {
                return iapPromoData;
            }
        }

        return null;
    }

    /// <summary>
    /// clears the current promotional iap icons, and re-enables the original product
    /// </summary>
    /// <param name="productInfo"></param>
    public static void ClearIAPPromo(PMProductInfo productInfo)
    {
        //invalid			
        if (productInfo == null)
        {
            return;
        }

        // The cleared event is dispatched before the checks, so listeners hear it even when
        // nothing was saved.
        Evt<string>.Dispatch(Events.IAP_PROMO_CLEARED, productInfo.productID);

        //do nothing already cleared
        if (!ObscuredPrefs.HasKey(PROMO_START_KEY + productInfo.productID))
        {
            return;
        }

        
		// No purchase controller, no re-enabling of the original product - this method can be called anytime from DailyChallengeController
        if (PMPurchaseController.Instance == null)
        {
            return;
        }


        string baseIAPID = ObscuredPrefs.GetString(BASE_IAP_PRODUCT_ID + productInfo.productID);

        // If the saved base ID no longer matches a defined product this returns null and the next
        // line throws.
        PMProductInfo baseProductInfo = GetProductByID(PMPurchaseController.Instance.GetAllDefinedProducts(), baseIAPID);

        baseProductInfo.visibleInStore = true;
        productInfo.visibleInStore = false;
        Debug.Log("dong ci da ci 1");
        //clear the promo from being saved
        ObscuredPrefs.DeleteKey(PROMO_DURATION_KEY + productInfo.productID);
        ObscuredPrefs.DeleteKey(PROMO_START_KEY + productInfo.productID);
        ObscuredPrefs.DeleteKey(BASE_IAP_PRODUCT_ID + productInfo.productID);
    }

    /// <summary>
    /// returns a list of all the curreng active productsInfo
    /// </summary>
    /// <returns></returns>
    public static List<IAPPromoData> GetCurrIAPPromos()
    {
        //get data of all currently defined products
        List<IAPPromoData> iapPromoData = new List<IAPPromoData>();

        if (PMPurchaseController.Instance == null)
            return iapPromoData;
        
        PMProductInfo[] allProducts = PMPurchaseController.Instance.GetAllDefinedProducts();
        

        //clear all the ones expired first

        ClearAllFinishedPromos(allProducts);

        int i;

        for (i = 0; i < allProducts.Length; ++i)
        {
            //found store one with promo
            if (ObscuredPrefs.HasKey(PROMO_START_KEY + allProducts[i].productID))
            {
                // ok good news, we can start using the store to display it
                PMProductInfo promoProductInfo = allProducts[i];
                                
                //get duration
                int durationSecs = ObscuredPrefs.GetInt(PROMO_DURATION_KEY + promoProductInfo.productID);

                //get the start time
                long startTime = ObscuredPrefs.GetLong(PROMO_START_KEY + promoProductInfo.productID);

                //get the IAP id of the base Product
                string baseIAPID = ObscuredPrefs.GetString(BASE_IAP_PRODUCT_ID + promoProductInfo.productID);

                PMProductInfo baseProductInfo = GetProductByID(allProducts, baseIAPID);
                
                // Reading the list also reapplies store visibility for every saved promo.
                promoProductInfo.visibleInStore = true;
                baseProductInfo.visibleInStore = false;
                
                Debug.Log("dong ci da ci 2");
                //append it to our colletion
                iapPromoData.Add(new IAPPromoData(durationSecs, startTime, promoProductInfo, baseProductInfo));
            }
        }

        //sort by start Time descending
        iapPromoData.Sort(SortByStartTimeDescending);

        return iapPromoData;
    }

    /// <summary>
    /// clears the promotional iaps that finished their duration time
    /// </summary>
    public static void ClearAllFinishedPromos(PMProductInfo[] products = null)
    {
        if (products == null)
        {
            if (PMPurchaseController.Instance == null)
            {
                return;
            }

            products = PMPurchaseController.Instance.GetAllDefinedProducts();
        }

        int i;

        for (i = 0; i < products.Length; ++i)
        {
            //found store one with promo
            if (ObscuredPrefs.HasKey(PROMO_START_KEY + products[i].productID))
            {
                PMProductInfo promoProductInfo = products[i];

                //get duration
                int durationSecs = ObscuredPrefs.GetInt(PROMO_DURATION_KEY + promoProductInfo.productID);
                //get the start time
                long startTime = ObscuredPrefs.GetLong(PROMO_START_KEY + promoProductInfo.productID);

                // Expiry example: start 1000 and duration 3600 expire once localTime reaches 4600.
                if (startTime + durationSecs <= DailyChallengeController.localTime)
                {
                    ClearIAPPromo(promoProductInfo);
                }

            }
        }
    }

    /// <summary>
    /// sorting function
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private static int SortByStartTimeDescending(IAPPromoData a, IAPPromoData b)
    {
        // Never returns 0, so equal start times come out in an unspecified order.
        return a.startTime > b.startTime ? -1 : 1;
    }

    /// <summary>
    /// Returns null when no product has the ID.
    /// </summary>
    private static PMProductInfo GetProductByID(PMProductInfo[] allproducts, string id)
    {
        for (int i = 0; i < allproducts.Length; i++)
        {
            if (allproducts[i].productID == id)
            {
                return allproducts[i];
            }
        }
        return null;
    }

    public struct Events
    {
        /// <summary>
        /// string returned over the productID of the viewPackIAP that was cleared
        /// </summary>
        public const string IAP_PROMO_CLEARED = "PeriodicalPromotions.IAP_PROMO_CLEARED";
    }
}
