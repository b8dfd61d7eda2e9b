using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Alternative waves for a player point, which picks one of them at random (PlayerPoint.AwakeWaveSet).
/// </summary>
public class EnemyWaveSet : ScriptableObject
{
	public List<EnemyWave> _waves = new List<EnemyWave>();

	public void Destroy()
	{
		foreach (EnemyWave wave in _waves)
		{
			if (wave)
			{
				wave.Destroy();
			}
		}
		_waves.Clear();
		Destroy(this);
	}
}
