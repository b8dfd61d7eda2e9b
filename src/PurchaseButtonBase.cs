using System;
using UnityEngine;

public abstract class PurchaseButtonBase : MonoBehaviour
{
    [SerializeField] private PromoTimer promoTimer;

    protected Action<PMProductInfo> clickHandler;

    [HideInInspector]
    public PMProductInfo productInfo;

    protected bool _enabled = true;
    public bool Enabled
    {
        get { return _enabled; }
        set { _enabled = value; }
    }

    public abstract void SetProduct(PMProductInfo info);

    public void AddClickHandler(Action<PMProductInfo> clickHandler)
    {
        this.clickHandler = clickHandler;
    }

    public void OnClick()
    {
        if (clickHandler != null && _enabled)
        {
            clickHandler(productInfo);
        }
#if UNITY_EDITOR
        else // simulate purchase
        {
            Evt<PMProductInfo, string, string>.Dispatch(
                "PMPurchaseController.PURCHASE_SUCCESS",
                productInfo,
                "receipt",
                "receiptSignature"
            );
        }
#endif
    }

    protected void SetTimer(long promotionStartTime, int promotionDuration, UILabel timeDisplay)
    {
        if (promoTimer != null)
        {
            promoTimer.SetTimer(
                promotionStartTime,
                promotionDuration,
                timeDisplay,
                PromoTimer.DisplayMode.labeled,
                () =>
                {
                    Evt<PurchaseButtonBase>.Dispatch(Events.REMOVE_BUTTON, this);
                }
            );
        }
    }

    public struct Events
    {
        public const string REMOVE_BUTTON = "PurchaseButtonBase.REMOVE_BUTTON";
    }
}
