using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

/// <summary>
/// A group of spawns that a player point starts. Each spawn puts one enemy on its path after its
/// delay; a path holds one enemy at a time, so a spawn whose path is taken waits in a queue until
/// the path's enemy leaves the wave. The wave is done when every spawn has come (or the wave was
/// force stopped), no enemy of it is left on a path and none of its grenades is still live.
/// </summary>
public class EnemyWave : ScriptableObject
{
	public List<Spawn> spawns = new List<Spawn>();

	/// <summary>
	/// Waves that only a script event starts (PlayerManager's spawn wave event).
	/// </summary>
	public bool canBeTriggered;

	/// <summary>
	/// Most enemies of this wave on their paths at once; 0 means no limit. A listener of
	/// "EnemyWaveInit" lifts the limit by invoking the callback it gets.
	/// </summary>
	public int maxEnemiesAtOnce = 0;

	private bool started;
	private bool noLimit;
	private int pauseCount;
	private int grenades;
	private bool waitingForPowerup;
	private readonly Dictionary<EnemyPath, Enemy> enemiesOnPaths = new Dictionary<EnemyPath, Enemy>();
	private readonly List<Spawn> queuedSpawns = new List<Spawn>();

	public bool forceStopped { get; private set; }

	public bool isPaused
	{
		get { return pauseCount > 0; }
	}

	public void Start()
	{
		started = true;
		forceStopped = false;
		noLimit = false;
		Evt<System.Action>.Dispatch("EnemyWaveInit", delegate { noLimit = true; });

		float spawnTimeModifier = PlayerManager.exists ? PlayerManager.instance.SpawnTimeModifier : 0f;
		foreach (Spawn spawn in spawns)
		{
			spawn.Start(this, spawnTimeModifier);
		}
	}

	public bool IsWaveDone(bool waitForDrops)
	{
		if (!started || grenades > 0 || queuedSpawns.Count > 0 || enemiesOnPaths.Count > 0)
		{
			return false;
		}
		if (waitForDrops && waitingForPowerup)
		{
			return false;
		}
		return AllSpawned();
	}

	/// <summary>
	/// True when no other enemy of the wave is alive and no spawn is still to come.
	/// </summary>
	public bool IsEnemyLastInWave(Enemy enemy)
	{
		if (queuedSpawns.Count > 0)
		{
			return false;
		}
		foreach (Enemy other in enemiesOnPaths.Values)
		{
			if (other != null && other != enemy && other.alive)
			{
				return false;
			}
		}
		return AllSpawned();
	}

	public bool IsPathEmpty(EnemyPath path)
	{
		if (enemiesOnPaths.ContainsKey(path))
		{
			return false;
		}
		return noLimit || maxEnemiesAtOnce <= 0 || enemiesOnPaths.Count < maxEnemiesAtOnce;
	}

	public void SetEnemyForPath(EnemyPath path, Enemy enemy)
	{
		enemiesOnPaths[path] = enemy;
	}

	public void QueueSpawn(Spawn spawn)
	{
		if (!queuedSpawns.Contains(spawn))
		{
			queuedSpawns.Add(spawn);
		}
	}

	/// <summary>
	/// The enemy on this path has left the wave; the first queued spawn that can now come does.
	/// </summary>
	public void RemoveEnemyFromPath(EnemyPath path)
	{
		if (!enemiesOnPaths.Remove(path))
		{
			// An enemy with a shield replacement walks a copy of its spawn's path.
			foreach (KeyValuePair<EnemyPath, Enemy> pair in enemiesOnPaths)
			{
				if (pair.Value != null && pair.Value.path == path.gameObject)
				{
					enemiesOnPaths.Remove(pair.Key);
					break;
				}
			}
		}

		foreach (Spawn spawn in queuedSpawns.ToArray())
		{
			if (!forceStopped && IsPathEmpty(spawn.path.GetComponent<EnemyPath>()))
			{
				queuedSpawns.Remove(spawn);
				spawn.Perform();
				break;
			}
		}
	}

	/// <summary>
	/// No further enemy comes; the ones already on their paths stay in the wave.
	/// </summary>
	public void ForceStop()
	{
		forceStopped = true;
		queuedSpawns.Clear();
	}

	/// <summary>
	/// Clears the wave behind the player: its enemies are despawned and its pending spawns dropped.
	/// </summary>
	public void RemoveAllLivingSpawns()
	{
		foreach (Spawn spawn in spawns)
		{
			if (spawn.spawnType != SpawnType.None)
			{
				spawn.DestroySelf();
			}
		}
		enemiesOnPaths.Clear();
		queuedSpawns.Clear();
	}

	public void Pause()
	{
		if (++pauseCount == 1)
		{
			foreach (Spawn spawn in spawns)
			{
				spawn.Pause();
			}
			foreach (Enemy enemy in enemiesOnPaths.Values)
			{
				if (enemy != null)
				{
					enemy.Pause();
				}
			}
		}
	}

	public void Resume()
	{
		if (pauseCount > 0 && --pauseCount == 0)
		{
			foreach (Spawn spawn in spawns)
			{
				spawn.Resume();
			}
			foreach (Enemy enemy in new List<Enemy>(enemiesOnPaths.Values))
			{
				if (enemy != null)
				{
					enemy.Resume();
				}
			}
		}
	}

	public void AddGrenade()
	{
		grenades++;
	}

	public void RemoveGrenade()
	{
		grenades = Mathf.Max(grenades - 1, 0);
	}

	public void WaitForPowerup()
	{
		waitingForPowerup = true;
	}

	public void WaitForPowerupFinished()
	{
		waitingForPowerup = false;
	}

	/// <summary>
	/// Spawns still pending do nothing once the wave is gone.
	/// </summary>
	public void Destroy()
	{
		forceStopped = true;
		enemiesOnPaths.Clear();
		queuedSpawns.Clear();
		Destroy(this);
	}

	/// <summary>
	/// Every enemy spawn has come, or the wave was force stopped. Spawns that came to nothing, and
	/// drop items, hold nothing up.
	/// </summary>
	private bool AllSpawned()
	{
		if (!forceStopped)
		{
			foreach (Spawn spawn in spawns)
			{
				if (spawn.spawnType == SpawnType.Enemy && !spawn.isSpawned)
				{
					return false;
				}
			}
		}
		return true;
	}
}
