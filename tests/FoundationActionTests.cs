/*
 * Runs two of the game's timed UI behaviours over simulated frames: a low-RAM popup whose panel
 * fades in and out, and a swinging prop that obeys ActionManager's pause by component type. Each
 * test advances time with Engine.StepSeconds, then checks alpha, activity, recorded events or
 * angles at chosen moments.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;
using Xunit;

namespace Tests
{
	/// <summary>The game's timing and UI motion through the UnityHelpers actions.</summary>
	public class FoundationActionTests : FoundationTest
	{
		[Fact]
		public void LowRamPopup_FadesInBeforeItsIntroEnds_AndClosesOnlyAfterFadingOut()
		{
			GameObject root = Scene("splash");
			GameObject go = Under(root, "LowRamPopup", typeof(UIPanel));
			LowRamPopup popup = go.AddComponent<LowRamPopup>();
			popup.okButton = Under(go, "ok", typeof(UISprite));
			popup.message1 = Text(go, "message1");
			popup.message2 = Text(go, "message2");
			root.SetActive(true);
			UIPanel panel = go.GetComponent<UIPanel>();
			List<string> opened = Heard<string>("GameAnalytics.NewPopup");
			List<string> events = Heard("GameAnalytics.ShortOnRAM", LowRamPopup.Event.POPUP_CLOSED);
			Assert.False(go.activeSelf);

			// The fade takes about 0.33 s: at 0.13 s alpha is midway and NewPopup has not fired,
			// and at 0.33 s alpha is 1 and "LowRamPopup" has been announced once.
			popup.Show(512);
			Assert.True(go.activeSelf);
			Assert.Equal(" NOT ENOUGH \n(512 MB) RAM MEMORY.", popup.message1.text);
			Assert.Equal(0f, panel.alpha);
			Engine.StepSeconds(0.13f);
			Assert.InRange(panel.alpha, 0.3f, 0.7f);
			Assert.Empty(opened);
			Engine.StepSeconds(0.2f);
			Assert.Equal(1f, panel.alpha);
			Assert.Equal(new[] { "LowRamPopup" }, opened);

			// ShortOnRAM is reported on the tap itself, but the popup stays active through the
			// fade-out and sends POPUP_CLOSED only once hidden.
			Tap(popup.okButton);
			Engine.StepSeconds(0.13f);
			Assert.True(go.activeSelf);
			Assert.InRange(panel.alpha, 0.3f, 0.7f);
			Assert.Equal(new[] { "GameAnalytics.ShortOnRAM" }, events);
			Engine.StepSeconds(0.2f);
			Assert.False(go.activeSelf);
			Assert.Equal(0f, panel.alpha);
			Assert.Equal(new[] { "GameAnalytics.ShortOnRAM", LowRamPopup.Event.POPUP_CLOSED }, events);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// Euler z comes back in 0..360, so DeltaAngle maps it to -180..180: 358.5 reads as -1.5.
		/// </summary>
		static float Z(GameObject go)
		{
			return Mathf.DeltaAngle(0, go.transform.rotation.eulerAngles.z);
		}

		[Fact]
		public void RotatingElement_SwingsBackAndForthForever_AndHoldsWhilePausedByType()
		{
			// A prop that the mission's pause holds (PlayerManager.Pause pauses ComponentToPause and
			// CameraController targets) and one it does not.
			GameObject prop = Make("crane", typeof(ComponentToPause), typeof(RotatingElement));
			GameObject flag = Make("flag", typeof(RotatingElement));
			Assert.Equal(1.5f, Z(prop), 2);

			// The prop starts at +1.5 degrees and crosses to the other side every 4 s: -1.5 at 4
			// s, +1.5 at 8 s, -1.5 at 12 s, and 0 halfway at 14 s.
			Engine.StepSeconds(4);
			Assert.Equal(-1.5f, Z(prop), 1);
			Engine.StepSeconds(4);
			Assert.Equal(1.5f, Z(prop), 1);
			Engine.StepSeconds(4);
			Assert.Equal(-1.5f, Z(prop), 1);
			Engine.StepSeconds(2);
			Assert.Equal(0f, Z(prop), 1);

			// The crane is held at 0 while the unpaused flag reaches +1.5; once resumed, the crane
			// still needs its own 2 s to get there.
			ActionManager.PauseTypes<ComponentToPause, CameraController>();
			Engine.StepSeconds(2);
			Assert.Equal(0f, Z(prop), 1);
			Assert.Equal(1.5f, Z(flag), 1);
			ActionManager.ResumeTypes<ComponentToPause, CameraController>();
			Engine.StepSeconds(2);
			Assert.Equal(1.5f, Z(prop), 1);

			// Disabling puts the rotation back to 0 at once, and later frames leave it there.
			prop.GetComponent<RotatingElement>().enabled = false;
			Assert.Equal(0f, Z(prop), 3);
			Engine.StepSeconds(1);
			Assert.Equal(0f, Z(prop), 3);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
