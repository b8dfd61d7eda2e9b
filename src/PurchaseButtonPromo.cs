/*
 * Shows a promotional shop entry. The name, prices and sprites come from the product first. The
 * current promo list is then searched for an entry whose promo product ID matches; a match shows
 * the timer and both price objects, fills them from the promo and base products, and starts the
 * countdown through SetTimer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseButtonPromo : PurchaseButtonBase
{
    public UILabel productName;
    public UILabel oldPrice;
    public UILabel newPrice;
    public UILabel timer;

    public UISprite background;
    public UISprite product;

    private PeriodicalPromotions.IAPPromoData promoData;

    public override void SetProduct(PMProductInfo info)
    {
        productInfo = info;
        List<PeriodicalPromotions.IAPPromoData> promos = PeriodicalPromotions.GetCurrIAPPromos();

        productName.text = info.name;
        newPrice.text = info.formattedPrice;
        // Both prices start equal and are replaced only when a promo matches.
        oldPrice.text = info.formattedPrice;

        SwapSprite(product, info.mainIconPath);
        SwapSprite(background, info.hardIconPath, false);

        foreach (var promo in promos)
        {
            // The first matching promo wins.
            if (promo.promoProductInfo.productID == info.productID)
            {
                promoData = promo;
                break;
            }
        }

        if (promoData != null)
        {
            timer.transform.parent.gameObject.SetActive(true);
            oldPrice.gameObject.SetActive(true);
            newPrice.gameObject.SetActive(true);

            newPrice.text = promoData.promoProductInfo.formattedPrice;
            oldPrice.text = promoData.baseProductInfo.formattedPrice;

            SetTimer(promoData.startTime, promoData.durationSecs, timer);
        }
    }

    /// <summary>
    /// Free aspect lets MakePixelPerfect take the native size. Re-locking to height and restoring
    /// the old height scales the width in proportion, so a native 200×100 sprite with an old height
    /// of 50 ends at 100×50.
    /// </summary>
    void SwapSprite(UISprite sprite, string name, bool keepAspectRatio = true)
    {
        int previousHeight = sprite.height;

        sprite.spriteName = name;

        AutoAtlas a_atlas = sprite.GetComponent<AutoAtlas>();
        if (a_atlas != null)
        {
            a_atlas.Refresh();
        }

        if (keepAspectRatio)
        {
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            sprite.MakePixelPerfect();
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            sprite.height = previousHeight;
        }
    }
}
