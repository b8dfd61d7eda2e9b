/*
 * Shows a special promotional entry with floored soft and hard amounts, a name and two sprites. It
 * searches the current promos for one whose promo product ID matches this product. With a match,
 * the timer and old/new prices appear, the single price is hidden, and SetTimer starts the
 * countdown. Without one, the timer and promo prices are hidden and only the regular formatted
 * price is shown. Sprites keep their previous width rather than height.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseButtonSpecialPromo : PurchaseButtonBase
{
    public UILabel productName;
    public UILabel soft;
    public UILabel hard;
    public UILabel oldPrice;
    public UILabel newPrice;
    public UILabel price;
    public UILabel timer;

    public UISprite background;
    public UISprite product;

    private PeriodicalPromotions.IAPPromoData promoData;

    public override void SetProduct(PMProductInfo info)
    {
        productInfo = info;
        List<PeriodicalPromotions.IAPPromoData> promos = PeriodicalPromotions.GetCurrIAPPromos();

        productName.text = info.name;
        // Floors the amounts, so a softValue of 99.9 shows "99" and -0.5 shows "-1".
        soft.text = Mathf.FloorToInt(info.softValue).ToString();
        hard.text = Mathf.FloorToInt(info.hardValue).ToString();
        newPrice.text = info.formattedPrice;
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
            price.gameObject.SetActive(false);

            newPrice.text = promoData.promoProductInfo.formattedPrice;
            oldPrice.text = promoData.baseProductInfo.formattedPrice;

            SetTimer(promoData.startTime, promoData.durationSecs, timer);
        }
        else
        {
            timer.transform.parent.gameObject.SetActive(false);
            oldPrice.gameObject.SetActive(false);
            newPrice.gameObject.SetActive(false);
            price.gameObject.SetActive(true);
            price.text = info.formattedPrice;
        }
    }

    /// <summary>
    /// Restoring the old width after locking the aspect to width keeps proportions. A native
    /// 200×100 sprite with an old width of 100 ends at 100×50.
    /// </summary>
    void SwapSprite(UISprite sprite, string name, bool keepAspectRatio = true)
    {
        int previousWidth = sprite.width;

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
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            sprite.width = previousWidth;
        }
    }
}
