/*
 * Fills a shop entry from a PMProductInfo. It sets the title and price, then shows up to three
 * info lines (hard amount, soft amount, item name) depending on which values are present. The
 * number of shown lines sizes the info block and chooses the icon layout, and the main icon's
 * bottom edge is anchored to whatever that layout picked. SetRestoreButton only wires the restore
 * button once SetProduct has stored productInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class PurchaseButton : PurchaseButtonBase
{
	public CurrencyIcon currencyIcon;
	public Transform decorationContainer;
	public GameObject speciallOfer;
	public UIWidget mainWidget;

	public UISprite mainIcon;
	public UISprite softIcon;
	public UISprite hardIcon;
	public UISprite smallIcon;

	public UILabel titleLabel;
	public UILabel softLabel;
	public UILabel hardLabel;
	public UILabel itemNameLabel;

	public UILabel priceLabel;

	public UIWidget infoLabelsWidget;

	public GameObject restoreButton;
	
	/// <summary>
	/// Every label, sprite and widget field must be assigned, and each of the four icon sprites
	/// needs an AutoAtlas component, since Refresh is called on them without checks.
	/// </summary>
	public override void SetProduct(PMProductInfo info)
	{
		string softName = Localization.Get("coins", true);
		string hardName = Localization.Get("eagles", true);

		productInfo = info;
		titleLabel.text = info.name;

		priceLabel.text = info.formattedPrice;

		// Shown labels are collected in display order (hard, soft, item name), and the first and
		// last entries drive the sizing below.
		List<UILabel> usedLabels = new List<UILabel>();

		UIRect.AnchorPoint anchor1 = new UIRect.AnchorPoint();
		UIRect.AnchorPoint anchorLeft = new UIRect.AnchorPoint();
		UIRect.AnchorPoint anchorRight = new UIRect.AnchorPoint();

		//info labels
		UIRect.AnchorPoint nameAnchorLow = hardLabel.bottomAnchor;
		UIRect.AnchorPoint coinAnchorLow = softLabel.bottomAnchor;

		// Ends as the width of the widest shown label and becomes the info block's width.
		int maxTextSpace = 0;

		if (info.hardValue <= 0)	//Skip hard
		{
			hardLabel.gameObject.SetActive(false);
			// With the hard line hidden, the soft label takes the hard label's bottom anchor.
			softLabel.bottomAnchor = hardLabel.bottomAnchor ;
		}
		else
		{
			usedLabels.Add(hardLabel);
			hardLabel.gameObject.SetActive(true);
			hardLabel.text = BuildCurrencyLabel(info.hardValue, hardName);
			// When both amounts are present, the soft icon path set below overwrites this one, so
			// the small icon shows the soft currency.
			smallIcon.spriteName = info.hardIconPath;
			maxTextSpace = hardLabel.width;
		}

		// An item named "DAO12" keeps the soft line even with a zero soft value, so it reads 0
		// followed by the coins name.
		if (info.softValue <= 0 && info.itemName != "DAO12" )	//Skip soft
		{
			softLabel.gameObject.SetActive(false);
			itemNameLabel.bottomAnchor = softLabel.bottomAnchor ;
		}
		else
		{
			usedLabels.Add(softLabel);
			softLabel.gameObject.SetActive(true);
			softLabel.text = BuildCurrencyLabel(info.softValue, softName);
			smallIcon.spriteName = info.softIconPath;
			if (maxTextSpace < softLabel.width)
			{
				maxTextSpace = softLabel.width;
			}
		}

		// Contains is case-sensitive, so an item name containing "coin" or "eagle" in lower case
		// shows only its currency lines.
		if (string.IsNullOrEmpty(info.itemName) || info.itemName.Contains("coin") || info.itemName.Contains("eagle"))	//Skip item name
		{
			itemNameLabel.gameObject.SetActive(false);
		}
		else
		{
			usedLabels.Add(itemNameLabel);
			itemNameLabel.gameObject.SetActive(true);
			itemNameLabel.text = info.itemName;
			if (maxTextSpace < itemNameLabel.width)
			{
				maxTextSpace = itemNameLabel.width;
			}
		}

		// With no line shown, the icons, anchors and restore button keep whatever state they
		// already had.
		if (usedLabels.Count == 0)
		{
			return;
		}

		UILabel labelAnchor1 = usedLabels[0];
		UILabel labelAnchor2 = usedLabels[usedLabels.Count - 1];

		// Height is the line height times the count, plus the last line's bottom offset for each
		// gap. For example, 3 lines of height 30 with an offset of 8 give 90 + 16 = 106.
		infoLabelsWidget.height = labelAnchor1.height * usedLabels.Count + labelAnchor2.bottomAnchor.absolute * (usedLabels.Count - 1);
		infoLabelsWidget.width = maxTextSpace;

		// Relative 0 and 1 span the target's left to right edge. These anchors are only attached
		// when a single line is shown.
		anchorLeft.absolute = 0; anchorLeft.relative = 0;
		anchorRight.absolute = 0; anchorRight.relative = 1;

		// Count is 1 to 3 here: 2 uses the small icon, 3 uses both large icons, and 1 hides all
		// icons and centres the lone line.
		switch (usedLabels.Count)
		{
		case 2:
			hardIcon.gameObject.SetActive(false);
			softIcon.gameObject.SetActive(false);
			smallIcon.gameObject.SetActive(true);
			anchor1.target = smallIcon.transform;
			anchor1.rect = smallIcon;
			break;

		case 3:
			hardIcon.gameObject.SetActive(true);
			softIcon.gameObject.SetActive(true);
			smallIcon.gameObject.SetActive(false);
			anchor1.target = softIcon.transform;
			anchor1.rect = softIcon;
			break;

		default:
			hardIcon.gameObject.SetActive(false);
			softIcon.gameObject.SetActive(false);
			smallIcon.gameObject.SetActive(false);

			anchor1.target = usedLabels[0].transform;
			anchor1.rect = usedLabels[0];

			usedLabels[0].pivot = UIWidget.Pivot.Center;
			anchorLeft.target = mainWidget.transform;
			anchorLeft.rect = mainWidget;
			anchorRight.target = mainWidget.transform;
			anchorRight.rect = mainWidget;
			usedLabels[0].leftAnchor = anchorLeft;
			usedLabels[0].rightAnchor = anchorRight;
			// Set after attaching, giving a 10-unit inset on each side of mainWidget.
			usedLabels[0].leftAnchor.absolute = 10;
			usedLabels[0].rightAnchor.absolute = -10;
			usedLabels[0].alignment = NGUIText.Alignment.Center;

			if (info.tabType != ShopTab.ITEMS)
			{
				// mainWidget is narrowed by the small icon's width on every call that reaches this
				// branch.
				mainWidget.width -= smallIcon.width;
			}
			break;
		}
		mainIcon.spriteName = info.mainIconPath;
		softIcon.spriteName = info.softIconPath;
		hardIcon.spriteName = info.hardIconPath;

		// Each AutoAtlas is refreshed only after its sprite name has been assigned above.
		mainIcon.GetComponent<AutoAtlas>().Refresh();
		softIcon.GetComponent<AutoAtlas>().Refresh();
		hardIcon.GetComponent<AutoAtlas>().Refresh();
		smallIcon.GetComponent<AutoAtlas>().Refresh();

		//Icons

		mainIcon.MakePixelPerfect();

		// MakePixelPerfect first gives the native sprite size. Locking the aspect to height then
		// lets the anchors set the height while the width follows.
		mainIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;

		float heightFactor = 1.0f;

		// The top offset depends on the sprite name: -20 for the day1 and eagle icons, 0 for the
		// fal preview, and 20 for everything else.
		if (mainIcon.spriteName == "dailyChallenges/rewardIcons/day1_icon")
		{
			mainIcon.topAnchor.absolute = -20;
		}
		else
		{
			if (mainIcon.spriteName == "eagle_icon")
			{
				mainIcon.topAnchor.absolute = -20;
			}
			else if (mainIcon.spriteName == "shop_gear_previews/fal_preview")
			{
				mainIcon.topAnchor.absolute = 0;
			}
			else
			{
				mainIcon.topAnchor.absolute = 20;
			}
		}
		
		mainIcon.bottomAnchor = anchor1;
		// Relative 1 with zero offset puts the icon's bottom on the top edge of anchor1's rect.
		mainIcon.bottomAnchor.relative = heightFactor;
		mainIcon.bottomAnchor.absolute = 0;

		if (restoreButton)
		{
			restoreButton.SetActive(false);
		}
	}

	/// <summary>
	/// Builds an NGUI colour-tagged string: the value in yellow, then a space and the name in
	/// white. A value of 500 yields the yellow tag, "500", the white tag, " coins".
	/// </summary>
	private string BuildCurrencyLabel(float value, string name)
	{
		Color heavriestColor = PredefinedColor.GetColor(PredefinedColor.COLOR.YELLOW);
		Color middleColor = Color.white;

		string priceColorString = "[" + heavriestColor.ToHexString() + "]";
		string descColorString = "[" + middleColor.ToHexString() + "] ";
		return priceColorString + value + descColorString + name;
	}

	/// <summary>
	/// The lambda reads productInfo when clicked, not when wired. Nothing is wired if the button or
	/// product is missing.
	/// </summary>
	public void SetRestoreButton(Action<PMProductInfo> clickHandler)
	{
		if (restoreButton && productInfo != null)
		{
			restoreButton.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
			{
				clickHandler(productInfo);
			};
		}
	}
}
