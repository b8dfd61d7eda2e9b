/*
 * Checks that NGUI's Localization, filled from the game's JSON table, drives the game's label
 * components. The first test taps a language button, then reloads the table and sets a language
 * directly. The second checks UIText's infinity key against its sign object. Labels are read only
 * after the root is switched on.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>A job through NGUI: the game's table loaded into Localization and its labels following a language tap.</summary>
	public class FoundationLocalizationTests : FoundationTest
	{
		[Fact]
		public void TappingALanguage_RelocalizesTheGamesLabels()
		{
			LocalizationExtension.LoadJSONLocalization();
			// Both the order and the contents of the language list are asserted, and English is
			// the language chosen at load.
			Assert.Equal(new[] { "English", "Polish", "Thai", "Spanish", "Portuguese", "Russian", "French", "Arabic" }, Localization.knownLanguages);
			Assert.Equal("English", Localization.language);

			GameObject root = Scene("menu");
			// ok carries both UILabel and UIText, so the tap below is checked on both.
			GameObject ok = Under(root, "ok", typeof(UILabel), typeof(UIText), typeof(UIExtendedLocalize));
			ok.GetComponent<UIExtendedLocalize>().key = "SuggestionPopupCloseButton";
			GameObject hint = Under(root, "hint", typeof(UILabel), typeof(UIExtendedLocalize));
			hint.GetComponent<UIExtendedLocalize>().key = "Hint1";
			GameObject polish = Under(root, "Polski", typeof(SetLanguage));
			polish.GetComponent<SetLanguage>().language = "Polish";
			root.SetActive(true);
			Engine.Step();
			Assert.Equal("Close", ok.GetComponent<UILabel>().text);
			Assert.Equal("Upgrade your weapons in the armory.", hint.GetComponent<UILabel>().text);

			// No frame runs between the tap and the asserts, so the labels change during the
			// OnClick itself.
			Tap(polish);
			Assert.Equal("Polish", Localization.language);
			Assert.Equal("Zamknij", ok.GetComponent<UILabel>().text);
			Assert.Equal("Zamknij", ok.GetComponent<UIText>().text);
			Assert.Equal("Ulepszaj broń w zbrojowni.", hint.GetComponent<UILabel>().text);

			// Loading the table again keeps its languages and the chosen language.
			LocalizationExtension.LoadJSONLocalization();
			Assert.Equal(8, Localization.knownLanguages.Length);
			Assert.Equal("Polish", Localization.language);
			// Setting the language directly, with no tap and no frame, also relocalizes the label.
			Localization.language = "Russian";
			Assert.Equal("Закрыть", ok.GetComponent<UILabel>().text);
			Assert.Empty(Engine.Exceptions);
		}

		// A text set to its infinity key shows the infinity sign, and keeps it when refreshed.
		[Fact]
		public void AnInfinityTextKeepsItsKeyAcrossARefresh()
		{
			GameObject root = Scene("menu");
			GameObject ammo = Under(root, "ammo", typeof(UILabel));
			GameObject sign = Under(ammo, "infinity");
			UIText text = ammo.AddComponent<UIText>();
			text.infinity = true;
			text.infinityKey = "INF";
			text.infinityObject = sign;
			root.SetActive(true);

			text.text = "INF";
			Assert.True(sign.activeSelf);
			text.refreshOnUpdate = true;
			Engine.Step();
			Assert.Equal("INF", text.text);
			Assert.True(sign.activeSelf);
			// The label itself is left empty while the key is showing, so the sign object stands
			// in for a number.
			Assert.Equal("", ammo.GetComponent<UILabel>().text);
			text.text = "12";
			Assert.False(sign.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
