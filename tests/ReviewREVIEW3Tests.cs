using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Job 31: a stop that waits for the previous wave starts its own wave once that one is cleared.</summary>
	public class Review3WaveTests : GameTest
	{
		[Fact]
		public void StopWaitingForThePreviousWaveStartsItsOwnWaveWhenThatOneIsCleared()
		{
			MissionScene m = new MissionScene();
			m.configure = s => s.levels.transform.Find("Level_01").GetComponent<PlayerPath>().PlayerPoints[2].waitForPreviousWave = true;
			m.Build();
			Engine.Step();
			m.Go();
			m.KillNextEnemy();
			// The second stop's enemy comes once the player stands there; killing it wins.
			Assert.NotNull(m.NextEnemy());
			m.KillNextEnemy();
			Engine.StepSeconds(1f);
			Assert.True(m.finishedPanel.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
