/*
 * Shows a one-off offer popup in three modes: a single in-game gear item sold for a percentage of
 * its soft or hard currency price, a real-money pack set against a pricier base pack, or a lone
 * real-money pack. Each Show overload validates its input, hands its arguments to the base popup,
 * resets and reveals the widgets, fills the labels and item image for its mode, and wires the
 * confirm button. The gear mode buys through the in-game currency popups after lowering the gear's
 * price in place. The pack modes buy through PMPurchaseController and wait for its success or
 * failure event. Hide is reached from the reject button, a finished purchase or an expired timer;
 * it animates out, clears the mode and drops the purchase listeners.
 */
using System;
using System.Collections.Generic;
using Galnovia.AnimEngine;
using UnityEngine;
using UnityHelpers;

public class SpecialOfferPopup : AbstractSingletonPopup<SpecialOfferPopup>
{
    public GameObject confirmButtonGO;
    public GameObject rejectButtonGO;
    public GameObject softCurrencyIcon;
    public GameObject hardCurrencyIcon;

    public UIText weaponLabel1;
    public UIText weaponLabel2;
    public UIText weaponLabel3;
    public UIText headerText;
    public UIText headerTextLittle;
    public UISprite itemImage;
    public UIText previousPriceText;
    public UIText currentPriceText;
    public UIText currentPriceTextBig;
    public UIText currentPriceTextCenter;
    public GameObject currenciesGO;
    public UIText goldLabel;
    public UIText eaglesLabel;
    public AnimationClip animationClip;
    public PromoTimer promoTimer;

    public ConfirmRejectMonit confirmRejectMonit;
    public ConfirmMonit confirmMonit;
    public SimpleMonit simpleMonit;

    private enum Mode
    {
        none,
        weaponPromo,
        packPromo,
        packOffer
    }

    /// <summary>
    /// Gear-mode state: the discounted price, the original price, and the gear whose price field is
    /// changed in place while a purchase is pending, so the original can be written back.
    /// </summary>
    private int _singleGearPromoPrice;
    private int _singleGearOriginalPrice;
    private GearItem _singlePromoGear;
    private WeaponSkin _singlePromoGearSkin;

    /// <summary>
    /// Pack-mode state: the gears on display and the product sent to PMPurchaseController. In promo
    /// mode _baseProduct holds the higher-priced product, which is hidden from the store after a
    /// successful purchase if it is not consumable; the other modes set it to null.
    /// </summary>
    private PMProductGear[] _promoGears;
    private PMProductInfo _productToBuy;
    private PMProductInfo _baseProduct;

    private Mode _currMode;

    public override void Init()
    {
        // Only the reject button is wired here, once. Every Show replaces the confirm button's
        // handler, because what it buys depends on the mode.
        base.Init();

        rejectButtonGO.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
        {
            // If a confirm/reject monit is assigned, the player is asked first, and only its
            // confirm blinks the button and then quits; cancel passes null and leaves the offer
            // open. Without a monit the offer quits at once.
            bool confirmationPopupDisplayed = DisplayConfirmationPopup("Confirm", "Give up on this special offer?", 
                go =>
                {
                    UISpriteBlink btnAnimComp = rejectButtonGO.SafeComponent<UISpriteBlink>();
                    btnAnimComp.OnFinished = () => OnSpecialPromoQuit();
                    btnAnimComp.SetAnimationParams(rejectButtonGO);
                    btnAnimComp.Play();
                },
                null);

            if (!confirmationPopupDisplayed)
            {
                OnSpecialPromoQuit();
            }
        };
    }

    private void OnSpecialPromoQuit()
    {
        // Closes the offer and writes the gear's original price back, since the gear mode may have
        // left the discounted price on the shared item, then reports a cancelled result to
        // analytics.
        Hide();
        if (_singlePromoGear != null)
        {
            _singlePromoGear.price = _singleGearOriginalPrice;
        }
        Evt<GameAnalytics.ActionResult>.Dispatch("GameAnalytics.SpecialPromoResult", GameAnalytics.ActionResult.canceled);
    }

    private void OnPromoItemBought()
    {
        if (_singlePromoGear != null)
        {
            if (_singlePromoGearSkin != null)
            {
                PersistentDataAccessors.SetEquippedSkin(_singlePromoGear.itemKey, _singlePromoGearSkin.uniqueKey);
            }
            PersistentDataAccessors.AddItemFree(_singlePromoGear, 1);

            if (_singlePromoGear is WeaponItem)
            {
                PersistentDataAccessors.EquipItemToSlot("weapon", _singlePromoGear.itemKey);
            }
        }
        Evt<GameAnalytics.ActionResult>.Dispatch("GameAnalytics.SpecialPromoResult", GameAnalytics.ActionResult.success);
    }

    /// <summary>
    /// Pack promo: needs a base product and falls back to the plain pack offer when there is no
    /// promo product. It rejects empty gear lists, gear sets that differ between the two products,
    /// and packs whose gears are all owned and non-consumable.
    /// </summary>
    public virtual bool Show(PMProductInfo baseProduct, PMProductInfo promoProduct, string header, int promoDuration = 0)
    {
        if (baseProduct == null && promoProduct == null)
            return false;
        if (baseProduct == null)
            return false;
        if (promoProduct == null)
            return Show(baseProduct, header);
        if (promoProduct.gears == null || promoProduct.gears.Length < 1 || baseProduct.gears == null || baseProduct.gears.Length < 1)
            return false;
        if (!promoProduct.AreGearsTheSame(baseProduct.gears))
            return false;

        // A gear is still worth offering if it is not owned or is consumable, and one such gear is
        // enough to show the pack.
        bool allGearsBought = true;
        for (int i = 0; i < promoProduct.gears.Length; i++)
        {
            if (!PersistentDataAccessors.ItemIsBought(promoProduct.gears[i].gearItem) || promoProduct.gears[i].gearItem.consumable)
            {
                allGearsBought = false;
            }
        }
        if (allGearsBought)
            return false;

        // Passes the four-item argument list that ShowDequeuedPopup unpacks when it gets four
        // parameters.
        if (!base.Show(true, baseProduct, promoProduct, header, promoDuration))
            return false;

        // If the popup object is gone, OnOutroFinish, the same call Hide ends with, still runs
        // before giving up.
        if (DisplayPopup() == false)
        {
            OnOutroFinish();
            return false;
        }

        // Swaps the products so the cheaper one is always bought, while the pricier one is shown
        // as the previous price and used as the base of the value ratio.
        if (PMProductInfo.ParseIAPPrice(promoProduct.price) > PMProductInfo.ParseIAPPrice(baseProduct.price))
        {
            PMProductInfo tempProduct = promoProduct;
            promoProduct = baseProduct;
            baseProduct = tempProduct;
        }

        _currMode = Mode.packPromo;
        _baseProduct = baseProduct;
        _productToBuy = promoProduct;
        _promoGears = promoProduct.gears;

        int gearToShowIndex = 0;
        GearItem gearToDisplay = _promoGears[gearToShowIndex].gearItem;

        if (string.IsNullOrEmpty(header))
        {
            header = "SPECIAL ACTION PACK!";
        }

        headerTextLittle.gameObject.SetActive(true);

        // With a duration, the promo is stored and its start time and length drive a countdown in
        // the small header, prefixed with TIME LEFT. When the countdown runs out, the stored promo
        // is cleared and the popup hides. Without a duration, the small header shows the header
        // text instead.
        if (promoDuration > 0)
        {
            PeriodicalPromotions.IAPPromoData data = PeriodicalPromotions.SetIAPPromo(promoProduct, baseProduct, promoDuration);
            if (PromotionController.Instance)
            {
                PromotionController.Instance.SetIAPPromo(data);
            }

            if (promoTimer != null)
            {
                promoTimer.SetTimer(data.startTime, data.durationSecs, headerTextLittle.mainLabel, PromoTimer.DisplayMode.labeled,
                    () =>
                    {
                        PeriodicalPromotions.ClearIAPPromo(_productToBuy);
                        Hide();
                    }, "TIME LEFT: ");
            }
        }
        else
        {
            headerTextLittle.text = header;
        }

        // Ratio of the two prices, truncated to an int: a base price of 10 and a promo price of 5
        // give 200% MORE VALUE.
        headerText.text = ((int) (PMProductInfo.ParseIAPPrice(baseProduct.price) / PMProductInfo.ParseIAPPrice(promoProduct.price) * 100)) + "% MORE VALUE!";

        // The currency row appears only when the pack grants soft or hard currency;
        // HideCommonAssets has already turned it off.
        if (_productToBuy.softValue > 0 || _productToBuy.hardValue > 0)
        {
            currenciesGO.SetActive(true);
            goldLabel.text = _productToBuy.softValue.ToString();
            eaglesLabel.text = _productToBuy.hardValue.ToString();
        }
        previousPriceText.gameObject.SetActive(true);
        previousPriceText.text = baseProduct.formattedPrice;
        currentPriceTextCenter.gameObject.SetActive(true);
        currentPriceTextCenter.text = promoProduct.formattedPrice;

        // Image source in order of preference: the skin set on the first gear entry, then a
        // weapon's first available skin, then the product's main icon, then the gear's own icon.
        // DisplayGear is not called when none of these applies.
        WeaponSkin promoSkin = _promoGears[gearToShowIndex].skin;
        // PROMO gear shows the very first SKIN in AVAILABLE SKINS
        if (promoSkin != null)
        {
            DisplayGear(promoSkin.shopItemSpriteName);
        }
        else if (gearToDisplay is WeaponItem)
        {
            promoSkin = (gearToDisplay as WeaponItem).availableSkins[0];
            if (promoSkin != null)
            {
                DisplayGear(promoSkin.shopItemSpriteName);
            }
        }
        else if (!string.IsNullOrEmpty(promoProduct.mainIconPath))
        {
            DisplayGear(promoProduct.mainIconPath);
        }
        else if (!string.IsNullOrEmpty(gearToDisplay.iconPath))
        {
            DisplayGear(gearToDisplay.iconPath);
        }

        // From here, confirm starts a real-money purchase of _productToBuy.
        SetPackConfirmButtonActions();

        DisplayGearData(gearToDisplay, promoSkin);

        return true;
    }

    /// <summary>
    /// Plain pack offer: the same ownership check as the promo overload, but only one price, shown
    /// in the big price label, and no base product.
    /// </summary>
    public virtual bool Show(PMProductInfo product, string header)
    {
        if (product == null || product.gears == null || product.gears.Length < 1)
        {
            return false;
        }

        bool allGearsBought = true;
        for (int i = 0; i < product.gears.Length; i++)
        {
            if (!PersistentDataAccessors.ItemIsBought(product.gears[i].gearItem) || product.gears[i].gearItem.consumable)
            {
                allGearsBought = false;
            }
        }
        if (allGearsBought)
        {
            return false;
        }

        if (!base.Show(true, product, header))
            return false;

        if (!DisplayPopup())
        {
            OnOutroFinish();
            return false;
        }

        // Clearing _baseProduct means a purchase in this mode never hides another product from the
        // store.
        _baseProduct = null;
        _currMode = Mode.packOffer;
        _promoGears = product.gears;
        _productToBuy = product;

        int gearToShowIndex = 0;
        GearItem gearToDisplay = _promoGears[gearToShowIndex].gearItem;

        if (string.IsNullOrEmpty(header))
        {
            header = "SPECIAL ACTION PACK!";
        }

        headerText.text = header;

        if (_productToBuy.softValue > 0 || _productToBuy.hardValue > 0)
        {
            currenciesGO.SetActive(true);
            goldLabel.text = _productToBuy.softValue.ToString();
            eaglesLabel.text = _productToBuy.hardValue.ToString();
        }
        
        currentPriceTextBig.gameObject.SetActive(true);
        currentPriceTextBig.text = product.formattedPrice;

        WeaponSkin promoSkin = _promoGears[gearToShowIndex].skin;
        // PROMO gear shows the very first SKIN in AVAILABLE SKINS
        if (promoSkin != null)
        {
            DisplayGear(promoSkin.shopItemSpriteName);
        }
        else if (gearToDisplay is WeaponItem)
        {
            promoSkin = (gearToDisplay as WeaponItem).availableSkins[0];
            if (promoSkin != null)
            {
                DisplayGear(promoSkin.shopItemSpriteName);
            }
        }
        else if (!string.IsNullOrEmpty(product.mainIconPath))
        {
            DisplayGear(product.mainIconPath);
        }
        else if (!string.IsNullOrEmpty(gearToDisplay.iconPath))
        {
            DisplayGear(gearToDisplay.iconPath);
        }

        SetPackConfirmButtonActions();

        DisplayGearData(gearToDisplay, promoSkin);

        return true;
    }


    /// <summary>
    /// Gear promo: sells a gear item for promoPercent of its current price, in its own soft or hard
    /// currency. The argument list passed to base.Show is the three-item form that
    /// ShowDequeuedPopup unpacks.
    /// </summary>
    public virtual bool Show(GearItem gear, int promoPercent, string header)
    {
        if (!base.Show(true, gear, promoPercent, header))
            return false;

        if (gear == null)
        {
            return false;
        }

        if (!DisplayPopup())
            return false;

        _baseProduct = null;
        _currMode = Mode.weaponPromo;

        if (string.IsNullOrEmpty(header))
        {
            header = "ONE TIME OFFER!";
        }

        _singleGearOriginalPrice = gear.price;
        // Example: a price of 1000 at promoPercent 60 gives 600, the header reads 1000*100/600 =
        // 166% MORE VALUE, and 1000 is shown as the previous price. At 100 percent only the header
        // text is set.
        _singleGearPromoPrice = (int) (gear.price*(promoPercent/100f));
        _singlePromoGear = gear;

        if (promoPercent != 100)
        {
            headerText.text = (int) (gear.price*100f/_singleGearPromoPrice) + "% MORE VALUE!";
            headerTextLittle.gameObject.SetActive(true);
            headerTextLittle.text = header;
            previousPriceText.gameObject.SetActive(true);
            previousPriceText.text = _singlePromoGear.price.ToString();
        }
        else
        {
            headerText.text = header;
        }

        currentPriceText.gameObject.SetActive(true);
        currentPriceText.text = _singleGearPromoPrice.ToString();


        // Weapons get their name plus tier, then power over max power in green; other gears get
        // empty labels.
        SetLabel(weaponLabel1, _singlePromoGear is WeaponItem ? _singlePromoGear.gearName + Localization.Get("arsenalTier") + " " + (_singlePromoGear as WeaponItem).tier : string.Empty);
        SetLabel(weaponLabel2, _singlePromoGear is WeaponItem ? "POWER " + (_singlePromoGear as WeaponItem).WeaponPower + "/" + (_singlePromoGear as WeaponItem).MaxWeaponPower : string.Empty, PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN_TEXT));

        // The skin drawn here is used only for the image and the third label.
        WeaponSkin skin = DrawSkin(_singlePromoGear);
        SetLabel(weaponLabel3, skin != null ? skin.displayName.ToUpper() + " EDITION" : string.Empty);

        if (_singlePromoGear.currencyTypeIsSoft)
        {
            softCurrencyIcon.SetActive(true);
        }
        else
        {
            hardCurrencyIcon.SetActive(true);
        }

        if (skin != null)
        {
            DisplayGear(skin.shopItemSpriteName);
        }
        else if (!string.IsNullOrEmpty(_singlePromoGear.iconPath))
        {
            DisplayGear(_singlePromoGear.iconPath);
        }

        // The gear's price field is lowered to the promo price before any check, so
        // HasMoneyForItem, ConfirmationPopup and BuyItem all see the discount. Every cancel path
        // and every failed-purchase path below writes the original price back.
        confirmButtonGO.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
        {
            UISpriteBlink btnAnimComp = confirmButtonGO.SafeComponent<UISpriteBlink>();
            btnAnimComp.OnFinished = () =>
            {
                if (_singlePromoGear != null)
                {
                    _singlePromoGear.price = _singleGearPromoPrice;

                    // With enough money the confirmation comes straight away. Otherwise
                    // PurchasePopup is shown first with the promo price and currency type, and
                    // only its confirm leads to the same confirmation and purchase.
                    if (UserPreferences.HasMoneyForItem(_singlePromoGear))
                    {
                        ConfirmationPopup.Instance.Show(_singlePromoGear, new EvtDelegate(() =>
                        {
                            bool purchased = PersistentDataAccessors.BuyItem(_singlePromoGear);

                            if (purchased)
                            {
                                OnPromoItemBought();
                                Hide();
                            }
                            else
                            {
                                _singlePromoGear.price = _singleGearOriginalPrice;
                            }
                        }), new EvtDelegate(() =>
                        {
                            _singlePromoGear.price = _singleGearOriginalPrice;
                        }));
                    }
                    else
                    {
                        PurchasePopup.Instance.Show(_singlePromoGear.price, _singlePromoGear.currencyTypeIsSoft, "SPECIAL_OFFER", new EvtDelegate(() =>
                        {
                            ConfirmationPopup.Instance.Show(_singlePromoGear, new EvtDelegate(() =>
                            {
                                bool purchased = PersistentDataAccessors.BuyItem(_singlePromoGear);

                                if (purchased)
                                {
                                    OnPromoItemBought();
                                    Hide();
                                }
                                else
                                {
                                    _singlePromoGear.price = _singleGearOriginalPrice;
                                }
                            }), new EvtDelegate(() =>
                            {
                                _singlePromoGear.price = _singleGearOriginalPrice;
                            }));
                        }), new EvtDelegate(() =>
                        {
                            _singlePromoGear.price = _singleGearOriginalPrice;
                        }));
                    }
                }
            };
            btnAnimComp.SetAnimationParams(confirmButtonGO);
            btnAnimComp.Play();
        };

        return true;
    }

    private void SetPackConfirmButtonActions()
    {
        // Both pack modes buy through PMPurchaseController. The success and failure listeners are
        // registered just before each purchase request, and each handler unregisters both, so one
        // result is handled once. A progress monit stays up until then.
        confirmButtonGO.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
        {
            UISpriteBlink btnAnimComp = confirmButtonGO.SafeComponent<UISpriteBlink>();
            btnAnimComp.OnFinished = () =>
            {
                if (_productToBuy != null)
                {
                    if (simpleMonit != null)
                    {
                        simpleMonit.SetTitle(Localization.Get("operationInProgressHeader"));
                        simpleMonit.SetMessage(Localization.Get("operationInProgressDescription"));
                        simpleMonit.Show();
						Debug.Log("show inf four pos");
						
                    }

                    EvtBase<EvtDelegate<PMProductInfo, string, string>>.Register("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
                    EvtBase<EvtDelegate<string>>.Register("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
                    PMPurchaseController.Instance.PurchaseProduct(_productToBuy);
                }
                else{
					Debug.Log ("NO BUY HERE 341");
				}
            };
            btnAnimComp.SetAnimationParams(confirmButtonGO);
            btnAnimComp.Play();
        };
    }

    /// <summary>
    /// Hide also calls this, so closing the popup while a purchase is pending drops the listeners.
    /// </summary>
    private void UnregisterPurchaseEvents()
    {
        EvtBase<EvtDelegate<PMProductInfo, string, string>>.Unregister("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
        EvtBase<EvtDelegate<string>>.Unregister("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
    }

    /// <summary>
    /// Grants the bought product, then in promo mode hides a non-consumable base product from the
    /// store. It shows a success monit if one is assigned and closes the popup.
    /// </summary>
    private void OnPurchaseSuccess(PMProductInfo productInfo, string receipt, string receiptSignature)
    {
        UnregisterPurchaseEvents();
        simpleMonit.Hide();

        PersistentDataAccessors.AbsorbBoughtProduct(productInfo);
        if (_baseProduct != null && !_baseProduct.consumable)
        {
            _baseProduct.visibleInStore = false;
			Debug.Log ("dong ci da ci 4");
        }

        if (confirmMonit != null)
        {
            confirmMonit.SetTitle(Localization.Get("PopupPurchaseSucceedHeader"));
            confirmMonit.SetMessage(productInfo.name + " " + Localization.Get("PopupPurchaseSucceedDescription"));
            confirmMonit.Show();
        }

        Hide();
    }

    /// <summary>
    /// Unlike success, failure leaves the popup open so the player can retry or reject, and it
    /// shows the controller's message as it arrives.
    /// </summary>
    private void OnPurchaseFailed(string message)
    {
        UnregisterPurchaseEvents();
        simpleMonit.Hide();

        if (confirmMonit != null)
        {
            confirmMonit.SetTitle(Localization.Get("PopupPurchaseSucceedFailed"));
            confirmMonit.SetMessage(message);
            confirmMonit.Show();
        }
    }

    /// <summary>
    /// Picks a display skin for a weapon. With three or more skins it takes a random index from 1
    /// to the last, because the int form of Random.Range excludes its upper bound, so index 0 is
    /// skipped. With two skins it takes index 1, and with one it takes index 0. It returns null for
    /// non-weapons or an empty skin list.
    /// </summary>
    private WeaponSkin DrawSkin(GearItem gearItem)
    {
        WeaponSkin skin = null;
        if (!(gearItem is WeaponItem))
        {
            return null;
        }

        WeaponSkin[] skins;
        WeaponItem weap = gearItem as WeaponItem;
        skins = weap.availableSkins;

        if (skins.Length > 2)
        {
            int idx = UnityEngine.Random.Range(1, skins.Length);

            skin = skins[idx];
        }
        else if (skins.Length > 1)
        {
            skin = skins[1];
        }
        else if (skins.Length > 0)
        {
            skin = skins[0];
        }
        return skin;
    }

    /// <summary>
    /// Shared start of every Show: hides all mode-specific widgets so each mode turns on only its
    /// own, plays the intro clip if one is assigned, shows the children and plays an attached
    /// AudioSource.
    /// </summary>
    private bool DisplayPopup()
    {
        // Unity's overloaded equality makes this true for a destroyed object.
        if (this == null)
            return false;

        HideCommonAssets();

        if (animationClip)
        {
            UIClipAnimation intro = this.gameObject.SafeComponent<UIClipAnimation>();
            intro.SetAnimationParams(animationClip, null, 0f, 1.1f, true);
            intro.OnFinished = () =>
            {
                OnIntroFinish();
            };
            intro.Play();
        }

        SetThisVisible(true);

        var audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.Play();
        }

        return true;
    }

    /// <summary>
    /// Weapons get name, tier, power and skin labels. Other gears are grouped by name, and the
    /// first three groups go to the three labels with a green count; for example, two entries named
    /// Grenade give Grenade +2. Any further groups are dropped.
    /// </summary>
    private void DisplayGearData(GearItem gearToDisplay, WeaponSkin skin)
    {
        int gearToShowIndex = Array.IndexOf(_promoGears, gearToDisplay);

        if (gearToDisplay is WeaponItem)
        {
            SetLabel(weaponLabel1, gearToDisplay.gearName + Localization.Get("arsenalTier") + " " + (gearToDisplay as WeaponItem).tier);
            SetLabel(weaponLabel2, "POWER " + (gearToDisplay as WeaponItem).WeaponPower + "/" + (gearToDisplay as WeaponItem).MaxWeaponPower, PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN_TEXT));
            SetLabel(weaponLabel3, skin != null ? skin.displayName.ToUpper() + " EDITION" : string.Empty);
        }
        else
        {
            Dictionary<string, int> gearNameCount = new Dictionary<string, int>();
            string gearName = string.Empty;

            for (int i = 0; i < _promoGears.Length; i++)
            {
                gearName = _promoGears[i].gearItem.gearName;
                if (gearNameCount.ContainsKey(gearName))
                {
                    gearNameCount[gearName]++;
                }
                else
                {
                    gearNameCount[gearName] = 1;
                }
            }

            int j = 0;
            Color gearTextColor = PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN);
            foreach (KeyValuePair<string, int> countPair in gearNameCount)
            {
                j++;
                if (j == 1)
                {
                    SetLabel(weaponLabel1, countPair.Key + " [" + gearTextColor.ToHexString() + "]+ " + countPair.Value);
                }
                else if (j == 2)
                {
                    SetLabel(weaponLabel2, countPair.Key + " [" + gearTextColor.ToHexString() + "]+ " + countPair.Value);
                }
                else if (j == 3)
                {
                    SetLabel(weaponLabel3, countPair.Key + " [" + gearTextColor.ToHexString() + "]+ " + countPair.Value);
                }
                else
                {
                    break;
                }
            }
        }
    }

    private void DisplayGear(string gearName)
    {
        // Sets the sprite, refreshes its atlas and sizes it pixel-perfect with free aspect. It
        // then locks the aspect to the width, so widening by 1.2 scales the height as well: a
        // width of 200 becomes 240. An empty name hides the image.
        if (!string.IsNullOrEmpty(gearName))
        {
            itemImage.gameObject.SetActive(true);
            itemImage.spriteName = gearName;
            itemImage.gameObject.GetComponent<AutoAtlas>().Refresh();
            itemImage.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            itemImage.MakePixelPerfect();
            itemImage.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            itemImage.width = (int)(itemImage.width * 1.2f);
        }
        else
        {
            itemImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Replays a show by argument count, matching the list each overload passes to base.Show after
    /// its first flag: three for a gear promo, four for a pack promo and two for a pack offer. Any
    /// other count does nothing.
    /// </summary>
    protected override void ShowDequeuedPopup(object[] showParams)
    {
        if (showParams != null)
        {
            if (showParams.Length == 3)
            {
                Show(showParams[0] as GearItem, (int)showParams[1], (string)showParams[2]);
            }
            else if (showParams.Length == 4)
            {
                Show(showParams[0] as PMProductInfo, showParams[1] as PMProductInfo, (string)showParams[2], (int)showParams[3]);
            }
            else if (showParams.Length == 2)
            {
                Show(showParams[0] as PMProductInfo, (string)showParams[1]);
            }
        }
    }

    private void SetLabel(UIText label, string text)
    {
        SetLabel(label, text, Color.white);
    }

    /// <summary>
    /// Prefixes the text with a bracketed hex color tag, the same markup DisplayGearData places
    /// before its green count.
    /// </summary>
    private void SetLabel(UIText label, string text, Color color)
    {
        label.text = "[" + color.ToHexString() + "]" + text;
    }

    /// <summary>
    /// Toggles only the direct children, leaving this object active so its component keeps running
    /// and can show the popup again.
    /// </summary>
    public virtual void SetThisVisible(bool value)
    {
        for (int i = 0; i < transform.childCount; ++i)
            transform.GetChild(i).gameObject.SetActive(value);
    }

    /// <summary>
    /// Turns off every widget that only some modes use; each Show turns the ones it needs back on.
    /// </summary>
    public void HideCommonAssets()
    {
        headerTextLittle.gameObject.SetActive(false);
        previousPriceText.gameObject.SetActive(false);
        currentPriceText.gameObject.SetActive(false);
        currentPriceTextBig.gameObject.SetActive(false);
        currentPriceTextCenter.gameObject.SetActive(false);
        currenciesGO.gameObject.SetActive(false);
        hardCurrencyIcon.SetActive(false);
        softCurrencyIcon.SetActive(false);
    }

    /// <summary>
    /// Returns false when no confirm/reject monit is assigned, so the caller can act without
    /// asking.
    /// </summary>
    private bool DisplayConfirmationPopup(string title, string message, Action<GameObject> onConfirm = null, Action<GameObject> onCancel = null)
    {
        if (confirmRejectMonit != null)
        {
            confirmRejectMonit.SetTitle(title);
            confirmRejectMonit.SetMessage(message);
            confirmRejectMonit.onConfirmClick = onConfirm;
            confirmRejectMonit.onCancelClick = onCancel;
            confirmRejectMonit.Show();
            return true;
        }
        return false;
    }

    private void Hide()
    {
        // With a clip, plays it with its last flag false, and when it ends hides the children and
        // calls OnOutroFinish; without a clip, does both at once. The mode, purchase listeners and
        // progress monit are reset right away, not after the animation.
        if (animationClip)
        {
            UIClipAnimation intro = this.gameObject.SafeComponent<UIClipAnimation>();
            intro.OnFinished = () =>
            {
                SetThisVisible(false);
                OnOutroFinish();
            };
            intro.SetAnimationParams(animationClip, null, 0f, 1.1f, false);
            intro.Play();
        }
        else
        {
            SetThisVisible(false);
            OnOutroFinish();
        }

        _currMode = Mode.none;
        UnregisterPurchaseEvents();
        simpleMonit.Hide();
    }
}
