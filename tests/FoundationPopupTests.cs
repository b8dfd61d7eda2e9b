/*
 * Drives the game's popups by sending OnClick to their buttons and stepping frames, with each test
 * building its popup objects under a scene root. The confirmation tests check that a tap during
 * the 0.3 s intro is ignored and that cancel runs only the current reject callback. The queue test
 * checks that a second popup waits until the first closes. The last test checks that UI animations
 * report their end even after a kill.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Taps on UIButtonDelegate reaching the game's popups, and the popup queue of AbstractPopup.</summary>
	public class FoundationPopupTests : FoundationTest
	{
		/// <summary>
		/// Builds a ConfirmationPopup with sprite buttons, text fields and currency icons under
		/// root, then switches every child off, so only Show can bring them back; the tests check
		/// this through activeSelf.
		/// </summary>
		static ConfirmationPopup ConfirmationPopup(GameObject root)
		{
			GameObject go = Under(root, "ConfirmationPopup", typeof(UIPanel));
			ConfirmationPopup popup = go.AddComponent<ConfirmationPopup>();
			popup.confirmButton = Under(go, "confirm", typeof(UISprite));
			popup.cancelButton = Under(go, "cancel", typeof(UISprite));
			popup.description = Text(go, "description");
			popup.price = Text(go, "price");
			popup.additionalInfo = Text(go, "info");
			popup.softCurrency = Under(go, "coin");
			popup.hardCurrency = Under(go, "eagle");
			// A 0.3 s intro; the tests' one-second steps are long enough for it to end.
			popup.animationClip = new AnimationClip("popupIntro", 0.3f);
			foreach (Transform child in go.transform)
			{
				child.gameObject.SetActive(false);
			}
			return popup;
		}

		// The buy itself (confirm after the intro) is MenuArmoryTests.BuyAWeaponAndPutItInASlot.
		[Fact]
		public void ConfirmTapDuringTheIntroIsIgnored_AndCancelTapRejectsAndCloses()
		{
			GameObject root = Scene("menu");
			ConfirmationPopup popup = ConfirmationPopup(root);
			root.SetActive(true);
			GearItem kevlar = Resources.Load<GearItem>("Gear/kevlar");
			List<string> outcome = new List<string>();
			List<string> opened = Heard<string>("GameAnalytics.NewPopup");
			List<string> closed = Heard<string>("GameAnalytics.PopupClosed");

			// global:: is needed because the helper method named ConfirmationPopup in this class
			// hides the type name.
			global::ConfirmationPopup.Instance.Show(kevlar, () => outcome.Add("bought"), () => outcome.Add("rejected"));
			Assert.True(popup.confirmButton.activeSelf);
			Assert.Equal("Kevlar", popup.description.text);
			Assert.Equal("0", popup.price.text);
			Assert.True(popup.softCurrency.activeSelf);
			Assert.False(popup.hardCurrency.activeSelf);
			Assert.False(popup.additionalInfo.gameObject.activeSelf);
			// This confirm tap comes before any frame, inside the intro, so outcome must still be
			// empty a full second later.
			Tap(popup.confirmButton);
			Engine.StepSeconds(1);
			Assert.Empty(outcome);
			Assert.Equal(new[] { "ConfirmationPopup" }, opened);

			// Cancel after the intro has ended runs the reject callback once, hides the buttons
			// and reports one PopupClosed.
			Tap(popup.cancelButton);
			Engine.StepSeconds(1);
			Assert.Equal(new[] { "rejected" }, outcome);
			Assert.False(popup.cancelButton.activeSelf);
			Assert.Equal(new[] { "ConfirmationPopup" }, closed);
			Assert.Empty(Engine.Exceptions);
		}

		// Shown again after a cancel: a confirm tap during the new intro runs neither buy.
		[Fact]
		public void ConfirmTapDuringTheNextIntroRunsNoEarlierBuy()
		{
			GameObject root = Scene("menu");
			ConfirmationPopup popup = ConfirmationPopup(root);
			root.SetActive(true);
			GearItem kevlar = Resources.Load<GearItem>("Gear/kevlar");
			List<string> outcome = new List<string>();

			global::ConfirmationPopup.Instance.Show(kevlar, () => outcome.Add("first bought"), () => outcome.Add("first rejected"));
			// This step lets the first intro end, so the cancel below is accepted and the popup
			// can be shown again.
			Engine.StepSeconds(1);
			Tap(popup.cancelButton);
			Engine.StepSeconds(1);
			global::ConfirmationPopup.Instance.Show(kevlar, () => outcome.Add("second bought"), () => outcome.Add("second rejected"));
			// No frame runs between the second Show and this tap, so the tap falls in the new
			// intro.
			Tap(popup.confirmButton);
			Engine.StepSeconds(1);
			Assert.Equal(new[] { "first rejected" }, outcome);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void APopupShownWhileAnotherIsOpen_IsQueuedAndShownWhenTheFirstCloses()
		{
			GameObject root = Scene("summary");
			GameObject unlockGo = Under(root, "Unlock new world popup", typeof(UnlockNewWorldPopup));
			UnlockNewWorldPopup unlock = unlockGo.GetComponent<UnlockNewWorldPopup>();
			unlock.confirmButtonGO = Under(unlockGo, "ok", typeof(UISprite));
			GameObject bonusGo = Under(root, "Currency bonus popup", typeof(AudioSource), typeof(CurrencyBonusPopup));
			CurrencyBonusPopup bonus = bonusGo.GetComponent<CurrencyBonusPopup>();
			bonus.confirmButtonGO = Under(bonusGo, "collect", typeof(UISprite));
			bonus.headerText = Text(bonusGo, "header");
			bonus.descriptionText = Text(bonusGo, "description");
			bonus.currencyAmountText = Text(bonusGo, "amount");
			bonus.hardCurrencyIcon = Under(bonusGo, "eagle");
			bonus.softCurrencyIcon = Under(bonusGo, "coin");
			// Both popups start with their children off, so a visible button shows which popup is
			// open.
			foreach (GameObject popup in new[] { unlockGo, bonusGo })
			{
				foreach (Transform child in popup.transform)
				{
					child.gameObject.SetActive(false);
				}
			}
			root.SetActive(true);
			List<string> opened = Heard<string>("GameAnalytics.NewPopup");

			UnlockNewWorldPopup.instance.Show();
			// Shown while the unlock popup is open, so its button stays off and no NewPopup name
			// is sent for it yet.
			CurrencyBonusPopup.instance.Show(50, true, null, null);
			Assert.True(unlock.confirmButtonGO.activeSelf);
			Assert.False(bonus.confirmButtonGO.activeSelf);
			Assert.Equal(new[] { "UnlockNewWorldPopup" }, opened);

			// Closing the first popup shows the queued one during the tap itself, with no frame
			// run.
			Tap(unlock.confirmButtonGO);
			Assert.False(unlock.confirmButtonGO.activeSelf);
			Assert.True(bonus.confirmButtonGO.activeSelf);
			Assert.Equal("BONUS", bonus.headerText.text);
			Assert.Equal("50", bonus.currencyAmountText.text);
			Assert.True(bonus.softCurrencyIcon.activeSelf);
			Assert.False(bonus.hardCurrencyIcon.activeSelf);
			Assert.Equal(new[] { "UnlockNewWorldPopup", "CurrencyBonusPopup" }, opened);

			Tap(bonus.confirmButtonGO);
			// After the collect tap, the soft currency equals the 50 shown.
			Assert.Equal(50f, UserPreferences.SoftCurrency);
			Assert.False(bonus.confirmButtonGO.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// A blink killed by the popup's animation manager reports the end of its next play, so the
		// cancel tap after it still closes the popup; a shake reports its end and stops playing.
		[Fact]
		public void AnimationsReportTheirEndAfterAKill()
		{
			GameObject root = Scene("menu");
			ConfirmationPopup popup = ConfirmationPopup(root);
			popup.animManager = popup.gameObject.AddComponent<Galnovia.AnimEngine.BasicUIAnimManager>();
			// An empty animation list is set by name through reflection, as the scene would set
			// the serialized field.
			Set(popup.animManager, "allAnimations", new List<Galnovia.AnimEngine.UIAnimationData>());
			root.SetActive(true);
			List<string> outcome = new List<string>();
			global::ConfirmationPopup.Instance.Show(Resources.Load<GearItem>("Gear/kevlar"), () => outcome.Add("bought"), () => outcome.Add("rejected"));
			Engine.StepSeconds(1);
			Tap(popup.cancelButton);
			// The kill comes right after the cancel tap, before the frame that would end its
			// animation; a second later outcome is still empty, and the next cancel tap must still
			// close the popup.
			popup.animManager.Kill();
			Engine.StepSeconds(1);
			Assert.Empty(outcome);
			Tap(popup.cancelButton);
			Engine.StepSeconds(1);
			Assert.Equal(new[] { "rejected" }, outcome);
			Assert.False(popup.cancelButton.activeSelf);
			Assert.False(popup.animManager.IsPlaying());

			GameObject icon = Under(root, "icon");
			// The shake type is looked up by name in UIAnimation's assembly, added as a component,
			// then cast to UIAnimation.
			var shake = (Galnovia.AnimEngine.UIAnimation)icon.AddComponent(typeof(Galnovia.AnimEngine.UIAnimation).Assembly.GetType("Galnovia.AnimEngine.UIShakeAnim"));
			int finished = 0;
			shake.OnFinished = () => finished++;
			shake.Play();
			Engine.StepSeconds(1);
			// OnFinished has fired exactly once within the second, and the shake is no longer
			// playing.
			Assert.Equal(1, finished);
			Assert.False(shake.IsPlaying());
			// A fade, as the energy panel plays on a spent icon, ends too.
			var fade = (Galnovia.AnimEngine.UIAnimation)Under(root, "energy", typeof(UISprite)).AddComponent(typeof(Galnovia.AnimEngine.UIAnimation).Assembly.GetType("Galnovia.AnimEngine.UISpriteFade"));
			fade.Play();
			Engine.StepSeconds(1);
			Assert.False(fade.IsPlaying());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
