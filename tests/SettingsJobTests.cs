/*
 * Builds the menu's top bar, its music source and the settings popup by hand, then drives them
 * with taps and checks that the chosen music, quality, swipe sensitivity, controls and option pair
 * show at once and read back after Restart. Scene assigns every field before switching each root
 * on and stepping once, so the components start up with their references set. Both tests open the
 * popup through the top bar's settings button and step a second before checking anything. The
 * second test expects the gyro choice faded with its colliders off, while the sensitivity buttons
 * keep theirs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.SettingsScene;

namespace Tests
{
	/// <summary>The settings popup, kept across a restart.</summary>
	public class SettingsPopupTests : SettingsTest
	{
		/// <summary>
		/// Handles a test needs after Scene returns, so it can tap and check components without
		/// searching the hierarchy; after Restart a fresh Popup from a new Scene call replaces the
		/// old one.
		/// </summary>
		class Popup
		{
			public TopControl top;
			public SettingPopup popup;
			public AudioSource music;
			public Toggle musicToggle;
			public QualitySwitcher quality;
			public SwipeSensivitySwitcher sensitivity;
			public ControlsSwitcher controls;
			public UIToggle[] checkboxes;
			public UILabel version, date;
		}

		/// <summary>
		/// The returned order is three On children, then three Off children, which is what Scene
		/// relies on when it assigns indices 0 to 5 to the switcher's fields; for prefix "q" the
		/// children run from qlowOn to qhighOff.
		/// </summary>
		static GameObject[] Radio(GameObject parent, string prefix)
		{
			GameObject[] b = new GameObject[6];
			string[] names = { "lowOn", "normalOn", "highOn", "lowOff", "normalOff", "highOff" };
			for (int i = 0; i < 6; i++)
			{
				b[i] = Child(parent, prefix + names[i]);
			}
			return b;
		}

		/// <summary>The menu's top bar, its music source, and the settings popup as the menu scene holds them.</summary>
		static Popup Scene()
		{
			// Three named quality levels, so that the low button's choice can be checked by name:
			// the first test expects AndroidLow, the last of the three.
			QualitySettings.names = new[] { "AndroidFull", "AndroidHalf", "AndroidLow" };
			Popup p = new Popup();
			p.music = Make("MainMenu", typeof(AudioSource)).GetComponent<AudioSource>();

			GameObject topGo = Inactive("TopControl");
			p.top = topGo.AddComponent<TopControl>();
			p.top.m_buttonActivity = Child<UIButtonDelegate>(topGo, "Activities");
			p.top.m_buttonSetting = Child<UIButtonDelegate>(topGo, "Settings");
			// The top bar is switched on only after both buttons are assigned.
			topGo.SetActive(true);

			GameObject root = Inactive("Popup - setting");
			root.AddComponent<UIPanel>();
			p.popup = root.AddComponent<SettingPopup>();
			p.popup.backButton = Child<UIButtonDelegate>(root, "Back");

			GameObject musicGo = Child(root, "Music");
			p.musicToggle = musicGo.AddComponent<Toggle>();
			p.musicToggle.iconOn = Child(musicGo, "On");
			p.musicToggle.iconOff = Child(musicGo, "Off");
			musicGo.AddComponent<MusicButton>();

			GameObject qualityGo = Child(root, "Quality");
			GameObject[] q = Radio(qualityGo, "q");
			p.quality = qualityGo.AddComponent<QualitySwitcher>();
			p.quality.lowBtnOn = q[0]; p.quality.normalBtnOn = q[1]; p.quality.highBtnOn = q[2];
			p.quality.lowBtnOff = q[3]; p.quality.normalBtnOff = q[4]; p.quality.highBtnOff = q[5];

			GameObject sensGo = Child(root, "Sensitivity");
			GameObject[] s = Radio(sensGo, "s");
			p.sensitivity = sensGo.AddComponent<SwipeSensivitySwitcher>();
			p.sensitivity.lowBtnOn = s[0]; p.sensitivity.normalBtnOn = s[1]; p.sensitivity.highBtnOn = s[2];
			// Only the high-off sensitivity button gets a collider, because the gyro test checks
			// that this collider stays enabled.
			s[5].AddComponent<BoxCollider>();
			p.sensitivity.lowBtnOff = s[3]; p.sensitivity.normalBtnOff = s[4]; p.sensitivity.highBtnOff = s[5];

			GameObject controlsGo = Child(root, "Controls");
			p.controls = controlsGo.AddComponent<ControlsSwitcher>();
			// The gyro buttons get colliders so the second test can check that both are turned
			// off.
			p.controls.gyroBtnOn = Child<BoxCollider>(controlsGo, "gyroOn").gameObject;
			p.controls.gyroBtnOff = Child<BoxCollider>(controlsGo, "gyroOff").gameObject;
			p.controls.fadeOnGyroUnavailable.Add(Child<UISprite>(controlsGo, "gyroIcon"));
			p.controls.swipeBtnOn = Child(controlsGo, "swipeOn");
			p.controls.swipeBtnOff = Child(controlsGo, "swipeOff");
			p.controls.sensivityGroup = sensGo;

			// Two toggles of one group sharing a key, as the settings' option pair.
			p.checkboxes = new UIToggle[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject box = Child(root, "Option" + i);
				p.checkboxes[i] = box.AddComponent<UIToggle>();
				// Both toggles share group 7, so turning on the second turns off the first.
				p.checkboxes[i].group = 7;
				PersistentCheckbox pc = box.AddComponent<PersistentCheckbox>();
				// Both checkboxes store under the same key and differ only by ID; after Restart
				// the test expects the second on and the first off.
				pc.ID = i;
				pc.PersistantStoreKeyName = "settingsOption";
			}

			GameObject support = Child(root, "Support");
			SettingsSupportDataDisplay data = support.AddComponent<SettingsSupportDataDisplay>();
			data.buildVersion = Child<UILabel>(support, "Version").gameObject.AddComponent<UIText>();
			data.buildNumber = Child<UILabel>(support, "Number").gameObject.AddComponent<UIText>();
			data.buildDate = Child<UILabel>(support, "Date").gameObject.AddComponent<UIText>();
			p.version = data.buildVersion.GetComponent<UILabel>();
			VersionCounter counter = Child<VersionCounter>(root, "VersionCounter");
			// The counter's label doubles as the popup's date label, which the first test compares
			// with DDebug.GetBuildDate().
			counter.label = p.date = counter.gameObject.AddComponent<UILabel>();

			root.SetActive(true);
			Engine.Step();
			return p;
		}

		[Fact]
		public void SettingsChosenInThePopupAreKeptAcrossARestart()
		{
			Popup p = Scene();
			// Switching the root on does not leave the popup showing; only the settings button
			// shows it.
			Assert.False(p.popup.gameObject.activeSelf);

			Tap(p.top.m_buttonSetting);
			Engine.StepSeconds(1f);
			Assert.True(p.popup.gameObject.activeSelf);
			Assert.True(p.musicToggle.isOn);
			Assert.True(p.quality.highBtnOn.activeSelf);
			Assert.True(p.sensitivity.normalBtnOn.activeSelf);
			// The expected version text starts with a space.
			Assert.Equal(" 3.5.0", p.version.text);
			Assert.Equal(DDebug.GetBuildDate(), p.date.text);

			// Each control is tapped once, and half a second of steps lets the changes settle
			// before the music mute, the radio groups, the quality level and the checkbox pair are
			// checked.
			Tap(p.musicToggle);
			Tap(p.quality.lowBtnOff);
			Tap(p.sensitivity.highBtnOff);
			Tap(p.controls.swipeBtnOff);
			Tap(p.checkboxes[1]);
			Engine.StepSeconds(0.5f);
			Assert.True(p.music.mute);
			Assert.False(p.musicToggle.isOn);
			Assert.True(p.quality.lowBtnOn.activeSelf);
			Assert.False(p.quality.highBtnOn.activeSelf);
			Assert.Equal("AndroidLow", QualitySettings.names[QualitySettings.GetQualityLevel()]);
			Assert.True(p.sensitivity.highBtnOn.activeSelf);
			Assert.True(p.controls.swipeBtnOn.activeSelf);
			Assert.False(p.checkboxes[0].value);

			Tap(p.popup.backButton);
			Engine.StepSeconds(0.5f);
			Assert.False(p.popup.gameObject.activeSelf);

			// Restart and then a fresh Scene make every value below come from what was saved, not
			// from the objects of the first run.
			Restart();
			p = Scene();
			Tap(p.top.m_buttonSetting);
			Engine.StepSeconds(1f);
			Assert.True(p.music.mute);
			Assert.False(p.musicToggle.isOn);
			Assert.True(p.quality.lowBtnOn.activeSelf);
			// 0.3 is the sensitivity value the test expects the high button to have saved.
			Assert.Equal(0.3f, UserPreferences.SwipeSensitivity);
			Assert.True(p.sensitivity.highBtnOn.activeSelf);
			Assert.Equal(ControlsType.SWIPE, UserPreferences.currentControlsType);
			Assert.True(p.controls.swipeBtnOn.activeSelf);
			Assert.True(p.checkboxes[1].value);
			Assert.False(p.checkboxes[0].value);
			Assert.Empty(Engine.Exceptions);
		}
	
		[Fact]
		public void WithoutAGyroscopeTheGyroChoiceIsGreyedOutAndSwipeStaysUsable()
		{
			Popup p = Scene();
			Tap(p.top.m_buttonSetting);
			Engine.StepSeconds(1f);

			// The gyro icon is faded to 0.2 alpha and both gyro colliders are off, while the
			// high-off sensitivity button stays tappable.
			Assert.Equal(0.2f, p.controls.fadeOnGyroUnavailable[0].alpha);
			Assert.False(p.controls.gyroBtnOn.GetComponent<BoxCollider>().enabled);
			Assert.False(p.controls.gyroBtnOff.GetComponent<BoxCollider>().enabled);
			Assert.True(p.sensitivity.highBtnOff.GetComponent<BoxCollider>().enabled);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
