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
			// Loading the table sets eight known languages with English current.
			LocalizationExtension.LoadJSONLocalization();
			Assert.Equal(new[] { "English", "Polish", "Thai", "Spanish", "Portuguese", "Russian", "French", "Arabic" }, Localization.knownLanguages);
			Assert.Equal("English", Localization.language);

			GameObject root = Scene("menu");
			// ok carries a UIText beside its UILabel; the language tap updates both.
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

			// The tap alone relocalizes the labels, with no step between.
			Tap(polish);
			Assert.Equal("Polish", Localization.language);
			Assert.Equal("Zamknij", ok.GetComponent<UILabel>().text);
			Assert.Equal("Zamknij", ok.GetComponent<UIText>().text);
			Assert.Equal("Ulepszaj broń w zbrojowni.", hint.GetComponent<UILabel>().text);

			// Loading the table again keeps its languages and the chosen language.
			LocalizationExtension.LoadJSONLocalization();
			Assert.Equal(8, Localization.knownLanguages.Length);
			Assert.Equal("Polish", Localization.language);
			// Setting Localization.language directly relabels as well.
			Localization.language = "Russian";
			Assert.Equal("Закрыть", ok.GetComponent<UILabel>().text);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
