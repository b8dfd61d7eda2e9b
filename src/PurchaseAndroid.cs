/*
 * Sends purchase, restore and rewarded-ad requests to AndroidInfo.instance and holds the caller's
 * callbacks until payCallBack or adCallBack reports a result. Purchases and restores share one
 * pair of callback slots, and ads use a separate pair.
 */
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Both result paths call it with string.Empty.
/// </summary>
public delegate void callFun(string str);

public class PurchaseAndroid
{

    private static PurchaseAndroid m_purchaseInstance = null;

    /// <summary>
    /// Created lazily on first use and reused afterwards.
    /// </summary>
    public static PurchaseAndroid getInstance(){
        if (m_purchaseInstance != null) {
            return m_purchaseInstance;
        }
        m_purchaseInstance = new PurchaseAndroid();
        return m_purchaseInstance;
    }

    private callFun m_paySuccess;
    private callFun m_payFailed;

    private callFun m_watchAdSuccess;
    private callFun m_watchAdFailed;

    public void purchase(string itemName, callFun paySuccess, callFun payFailed)
    {
        // A new request replaces callbacks still waiting from an earlier purchase or restore.
        m_paySuccess = paySuccess;
        m_payFailed = payFailed;
        AndroidInfo.instance.Purchase(itemName);
    }

    public void payCallBack(string end) {
        // Only the exact, case-sensitive text "Success" counts as success; any other value,
        // including null, takes the failure path.
        if ("Success".Equals(end))
        {
            // Set on each successful result, whether it came from a purchase or a restore.
            ObscuredPrefs.SetBool("pay_flag", true);
            if (m_paySuccess != null) {
                m_paySuccess(string.Empty);
                // Cleared after one call, so a repeated result does nothing. The other delegate of
                // the pair stays set.
                m_paySuccess = null;
            }
        } else {
            if (m_payFailed != null) {
                m_payFailed(string.Empty);
                m_payFailed = null;
            }
        }
    }

    public void restorePurchase(string itemName, callFun paySuccess, callFun payFailed)
    {
        // Uses the same slots as purchase, so a restore and a purchase waiting together share one
        // pair of callbacks.
        m_paySuccess = paySuccess;
        m_payFailed = payFailed;
        AndroidInfo.instance.RestorePurchase(itemName);
    }

    public void watchAd(string adPoint, callFun adSuccess, callFun adFailed)
    {
        m_watchAdSuccess = adSuccess;
        m_watchAdFailed = adFailed;
        AndroidInfo.instance.WatchAd(adPoint);
    }

    public void adCallBack(string end)
    {
        if ("Success".Equals(end))
        {
            if (m_watchAdSuccess != null)
            {
                m_watchAdSuccess(string.Empty);
                m_watchAdSuccess = null;
            }
        }
        else
        {
            if (m_watchAdFailed != null)
            {
                m_watchAdFailed(string.Empty);
                m_watchAdFailed = null;
            }
        }
    }
}
