/*
 * Describes one scheduled spawn in an enemy wave, either an enemy walking a path or a dropped
 * item, and carries it out. Start resolves a spawn set into a concrete object and schedules
 * Perform after the delay. Perform creates the enemy or item unless the wave was force-stopped,
 * and an enemy whose path is taken goes back to the wave's queue. Pause, Resume and DestroySelf
 * act on the pending call or on what was spawned.
 */
using System;
using UnityEngine;

[System.Serializable]
public sealed class Spawn
{
	[SerializeField]
	private GameObject enemyPrefab;

	[SerializeField]
	public GameObject path;

	[SerializeField]
	public float spawnDelay;

	[SerializeField]
	public SpawnType spawnType;

	public Enemy enemy;

	public DroppedItem droppedItem;

	private bool _isSpawned;

	private UnityHelpers.Sequence performSequence;

	private EnemyWave _wave;

	/// <summary>
	/// Both statics are shared by every spawn and looked up only once.
	/// </summary>
	private static EnemySwapPrefabs swapPrefabs;

	private static GameObject dynamicLayer = null;

	private bool shieldReplacement;

	[SerializeField]
	public GameObject spawnSet;

	public bool isSpawned
	{
		get
		{
			return _isSpawned;
		}
		set
		{
			_isSpawned = value;
		}
	}

	public GameObject prefab
	{
		get
		{
			return enemyPrefab;
		}
		set
		{
			enemyPrefab = value;
		}
	}

	public static Spawn InstantiateNew()
	{
		Spawn spawn = new Spawn();
		spawn.InitNew();
		return spawn;
	}

	private void InitNew()
	{
		enemyPrefab = null;
		spawnType = SpawnType.None;
		spawnDelay = 0f;
		path = null;
	}

	public void Start(EnemyWave wave, float spawnTimeModifier)
	{
		_wave = wave;
		GameObject gameObject = null;
		if (spawnType == SpawnType.SpawnSet)
		{
			// For a spawn set, the prefab field holds the set object, which is replaced by one
			// random member and retyped by its components.
			SpawnSet component = prefab.GetComponent<SpawnSet>();
			gameObject = component.RandomObject();
			if (gameObject == null)
			{
				// No member was picked, so the spawn is marked done and nothing is scheduled.
				prefab = null;
				spawnType = SpawnType.None;
				isSpawned = true;
			}
			else if (gameObject.GetComponent<Enemy>() != null)
			{
				if (swapPrefabs == null)
				{
					swapPrefabs = GameObject.Find("Player container").GetComponent<EnemySwapPrefabs>();
				}
				prefab = gameObject;
				if ((bool)prefab)
				{
					spawnType = SpawnType.Enemy;
				}
				else
				{
					spawnType = SpawnType.None;
					isSpawned = true;
				}
			}
			else if (gameObject.GetComponent<DroppedItem>() != null)
			{
				prefab = gameObject;
				spawnType = SpawnType.DropItem;
			}
			else
			{
				prefab = null;
				spawnType = SpawnType.None;
				DDebug.LogError("Wrong type of object that has been returned by RandomObject()", LogTags.DEVELOPER);
			}
		}
		// The wave's modifier shortens the delay but not below zero: 3 s with a modifier of 1
		// waits 2 s, and with 5 it waits 0.
		float modifiedSpawnDelay = Mathf.Clamp(spawnDelay - spawnTimeModifier, 0f, float.MaxValue);
		if (spawnType != SpawnType.None)
		{
			Debug.Log("Start Delayed.Call(modifiedSpawnDelay,");
			performSequence = UnityHelpers.Delayed.Call(modifiedSpawnDelay, Perform, prefab);
		}
	}

	public void Pause()
	{
		if (performSequence != null)
		{
			performSequence.pause = true;
		}
	}

	public void Resume()
	{
		if (performSequence != null)
		{
			performSequence.pause = false;
		}
	}

	public void DestroySelf()
	{
		if (spawnType == SpawnType.Enemy)
		{
			// Spawned objects have their tweens cancelled before removal; if nothing was spawned
			// yet, the pending call is aborted and isSpawned is set, so a later Perform only logs.
			if (enemy != null)
			{
				LeanTween.cancel(enemy.gameObject);
				enemy.gameObject.DespawnEnemy();
				enemy = null;
			}
			else if (performSequence != null)
			{
				performSequence.Abort();
				isSpawned = true;
			}
		}
		else if (spawnType == SpawnType.DropItem)
		{
			if (droppedItem != null)
			{
				LeanTween.cancel(droppedItem.gameObject);
				UnityEngine.Object.Destroy(droppedItem.gameObject);
				droppedItem = null;
			}
			else if (performSequence != null)
			{
				performSequence.Abort();
				isSpawned = true;
			}
		}
		else
		{
			DDebug.LogWarning("Is happening!", LogTags.DEVELOPER);
			if (performSequence != null)
			{
				DDebug.LogWarning("Was leak", LogTags.DEVELOPER);
				performSequence.Abort();
				isSpawned = true;
			}
		}
	}

	public void Perform()
	{
		// Perform is meant to run once per spawn; a second call only logs an error.
		if (isSpawned)
		{
			DDebug.LogError("This SPAWN is spawned already. error", LogTags.DEVELOPER);
		}
		else if ((bool)prefab && !_wave.forceStopped)
		{
			// A drop item is placed where the path starts, as an enemy would be.
			if (spawnType == SpawnType.Enemy)
			{
				PerformEnemy();
			}
			else if (spawnType == SpawnType.DropItem)
			{
				droppedItem = DroppedItemPool.instance.CreateDroppedItemFromPrefab(prefab, path.GetComponent<EnemyPath>().Points[0].Position);
				isSpawned = true;
			}
			else
			{
				DDebug.LogWarning("Wrong Spawn type " + spawnType, LogTags.DEVELOPER);
			}
		}
	}

	private void PerformEnemy()
	{
		if (_wave == null)
		{
			DDebug.LogWarning("_wave is NULL !", LogTags.DEVELOPER);
		}
		else if (path == null)
		{
			DDebug.LogWarning("path is NULL", LogTags.DEVELOPER);
		}
		else if (_wave.IsPathEmpty(path.GetComponent<EnemyPath>()))
		{
			if (path != null && path.GetComponent<EnemyPath>().Points.Count > 0)
			{
				// The Dynamic parent object is found or created once and kept in the static field.
				if (dynamicLayer == null)
				{
					dynamicLayer = GameObject.Find("Dynamic");
				}
				if (dynamicLayer == null)
				{
					dynamicLayer = new GameObject("Dynamic");
				}
				GameObject gameObject = prefab.SpawnEnemy();
				gameObject.transform.parent = dynamicLayer.transform;
				enemy = gameObject.GetComponent<Enemy>();
				if (shieldReplacement)
				{
					enemy.shieldReplacement = true;
				}
				enemy.path = path;
				enemy.Spawn(_wave);
				isSpawned = true;
				_wave.SetEnemyForPath(path.GetComponent<EnemyPath>(), enemy);
				// An enemy spawned while the wave is paused is paused too, so it matches the
				// wave's pause state.
				if (_wave.isPaused)
				{
					DDebug.Log("PAUSE ENEMY DURING PAUSE", LogTags.DEVELOPER);
					enemy.Pause();
				}
			}
			else if (path == null)
			{
				DDebug.LogError("Spawn|PerformEnemy path is null!", LogTags.DEVELOPER);
			}
			else
			{
				DDebug.LogError("Spawn|PerformEnemy Points.Count == 0 !", LogTags.DEVELOPER);
			}
		}
		else
		{
			// The path already holds an enemy, so the spawn is handed back to the wave's queue.
			_wave.QueueSpawn(this);
		}
	}
}
