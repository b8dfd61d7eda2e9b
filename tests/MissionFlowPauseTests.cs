/*
 * Drives the mission's pause menu by sending OnClick messages to its buttons, then checks what
 * each button does to play. PauseScreen is handed to Play as its configure step, so the menu parts
 * are added when the mission scene is built. Each test then pauses, resumes, restarts or exits,
 * and reads the pause flag, the player's position and the scenes the engine has loaded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Pause, restart and quit a mission.</summary>
	public class MissionFlowPauseTests : MissionFlowTest
	{
		/// <summary>
		/// Puts the popup with its title and description labels and the resume, restart and exit
		/// buttons under the pause menu, and the pause button in the HUD; Button later finds each
		/// of them by these names.
		/// </summary>
		private static void PauseScreen(MissionScene m)
		{
			GamePausedPopup popup = MissionScene.Add<GamePausedPopup>(m.pauseMenu);
			popup.contentTitle = MissionScene.Add<UIText>(MissionScene.Obj("Title", m.pauseMenu));
			popup.description = MissionScene.Add<UIText>(MissionScene.Obj("Description", m.pauseMenu));
			MissionScene.Obj("Resume", m.pauseMenu, typeof(ResumeGame));
			MissionScene.Obj("Restart", m.pauseMenu, typeof(RestartLevelButton));
			MissionScene.Obj("Exit", m.pauseMenu, typeof(ExitToMainMenuButton));
			MissionScene.Obj("PauseButton", m.hud, typeof(PauseButton));
		}

		[Fact]
		public void PauseResumeRestartAndQuit()
		{
			Play(PauseScreen);
			Button("PauseButton").SendMessage("OnClick");
			Assert.True(scene.pauseMenu.activeSelf);
			Assert.Equal("LevelNamePrimary 4", Button("Title").GetComponent<UIText>().text);
			// While the game is paused, a second of steps must leave the player's z where it was.
			float z = scene.player.transform.position.z;
			Engine.StepSeconds(1f);
			Assert.Equal(z, scene.player.transform.position.z);

			Button("Resume").SendMessage("OnClick");
			Assert.False(scene.pauseMenu.activeSelf);
			Engine.StepSeconds(1f);
			Assert.True(scene.player.transform.position.z > z);

			float walked = scene.player.transform.position.z;
			Button("PauseButton").SendMessage("OnClick");
			// Restart builds a new MissionScene when SharedScene loads, so the wait ends once
			// scene is no longer the old one and has its player.
			MissionScene before = scene;
			Button("Restart").SendMessage("OnClick");
			Assert.True(Engine.StepUntil(() => scene != before && scene.playerManager != null, 300));
			Engine.Step(5);
			Assert.Equal(2, Engine.LoadedScenes.Count(n => n == "Harbor_01"));
			Assert.False(scene.playerManager.paused);
			Assert.True(scene.player.transform.position.z < walked - 2f);

			scene.Go();
			Engine.StepSeconds(1f);
			Button("PauseButton").SendMessage("OnClick");
			Button("Exit").SendMessage("OnClick");
			Assert.True(Engine.StepUntil(() => Engine.LoadedScenes.Last() == "MainMenu", 300));
			Assert.Equal("harborIn", UIMap.defaultView);
			Assert.False(UserPreferences.backToMenu);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void DoubleTapOnPausePausesOnce()
		{
			Play(PauseScreen);
			Button("PauseButton").SendMessage("OnClick");
			Button("PauseButton").SendMessage("OnClick");
			Button("Resume").SendMessage("OnClick");

			Assert.False(scene.playerManager.paused);
			Assert.False(scene.pauseMenu.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
