/*
 * Tests for the settings menu's language list, the once-a-day share reward, achievements, reminder
 * notifications and the about, more-games and back buttons. Each test builds only the objects its
 * job needs, using SettingsScene helpers such as Inactive, Child and Restart. It then steps the
 * engine and checks labels, prefs, currency, opened URLs and host calls. Restart clears objects
 * and cached statics and reloads the prefs, so it stands in for a second launch that reads what
 * the first one saved.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using static Tests.SettingsScene;

namespace Tests
{
	/// <summary>Change language.</summary>
	public class SettingsLanguageTests : SettingsTest
	{
		/// <summary>The first scene's LocalizationManager, a localized hint, and the settings' language list (hidden until opened).</summary>
		static GameObject Menu(out UILabel hint, out UIPopupList list)
		{
			// The LocalizationManager is created before the menu, so the language is already
			// chosen when the hint's localize component first reads its key.
			Make("LocalizationManager", typeof(UILabel), typeof(LocalizationManager));
			GameObject menu = Make("Menu");
			hint = Child<UILabel>(menu, "Hint");
			hint.gameObject.AddComponent<UIExtendedLocalize>().key = "Hint1";
			// Settings starts switched off, so LanguageSelection only wakes when the test opens
			// it, as it would when the player opens the settings.
			GameObject settings = Inactive("Settings");
			list = Child<UIPopupList>(settings, "Language");
			list.gameObject.AddComponent<LanguageSelection>();
			// One step lets the awakened components pick the language and fill the hint before
			// Menu returns.
			Engine.Step();
			return settings;
		}

		[Fact]
		public void TheDeviceLanguageIsUsedAndTheListSwitchesIt()
		{
			// The device language is set before Menu builds the manager, because the manager reads
			// it when it wakes.
			Application.systemLanguage = SystemLanguage.Polish;
			UILabel hint;
			UIPopupList list;
			GameObject settings = Menu(out hint, out list);
			Assert.Equal("Polish", Localization.language);
			Assert.Equal("Ulepszaj broń w zbrojowni.", hint.text);

			settings.SetActive(true);
			Engine.Step();
			// The list holds eight languages in this order; this test expects Polish in second
			// place.
			Assert.Equal(new List<string> { "English", "Polish", "Thai", "Spanish", "Portuguese", "Russian", "French", "Arabic" }, list.items);
			// The list opens on the language in use, and a pick from it stays.
			Assert.Equal("Polish", list.value);
			list.value = "English";
			// Stepping 1.5 seconds gives the change from the list time to reach
			// Localization.language and relabel the hint.
			Engine.StepSeconds(1.5f);
			Assert.Equal("English", Localization.language);
			Assert.Equal("Upgrade your weapons in the armory.", hint.text);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnUnsupportedDeviceLanguageFallsBackToEnglish()
		{
			Application.systemLanguage = SystemLanguage.German;
			UILabel hint;
			UIPopupList list;
			Menu(out hint, out list);
			Assert.Equal("English", Localization.language);
			Assert.Equal("Upgrade your weapons in the armory.", hint.text);
		}
	}

	/// <summary>Share for eagles once a day.</summary>
	public class SettingsShareTests : SettingsTest
	{
		static FacebookShare Scene(out ConfirmMonit popup)
		{
			LocalizationExtension.LoadJSONLocalization();
			Localization.language = "English";
			GameObject popupGo = Inactive("Popup - no internet");
			popup = popupGo.AddComponent<ConfirmMonit>();
			popup.title = Child<UILabel>(popupGo, "Title");
			popup.message = Child<UILabel>(popupGo, "Message");
			popup.confirmButton = Child(popupGo, "Ok");
			GameObject go = Inactive("Share");
			FacebookShare share = go.AddComponent<FacebookShare>();
			share.shareButton = Child<UIButtonDelegate>(go, "Button");
			share.popup = popup;
			go.SetActive(true);
			return share;
		}

		[Fact]
		public void SharingGivesFiveEaglesOnceADay()
		{
			// With a zero offset the first sync gives the current real time, so the share counts
			// for today.
			TimeServer.offsetSeconds = 0;
			SyncServerTime();
			ConfirmMonit popup;
			FacebookShare share = Scene(out popup);
			Assert.True(share.shareButton.gameObject.activeSelf);

			Tap(share.shareButton);
			// The balance starts at 100 hard currency, so one share gives 105 and the share on the
			// next day gives 110.
			Assert.Equal(105f, UserPreferences.HardCurrency);
			Assert.Contains("facebook.com/dialog/share", Assert.Single(Engine.OpenedUrls));
			Assert.False(share.shareButton.gameObject.activeSelf);
			// Turning the share object off and on again runs its enable logic once more, and the
			// button must still stay hidden for the rest of the day.
			share.gameObject.SetActive(false);
			share.gameObject.SetActive(true);
			Assert.False(share.shareButton.gameObject.activeSelf);

			// The player comes back the next day.
			Restart();
			// The sync happens with the clock 86460 seconds ahead, one day plus a minute, so the
			// earlier share falls on a past day. The offset is then reset so later syncs start
			// from zero.
			TimeServer.offsetSeconds = 86400 + 60;
			SyncServerTime();
			TimeServer.offsetSeconds = 0;
			share = Scene(out popup);
			Assert.True(share.shareButton.gameObject.activeSelf);
			Tap(share.shareButton);
			Assert.Equal(110f, UserPreferences.HardCurrency);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void WithoutServerTimeSharingShowsTheNoInternetPopup()
		{
			// The time server is silent only during the tap and answers again afterwards, so only
			// the share sees no server time.
			TimeServer.answering = false;
			ConfirmMonit popup;
			FacebookShare share = Scene(out popup);
			Tap(share.shareButton);
			TimeServer.answering = true;
			Assert.True(popup.gameObject.activeSelf);
			Assert.Equal("NO INTERNET CONNECTION", popup.title.text);
			// With no server time there is no reward, no opened URL, and the button stays visible
			// so the player can try again.
			Assert.Equal(100f, UserPreferences.HardCurrency);
			Assert.Empty(Engine.OpenedUrls);
			Assert.True(share.shareButton.gameObject.activeSelf);
		}
	}

	/// <summary>Achievements, reminders, about/more games/quit.</summary>
	public class SettingsServicesTests : SettingsTest
	{
		[Fact]
		public void AchievementsAnswerNotSignedIn()
		{
			List<string> log = new List<string>();
			// Every log message is collected, because the only sign of the not-signed-in answer is
			// a log line.
			Application.LogCallback collect = (text, trace, type) => log.Add(text);
			Application.logMessageReceived += collect;
			try
			{
				Make("Achievements", typeof(SignInToAchievementsService));
				GameObject won = Inactive("HarborCompleted");
				won.AddComponent<UnlockAchievementOnEnable>().achievement = AchievementsService.Achievements.harbourCompleted;
				won.SetActive(true);
				Engine.Step();
			}
			finally
			{
				// The handler is removed in finally, so a failing step cannot leave it attached
				// for other tests.
				Application.logMessageReceived -= collect;
			}
			Assert.Contains(log, l => l.Contains("not signed in"));
			Assert.Empty(Engine.Exceptions);
		}

		static string[] Scheduled()
		{
			// The saved ids are separated by ';' and empty entries are dropped, so a missing key
			// gives an empty array.
			return ObscuredPrefs.GetString("scheduledNotificationsIds", "").Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void LeavingTheGameSchedulesRemindersAndComingBackCancelsThem()
		{
			Make("Notifications", typeof(NotificationsManager));
			// Using two energies leaves two refills pending, so pausing has an energy reminder to
			// schedule.
			DailyChallengeController.UseEnergy(2);
			Engine.Pause(true);
			// No text for the Push keys ships in the localization, so each reminder carries its key.
			LocalNotifications.Reminder energy = LocalNotifications.Scheduled[0];
			Assert.Equal("Major GUN", energy.title);
			Assert.Equal("PushEnergy", energy.text);
			// Two refills at 15 minutes each plus 10 seconds give 1810 seconds. The range allows
			// up to two seconds to pass before scheduling.
			Assert.InRange(energy.delaySeconds, 10 + 2 * 15 * 60 - 2, 10 + 2 * 15 * 60);
			// The ids saved in the prefs must match the scheduled reminders, in the same order.
			Assert.Equal(Scheduled(), LocalNotifications.Scheduled.ConvertAll(r => r.id.ToString()));

			Restart();
			Make("Notifications", typeof(NotificationsManager));
			// After a restart nothing is scheduled until the app is paused again, and resuming
			// with Pause(false) cancels the reminders.
			Assert.Empty(LocalNotifications.Scheduled);
			Engine.Pause(true);
			Assert.NotEmpty(LocalNotifications.Scheduled);
			Engine.Pause(false);
			Assert.Empty(LocalNotifications.Scheduled);
		}

		[Fact]
		public void WithFullEnergyNoEnergyReminderIsScheduled()
		{
			Make("Notifications", typeof(NotificationsManager));
			Engine.Pause(true);
			// Energy is full here, and the prefs list fourteen scheduled ids.
			Assert.Equal(14, Scheduled().Length);
		}

		[Fact]
		public void AboutMoreGamesAndBackGoThroughTheHost()
		{
			AndroidHost.MUtils host = Host();
			GameObject menu = Inactive("Menu");
			GameObject about = Child(menu, "About");
			GameObject aboutPopup = Child(menu, "AboutPopup");
			Child<UIButtonDelegate>(aboutPopup, "Close");
			about.AddComponent<AboutButton>().AboutPop = aboutPopup;
			Child<OpenUrlButton>(menu, "MoreGames").url = "market://search?q=more+games";
			Child<ExitOnBack>(menu, "Back");
			menu.SetActive(true);
			Engine.Step();
			// Enabling the menu calls showAboutBtn on the host and hides both the about button and
			// its popup.
			Assert.Contains("showAboutBtn()", host.calls);
			Assert.False(about.activeSelf);
			Assert.False(aboutPopup.activeSelf);

			Tap(menu.transform.Find("MoreGames").gameObject);
			Assert.Equal("market://search?q=more+games", Assert.Single(Engine.OpenedUrls));

			// Pressing Escape for one step asks the host for its quit message and requests the
			// engine to quit.
			Input.SetKey(KeyCode.Escape, true);
			Engine.Step();
			Assert.Contains("quitMsg()", host.calls);
			Assert.True(Engine.QuitRequested);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
