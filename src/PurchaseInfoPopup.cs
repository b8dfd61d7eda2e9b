/*
 * A single popup placed in the scene shows a product's price, name and description, buys it
 * through PurchaseAndroid and reports the result through optional callbacks. Show stores the
 * product and callbacks, fills the view and fades the panel in. Hide fades it out, then
 * deactivates the object. Success runs its callback and closes the popup; failure runs its
 * callback and leaves the popup open.
 */
using UnityEngine;
using UnityHelpers;
using UnityEngine.SceneManagement;

/// <summary>
/// 购买信息弹窗
/// </summary>
public class PurchaseInfoPopup : AbstractPopup
{
    private static PurchaseInfoPopup instance = null;
    public static PurchaseInfoPopup Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            string levelName = SceneManager.GetActiveScene().name;
            // GameObject.Find only returns active objects, so the popup is found only while it is
            // active.
            GameObject itemGO = GameObject.Find("Popup - PurchaseInfoPopup");

            if (itemGO != null)
            {
                instance = itemGO.GetComponent<PurchaseInfoPopup>();
                // Awake is run explicitly so the found popup is hidden, its children are active
                // and its panel is cached before it is returned.
                instance.Awake();
                return instance;
            }
            else
            {
                DDebug.LogError("----------------------------No reward popup on the scene!", LogTags.UI);
                // Callers get null when the popup is absent and must check for it.
                return null;
            }
        }
    }
             
    //本地化文本
    public UILabel priceLabel;
    public UILabel titleLabel;
    public UILabel descLabel;
    public UIButtonDelegate buyButton;
    public UIButtonDelegate closeButton;

    private callFun _successCallback;
    private callFun _failCallback;
    private PMProductInfo m_productInfo;

    private UIPanel panel;

    void Awake()
    {

        instance = this;
        // The root starts hidden while its children are switched on, so activating the root later
        // reveals all its content.
        gameObject.SetActive(false);
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetActive(true);
        }
        // May be null, in which case Show and Hide switch instantly without fading.
        panel = gameObject.GetComponent<UIPanel>();
    }

    /// <summary>
    /// 显示购买信息弹窗
    /// </summary>
    public void Show(PMProductInfo info, string desc = "", callFun successCallback = null, callFun failCallBack = null)
    {
        // Callbacks are kept in fields, so each Show replaces those from the previous one.
        m_productInfo = info;
        _successCallback = successCallback;
        _failCallback = failCallBack;
        OnCreateView(desc);
        gameObject.SetActive(true);
        if (panel)
        {
            // Alpha is reset to 0 before showing. The 0.25 s fade starts after a 0.1 s delay and
            // calls OnIntroFinish when done.
            panel.alpha = 0f;
            var fadeIn = new FadeUIPanelTo(1f, 0.25f);
            var callOnFinish = new Call(() => { OnIntroFinish(); });
            var seq = new Sequence(fadeIn, callOnFinish);
            Delayed.Call(0.1f, () => seq.Start(gameObject));
        }
        else
        {
            OnIntroFinish();
        }
    }

    public void OnCreateView(string desc = "")
    {
        // With no product, the labels and button handlers keep their previous values.
        if (m_productInfo == null)
        {
            DDebug.LogError("PMProductInfo is null!", LogTags.UI);
            return;
        }
        priceLabel.text = m_productInfo.formattedPrice;
        titleLabel.text = m_productInfo.name;
        descLabel.text = desc;

        // Handlers are assigned rather than added, so repeated calls replace them. The purchase is
        // keyed by itemName.
        buyButton.onClickHandler = () =>
        {
            PurchaseAndroid.getInstance().purchase(m_productInfo.itemName, (callFun)PurcahseSuccess, (callFun)PurchaseFailed);
        };
        closeButton.onClickHandler = () =>
        {
            Hide();
        };
        
    }

    public override void Hide()
    {
        if (panel)
        {
            // Alpha is forced to 1 so the 0.25 s fade always starts from fully visible.
            panel.alpha = 1f;
            var fadeOut = new FadeUIPanelTo(0f, 0.25f);
            var callFinish = new Call(() =>
            {
                gameObject.SetActive(false);
                OnOutroFinish();
            }); // hide and call OnOutroFinish after panel fades out
            var seq = new Sequence(fadeOut, callFinish);
            seq.Start(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
            OnOutroFinish();
        }
    }

    /// <summary>
    /// The string from the purchase call is passed unchanged to the success callback before the
    /// popup closes.
    /// </summary>
    public void PurcahseSuccess(string index)
    {
        if (_successCallback != null)
        {
            _successCallback(index);
        }
        Hide();
    }

    public void PurchaseFailed(string index)
    {
        if (_failCallback != null)
        {
            _failCallback(index);
        }
    }
}
