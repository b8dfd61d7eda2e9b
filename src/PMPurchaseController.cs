/*
 * Wraps in-app purchasing in a singleton that survives scene loads and reports results as
 * string-keyed Evt dispatches. Awake keeps the first instance, builds the working _products list
 * from the inspector list and starts an IAPs manager whose events feed the private On* handlers.
 * Manager initialization runs only in the MainMenu or SplashScene scenes and is retried every few
 * seconds otherwise, or after a failure. A successful initialization triggers a restore, and
 * restored IDs credit currency or unlock gear. Buying and single-product restore go through
 * PurchaseAndroid instead and report the product remembered in m_productInfo. GoogleKeyDecrypted
 * stores a string in the serialized GoogleKey int array and reads it back.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;
using Galnovia.Interfaces;
using Galnovia.IAPs;
using UnityEngine.SceneManagement;

public class PMPurchaseController : MonoBehaviour, ICoroutable {
    
    /// <summary>
    /// Seconds to wait before another initialization attempt. Used both while a gameplay scene is
    /// active and after a failed initialization.
    /// </summary>
    private const float IAPS_MANAGER_INITIALIZATION_INTERVAL = 5;

    [Serializable]
    public enum TabType {
        Packs,
        Eagles,
        Coins,
        assaultRifleTab,
        shotgunTab,
        heavyRifleTab,
        revive,
        oneKeyFullUpgrade,
        czGift,
        Weapons,
    };

    /// <summary>
    /// Product list set in the inspector; curProducts returns it, and each entry's Clone() is added
    /// to _products at startup.
    /// </summary>
    public List<PMProductInfo> Products;

    public List<PMProductInfo> ProductsIOS;

    static PMPurchaseController _instance;

    /// <summary>
    /// Working list built from Clone() of each Products entry. Lookups, the ID list sent to the
    /// manager, availability flags and store data all use this list rather than Products.
    /// </summary>
    private List<PMProductInfo> _products ;
    public List<PMProductInfo> curProducts
    {
        get
        {
            return Products;
        }
    }
    
    void Awake()
    {
        // if another script exists, destroy self
        if (_instance != null)
        {
            // A later copy moves the surviving instance under its own parent and destroys itself
            // before touching any state, so products are not rebuilt and manager handlers are not
            // subscribed a second time.
            _instance.transform.parent = gameObject.transform.parent;
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        // An empty list is only logged; startup continues and the manager is initialized with no
        // product IDs.
        if (curProducts.Count <= 0)
        {
            DDebug.LogError("No products defined.");
        }
        _instance = this;
        _products = new List<PMProductInfo>();
        
        foreach (PMProductInfo it in curProducts)
            _products.Add(it.Clone());
        // Subscribes the manager events and makes the first initialization attempt.
        InitializePurchases();
    }
    
    public static PMPurchaseController Instance
    {
        get
        {
            return _instance;
        }
    }

    private IAPsManager _IAPsManager;
    private UnityHelpers.Sequence _delayedIAPsManagerInitialization = null;
    /// <summary>
    /// When set, OnInitiailzeSuccess clears it and dispatches the product list as soon as
    /// initialization finishes.
    /// </summary>
    private bool _availableProductsRequestedBeforeInitialized = false;
    /// <summary>
    /// Set by an initialize success and cleared by a failure; RestorePurchases checks it before
    /// asking the manager for anything.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// Cleared by both purchase result handlers.
    /// </summary>
    private bool _purchaseInProgress = false;

    /// <summary>
    /// Only Packs, Eagles and Coins have names; every other tab, for example shotgunTab, yields
    /// "notDefined".
    /// </summary>
    public static string TabType2String(TabType type) {
        switch (type)
        {
            case TabType.Packs:
                return "Packs";
            case TabType.Eagles:
                return "Eagles";
            case TabType.Coins:
                return "Coins";
            default:
                return "notDefined";
        }
    }

    /// <summary>
    /// The handlers below dispatch string literals with the same text as these keys, so renaming a
    /// key here also needs the matching literal changed.
    /// </summary>
    public struct Event
    {
        public const string INITIALIZE_SUCCESS = "PMPurchaseController.INITIALIZE_SUCCESS";           
        public const string INITIALIZE_FAILED = "PMPurchaseController.INITIALIZE_FAILED";     
        public const string AVAILABLE_PRODUCTS_RECEIVED = "PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED";     
        public const string AVAILABLE_PRODUCTS_FAILED = "PMPurchaseController.AVAILABLE_PRODUCTS_FAILED";     
        public const string PURCHASE_SUCCESS = "PMPurchaseController.PURCHASE_SUCCESS";       
        public const string PURCHASE_FAILED = "PMPurchaseController.PURCHASE_FAILED";     
        public const string RESTORE_SUCCESS = "PMPurchaseController.RESTORE_SUCCESS";           
        public const string RESTORE_FAILED = "PMPurchaseController.RESTORE_FAILED";           
    }

    /// <summary>
    /// OnProductPurchaseFail compares manager messages with CANT_MAKE_PAYMENTS and
    /// PURCHASE_CANCELED by exact equality and with IAP_VERIFICATION_ERROR by substring;
    /// NOT_INITIALIZED_YET is sent when a restore is asked for before initialization.
    /// </summary>
    public struct Error
    {
        public const string CANT_MAKE_PAYMENTS = "YOU NEED TO ENABLE PAYMENTS IN YOUR DEVICE SETTINGS";
        public const string IAP_VERIFICATION_ERROR = "IAP VERIFICATION FAILED.";
        public const string PURCHASE_IN_PROGRESS = "ANOTHER PURCHASE HASN'T FINISHED YET";
        public const string PURCHASE_CANCELED = "PURCHASE HAS BEEN CANCELED BY THE USER";
        public const string NOT_INITIALIZED_YET = "SORRY, WE CAN'T CONNECT TO THE STORE. CHECK YOUR INTERNET CONNECTION";
    }

    /// <summary>
    /// Linear search with ordinal string equality; returns the first matching product, or null for
    /// an unknown ID or an empty or null list.
    /// </summary>
    public PMProductInfo GetProductInfoForID(string id)
    {
        // go through all the products
        if (_products != null && _products.Count > 0)
        {
            foreach (PMProductInfo it in _products)
            {
                if (it.productID == id)
                {
                    return it;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Makes the first restore after initialization differ from later ones.
    /// </summary>
    bool _firstRestoreRequest = true;

    /// <summary>
    /// 恢复购买
    /// </summary>
    /// <param name="productInfo">Product info.</param>
    public void RestorePurchase(PMProductInfo productInfo)
    {
        // Remembered so OnBuySuccess can say which product finished, because PurchaseAndroid
        // passes an empty string to its callbacks. Only one product is tracked, so a second
        // request before the result arrives replaces it.
        m_productInfo = productInfo;
        // The platform call is keyed by itemName, not productID.
        PurchaseAndroid.getInstance().restorePurchase(productInfo.itemName, OnBuySuccess, OnBuyFail);
    }

    private PMProductInfo m_productInfo;


    /// <summary>
    /// 购买商品
    /// </summary>
    /// <param name="productInfo"></param>
    public void PurchaseProduct(PMProductInfo productInfo)
    {
        m_productInfo = productInfo;
        PurchaseAndroid.getInstance().purchase(productInfo.itemName,OnBuySuccess,OnBuyFail);
    }

    /// <summary>
    /// 购买成功
    /// </summary>
    /// <param name="productID">Product I.</param>
    public void OnBuySuccess(string productID="")
    {
        // Ignores productID and dispatches the product from the last PurchaseProduct or
        // RestorePurchase call, with the literal strings "receipt" and "receiptSignature" in the
        // two receipt slots.
        Evt<PMProductInfo, string, string>.Dispatch("PMPurchaseController.PURCHASE_SUCCESS", m_productInfo, "receipt", "receiptSignature");
    }

    /// <summary>
    /// 购买失败
    /// </summary>
    /// <param name="productID">Product I.</param>
    public void OnBuyFail(string productID="")
    {
        // Sends the same fixed message whatever the cause.
        Evt<string>.Dispatch("PMPurchaseController.PURCHASE_FAILED", "购买失败");
    }

    public void PuchaseByProtectId(string productId)
    {
    }
        
    public void RestorePurchases()
    {
        // Before initialization, starts a new attempt, which may itself be deferred in a gameplay
        // scene, and reports failure at once instead of waiting for it.
        if (!_initialized)
        {
            InitializeIAPsManager();
            Evt<string>.Dispatch("PMPurchaseController.RESTORE_FAILED", Error.NOT_INITIALIZED_YET);
            return;
        }
        // we restore implicitly after initialization, so I request restore explicitly only after the first time
        _IAPsManager.GetPurchasedProducts(!_firstRestoreRequest);
        // After this the flag stays false, so the first restore passes false to
        // GetPurchasedProducts and every later one passes true.
        _firstRestoreRequest = false;
    }
    
    public void RequestAvailableProducts()
    {
        // Dispatches synchronously with the whole list, whether or not store data has been
        // received yet.
        Evt<List<PMProductInfo>>.Dispatch("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", FilterAvailableProducts());
    }

    public PMProductInfo[] GetAllDefinedProducts()
    {
        // A new array, but it holds the same PMProductInfo objects as _products.
        return _products.ToArray();
    }

    /// <summary>
    /// Runs from Awake for the surviving instance. It sets _instance again, rebuilds _products,
    /// subscribes the eight manager events and then starts initialization.
    /// </summary>
    private void InitializePurchases()
    {
        DDebug.Log("Purchase Controller initialization");

        _instance = this;

        _products = new List<PMProductInfo>();
        foreach (PMProductInfo product in curProducts)
        {
            _products.Add(product.Clone());
        }

        // Handlers are added with +=, so running this again on the same manager would subscribe
        // each handler twice.
        _IAPsManager = IAPsManagerEditor.GetInstance();
        _IAPsManager.initializeSuccessEvent += OnInitiailzeSuccess;
        _IAPsManager.initializeFailEvent += OnInitiailzeFailed;
        _IAPsManager.availableProductsReceivedEvent += OnAvailableProductsReceived;
        _IAPsManager.availableProductsFailedEvent += OnAvailableProductsFailed;
        _IAPsManager.purchasedProductsReceivedEvent += OnPurchasedProductsReceived;
        _IAPsManager.purchasedProductsFailedEvent += OnPurchasedProductsFailed;
        _IAPsManager.purchaseSuccessEvent += OnProductPurchaseSuccess;
        _IAPsManager.purchaseFailedEvent += OnProductPurchaseFail;

        InitializeIAPsManager();
    }

    private void InitializeIAPsManager()
    {
        // Cancels any queued retry so that at most one delayed attempt is pending.
        KillDelayedInitializeIAPsManager();

        // In any other scene, for example a gameplay level, the attempt is pushed back by
        // IAPS_MANAGER_INITIALIZATION_INTERVAL and the scene is checked again then.
        if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "SplashScene")
        {
            DDebug.Log("Initializing holded because app is in a game mode");
            DelayedInitializeIAPsManager(IAPS_MANAGER_INITIALIZATION_INTERVAL);
            return;
        }

        DDebug.Log("Initializing IAPsManager");
        // Passes this controller, which implements ICoroutable, the product IDs in _products
        // order, and an empty string.
        _IAPsManager.Initialize(this, GetProductsIDs(), string.Empty);
    }

    private void DelayedInitializeIAPsManager(float delay)
    {
        KillDelayedInitializeIAPsManager();
        // The returned sequence is kept so that KillDelayedInitializeIAPsManager can abort it.
        _delayedIAPsManagerInitialization = UnityHelpers.Delayed.Call(delay, InitializeIAPsManager);
    }

    private void KillDelayedInitializeIAPsManager()
    {
        if (_delayedIAPsManagerInitialization != null)
        {
            _delayedIAPsManagerInitialization.Abort();
            _delayedIAPsManagerInitialization = null;
        }
    }

    private List<string> GetProductsIDs()
    {
        List<string> ids = new List<string>();
        // IDs follow _products order, including products the store later marks unavailable.
        foreach (PMProductInfo info in _products)
        {
            ids.Add (info.productID);
        }
        return ids;
    }

    public List<PMProductInfo> FilterAvailableProducts()
    {
        // Returns the live list itself, not a filtered copy, so receivers share and can change the
        // same product objects.
        return _products;
    }
    
    private void OnInitiailzeSuccess()
    {
        _initialized = true;
        // A retry may still be queued from an earlier failure or scene wait; aborting it prevents
        // a second Initialize call.
        KillDelayedInitializeIAPsManager();
        Evt.Dispatch("PMPurchaseController.INITIALIZE_SUCCESS");
        DDebug.Log("Initialization of IAPsManager success");
        
        if (_availableProductsRequestedBeforeInitialized)
        {
            _availableProductsRequestedBeforeInitialized = false;
            RequestAvailableProducts();
        }
        // A restore follows each initialization success, and it is the first one that passes false
        // to the manager.
        RestorePurchases();
    }
    
    private void OnInitiailzeFailed(string message)
    {
        _initialized = false;
        KillDelayedInitializeIAPsManager();
        Evt<string>.Dispatch("PMPurchaseController.INITIALIZE_FAILED", message);
        DDebug.Log("Initialization of IAPsManager failed - next attempt in several seconds");
        // Failure always schedules another attempt, so initialization keeps retrying until it
        // succeeds.
        DelayedInitializeIAPsManager(IAPS_MANAGER_INITIALIZATION_INTERVAL);
    }
    
    private void OnAvailableProductsReceived(List<StoreItemVO> storeItemsVOs)
    {
        Dictionary<string, StoreItemVO> storeItemsVOsDict = new Dictionary<string, StoreItemVO>();
        foreach (StoreItemVO storeItemVO in storeItemsVOs)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so store item IDs must be
            // unique here.
            storeItemsVOsDict.Add(storeItemVO.itemID, storeItemVO);
        }
        foreach (PMProductInfo productInfo in _products)
        {
            // A product the store did not return is marked unavailable and keeps its earlier data;
            // only found products get FillWithProduct.
            productInfo.available = storeItemsVOsDict.ContainsKey(productInfo.productID);
            if (productInfo.available)
            {
                productInfo.FillWithProduct(storeItemsVOsDict[productInfo.productID]);
            }
            else
            {
                DDebug.LogWarning("Product '" + productInfo.productID + "' is not available in IAB.");
            }
        }
        DDebug.Log("Available products received and mapped to PMProductInfos");
        Evt<List<PMProductInfo>>.Dispatch("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", FilterAvailableProducts());
    }
    
    private void OnAvailableProductsFailed(string message = "")
    {
        DDebug.Log("Available products failed");
        Evt<string>.Dispatch("PMPurchaseController.AVAILABLE_PRODUCTS_FAILED", message);
    }
    
    private void OnPurchasedProductsReceived(List<string> ids)
    {
        // A null list skips crediting, but RESTORE_SUCCESS is still dispatched below.
        if (ids != null)
        {
            foreach (PMProductInfo productInfo in _products)
            {
                if (ids.IndexOf(productInfo.productID) > -1)
                {
                    if (productInfo.consumable)
                    {
                        // Only positive values are credited. Example: softValue 500 and hardValue
                        // 0 adds 500 soft currency and leaves hard currency unchanged; the product
                        // is then consumed with the manager.
                        if (productInfo.softValue > 0)
                        {
                            UserPreferences.SoftCurrency += productInfo.softValue;
                        }
                        if (productInfo.hardValue > 0)
                        {
                            UserPreferences.HardCurrency += productInfo.hardValue;
                        }
                        _IAPsManager.ConsumeProduct(productInfo.productID);
                    }
                    else if (productInfo.gears != null)
                    {
                        // Non-consumable product with gears: each non-consumable gear is added
                        // without charge and its skin equipped when one is set. A non-consumable
                        // product with null gears gets nothing.
                        GearItem gearItem;
                        for (int i = 0; i < productInfo.gears.Length; i++)
                        {
                            gearItem = productInfo.gears[i].gearItem;
                            if (!gearItem.consumable)
                            {
                                PersistentDataAccessors.AddItemFree(gearItem); // add for free, we already paid
                                if (productInfo.gears[i].skin != null)
                                {
                                    PersistentDataAccessors.SetEquippedSkin(gearItem.itemKey, productInfo.gears[i].skin.uniqueKey);
                                }
                                DDebug.Log("Product restored: " + gearItem.name);
                            }
                        }
                        // The product ID is flagged true in ObscuredPrefs even when all its gears
                        // are consumable and none were added.
                        ObscuredPrefs.SetBool(productInfo.productID, true);
                    }
                }
            }
            // Saved once, after all products have been processed.
            ObscuredPrefs.Save();
        }
        DDebug.Log("All products successfully restored");
        Evt.Dispatch("PMPurchaseController.RESTORE_SUCCESS");
    }
    
    private void OnPurchasedProductsFailed(string message = "")
    {
        DDebug.Log("Products restore failed");
        Evt<string>.Dispatch("PMPurchaseController.RESTORE_FAILED", message);
    }
    
    private void OnProductPurchaseSuccess(string productID = "", string receipt = "", string receiptSignature = "")
    {
        DDebug.Log("Product of id: \"" + productID + "\" successfully purchased");
        _purchaseInProgress = false;
        // An ID not found in _products is dispatched as a null product.
        Evt<PMProductInfo, string, string>.Dispatch("PMPurchaseController.PURCHASE_SUCCESS", GetProductInfoForID(productID), receipt, receiptSignature);
    }

    private void OnProductPurchaseFail(string message = "")
    {
        DDebug.Log("Product purchase failed: \n" + message);
        _purchaseInProgress = false;

        // All branches dispatch PURCHASE_FAILED with a payload equal to message; the checks only
        // separate expected failures, matched exactly or by substring, from the rest.
        if (message == Error.CANT_MAKE_PAYMENTS)
        {
            Evt<string>.Dispatch("PMPurchaseController.PURCHASE_FAILED", Error.CANT_MAKE_PAYMENTS);
        }
        else if (message == Error.PURCHASE_CANCELED)
        {
            Evt<string>.Dispatch("PMPurchaseController.PURCHASE_FAILED", Error.PURCHASE_CANCELED);
        }
        else if (message.Contains (Error.IAP_VERIFICATION_ERROR)) {
            Evt<string>.Dispatch ("PMPurchaseController.PURCHASE_FAILED", message);
        }
        else
        {
            Evt<string>.Dispatch("PMPurchaseController.PURCHASE_FAILED", message);
        }
    }

    /// <summary>
    /// The getter rebuilds the string from GoogleKey through GetKey. The setter writes it into a
    /// new GoogleKey array of random ints.
    /// </summary>
    public string GoogleKeyDecrypted
    {
        get
        {
            return GetKey();
        }
        set
        {
            // Each write uses new random numbers, so skipping an unchanged value keeps the
            // serialized array the same.
            if (GetKey() == value)
            {
                return;
            }
            char[] chars = value.ToCharArray();
            int arrayLength = 3;
            int charsLength = chars.Length;
            // Three rows of charsLength ints, filled with random values first. Example: a 10-char
            // string gives 30 ints, with row r of column i at r * 10 + i.
            GoogleKey = new int[arrayLength * charsLength];
            System.Random rand = new System.Random();
            for (int i = 0; i < arrayLength; i++)
            {
                for(int j = 0; j < charsLength; j++)
                {
                    GoogleKey[i * charsLength + j] = (int)(uint)(rand.NextDouble() * uint.MaxValue);
                }
            }
            uint a;
            uint b;
            uint c;
            int n;
            int shift;
            uint mask;
            int n0, n1;
            for (int i = 0; i < chars.Length; i++)
            {
                // Picks the byte lane for each character: i = 0 gives lane 3 (shift 24), i = 1
                // lane 0 (shift 0), i = 2 shift 8, i = 3 shift 16, then the cycle repeats.
                n = (i + 11) % 4;
                shift = n * 8;
                
                // unique indexes to store key parts in array in random order
                n0 = (i * 661) % arrayLength;
                // 661 leaves remainder 1 when divided by 3, so n0 is i % 3. The (i * 673) % 2 * 3
                // term adds 0 or 3, which does not change the result mod 3, so n1 is (i + 2) % 3
                // and always a different row. Example: i = 0 gives rows 0 and 2, and i = 4 gives
                // rows 1 and 0.
                n1 = ((i * 673) % 2 * 3 + n0 + arrayLength - 1) % arrayLength;

                // The character XOR 170 is placed in its lane.
                a = ((uint)chars[i] ^ 170) << shift;
                // The mask clears that lane, so the other three bytes of c are random.
                mask = (uint)~((0xff) << shift);
                b = (uint)(rand.NextDouble() * uint.MaxValue);
                c = a | (mask & b);
                // Only row n0 of column i is written; row n1 keeps the random pad that is XORed in
                // here, and the third row stays random filler.
                GoogleKey[n0 * charsLength + i] = (int)(c ^ GoogleKey[n1 * charsLength + i]);
            }
        }
    }

    /// <summary>
    /// Public, so Unity serializes it even though it is hidden in the inspector.
    /// </summary>
    [HideInInspector]
    public int[] GoogleKey;

    private string GetKey()
    {
        // With no stored array the key reads as an empty string.
        if (GoogleKey == null)
        {
            return string.Empty;
        }
        int arrayLength = 3;
        // Each character owns one column across the three rows.
        int charsLength = GoogleKey.Length / arrayLength;
        char[] chars = new char[charsLength];
        uint encrypted;
        uint decrypted;
        int n;
        int shift;
        char char_i;
        int n0, n1;
        for (int i = 0; i < chars.Length; i++)
        {
            n = (i + 11) % 4;
            shift = n * 8;

            // same unique indexes used to read key parts from array
            n0 = (i * 661) % 3;
            n1 = ((i * 673) % 2 * 3 + n0 + arrayLength - 1) % arrayLength;

            // XORing the two cells with the setter's row formulas cancels the pad and gives back
            // c.
            encrypted = (uint)GoogleKey[n0 * charsLength + i] ^ (uint)GoogleKey[n1 * charsLength + i];
            decrypted = (encrypted >> shift) ^ 170;
            // Keeping the low 8 bits drops the random bytes that lie above the lane after the
            // shift, for example for shift 0.
            char_i = (char)((decrypted) & 0xff);
            chars[i] = char_i;
        }
        return new string(chars);
    }

    #region ICoroutable implementation

    /// <summary>
    /// Explicit interface members forward to MonoBehaviour, so coroutines run on this object, which
    /// DontDestroyOnLoad keeps across scenes.
    /// </summary>
    UnityEngine.Coroutine ICoroutable.StartCoroutine(System.Collections.IEnumerator routine)
    {
        return base.StartCoroutine(routine);
    }

    void ICoroutable.StopCoroutine(System.Collections.IEnumerator routine)
    {
        base.StopCoroutine(routine);
    }

    #endregion

}
