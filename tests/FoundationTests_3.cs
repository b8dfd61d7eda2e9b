using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Issue 3: a job through NGUI: the game's table loaded into Localization and its labels following a language tap.</summary>
	public class FoundationLocalizationTests : FoundationTest
	{
		public FoundationLocalizationTests()
		{
			Localization.mDictionary.Clear();
			Localization.knownLanguages = null;
			Localization.language = null;
		}

		[Fact]
		public void TappingALanguage_RelocalizesTheGamesLabels()
		{
			LocalizationExtension.LoadJSONLocalization(Resources.Load<TextAsset>("Foundation/Localization").text);
			Assert.Equal(new[] { "English", "Polish" }, Localization.knownLanguages);
			Assert.Equal("English", Localization.language);

			GameObject root = Scene("menu");
			GameObject play = Under(root, "play", typeof(UILabel), typeof(UIText), typeof(UIExtendedLocalize));
			play.GetComponent<UIExtendedLocalize>().key = "foundationPlay";
			GameObject quit = Under(root, "quit", typeof(UILabel), typeof(UIExtendedLocalize));
			quit.GetComponent<UIExtendedLocalize>().key = "foundationQuit";
			GameObject lines = Under(root, "lines", typeof(UILabel), typeof(UIExtendedLocalize));
			lines.GetComponent<UIExtendedLocalize>().key = "foundationLines";
			GameObject polish = Under(root, "Polski", typeof(SetLanguage));
			polish.GetComponent<SetLanguage>().language = "Polish";
			root.SetActive(true);
			Engine.Step();
			Assert.Equal("PLAY", play.GetComponent<UILabel>().text);
			Assert.Equal("QUIT GAME", quit.GetComponent<UILabel>().text);
			Assert.Equal("ONE\nTWO", lines.GetComponent<UILabel>().text);

			Tap(polish);
			Assert.Equal("Polish", Localization.language);
			Assert.Equal("GRAJ", play.GetComponent<UILabel>().text);
			Assert.Equal("GRAJ", play.GetComponent<UIText>().text);
			// A key without a Polish text shows the key itself.
			Assert.Equal("foundationQuit", quit.GetComponent<UILabel>().text);

			// A second table merges in: new keys and languages join, the chosen language stays.
			LocalizationExtension.LoadJSONLocalization("{\"Russian\":{\"foundationPlay\":\"ИГРАТЬ\"},\"Polish\":{\"foundationQuit\":\"WYJDŹ\"}}");
			Assert.Equal(new[] { "English", "Polish", "Russian" }, Localization.knownLanguages);
			Assert.Equal("Polish", Localization.language);
			Assert.Equal("WYJDŹ", Localization.Get("foundationQuit"));
			Localization.language = "Russian";
			Assert.Equal("ИГРАТЬ", play.GetComponent<UILabel>().text);
			Assert.Equal("foundationQuit", quit.GetComponent<UILabel>().text);
			Localization.language = "English";
			Assert.Equal("QUIT GAME", quit.GetComponent<UILabel>().text);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
