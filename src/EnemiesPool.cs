/*
 * Pools enemy GameObjects per prefab. PrespawnEnemies walks the player points from a starting
 * level and point up to the first finish checkpoint and counts the enemy instances the waves need.
 * It then creates that many inactive copies, capped at 25 per prefab. SpawnEnemy takes from that
 * prefab's list or instantiates a new copy, and DespawnEnemy only deactivates the object.
 */
using UnityHelpers;
using System.Collections.Generic;
using UnityEngine;

public static class SpawningExtensions
{
	public static GameObject SpawnEnemy(this GameObject prefab)
	{
            // a minimal function finding object to see we have it pooled or not
            if (!EnemiesPool.instance.prespawnedEnemies.ContainsKey(prefab))
            {
                EnemiesPool.instance.prespawnedEnemies.Add(prefab, new List<GameObject>());
            }
            // Taking from the end of the list means no elements shift. The spawned object is
            // tagged with its prefab through Enemy.prefabReference, so it must carry an Enemy
            // component.
            List<GameObject> currentPool = EnemiesPool.instance.prespawnedEnemies[prefab];
            var spawn = (GameObject)null;
            if (currentPool.Count > 0)
            {
                // get last object
                spawn = currentPool[currentPool.Count - 1];
                currentPool.RemoveAt(currentPool.Count - 1);
            }
            else
            {
                // create new one
                spawn = (GameObject) MonoBehaviour.Instantiate(prefab);
            }
            spawn.SetActive(true);
            Enemy enemy = spawn.GetComponent<Enemy>();
            enemy.prefabReference = prefab;
        return spawn;
	}

	public static void DespawnEnemy(this GameObject spawn)
	{
		spawn.SetActive(false);
	}
}

public class EnemiesPool : MonoSingleton<EnemiesPool>
{
	public const int MaxInstancesCount = 25;

	public bool prespawnFinished = false;

	public Dictionary<GameObject, List<GameObject>> prespawnedEnemies = new Dictionary<GameObject, List<GameObject>>();

	public void PrespawnEnemies(List<GameObject> levels, int firstLevelIndex, int firstPlayerPointIndex)
	{
		Dictionary<GameObject, int> prefabsCount = new Dictionary<GameObject, int>();

		// A copy: later levels' points are counted with the first level's, not appended to its path.
		List<PlayerPoint> playerPoints = new List<PlayerPoint>(levels[firstLevelIndex].GetComponent<PlayerPath>().PlayerPoints);
		Dictionary<GameObject, int> wavePrefabsCount = new Dictionary<GameObject, int>();
		for (int i = firstLevelIndex + 1; i < levels.Count; ++i)
		{
			playerPoints.AddRange(levels[i].GetComponent<PlayerPath>().PlayerPoints);
		}
		// Points before firstPlayerPointIndex in the combined list are skipped; the index counts
		// across all levels from firstLevelIndex, not within one level.
		int index = 0;
		foreach (PlayerPoint pp in playerPoints)
		{
			if (index < firstPlayerPointIndex)
			{
				index++;
				continue;
			}
			index++;
			if (pp.enemyWave != null)
			{
				foreach (Spawn spawn in pp.enemyWave.spawns)
				{
					// A SpawnSet counts one of each object it lists, so a set of three prefabs
					// adds one to each of three keys.
					if (spawn.spawnType == SpawnType.Enemy)
					{
						if (wavePrefabsCount.ContainsKey(spawn.prefab.gameObject))
						{
							wavePrefabsCount[spawn.prefab.gameObject]++;
						}
						else
						{
							wavePrefabsCount.Add(spawn.prefab.gameObject, 1);
						}
					}
						else if (spawn.spawnType == SpawnType.SpawnSet)
					{
						foreach (GameObject obj in spawn.prefab.GetComponent<SpawnSet>().Objects)
						{
							if (wavePrefabsCount.ContainsKey(obj))
							{
								wavePrefabsCount[obj]++;
							}
							else
							{
								wavePrefabsCount.Add(obj, 1);
							}
						}
					}
				}
				// However the waves are grouped, every counted spawn ends up in the totals,
				// because AddPrefabs adds and the call after the loop merges what remains. Two
				// waves needing 3 and 4 of one prefab therefore reserve 7.
				if (!pp.moveToNextPoint)
				{
					AddPrefabs(prefabsCount, wavePrefabsCount);
				}
			}
			else if (pp.waitForPreviousWave)
			{
				AddPrefabs(prefabsCount, wavePrefabsCount);
			}
			
			if (pp.checkpointName == "finish")
			{
				break;
			}
		}
		AddPrefabs(prefabsCount, wavePrefabsCount);

		PrespawnPrefabs(prefabsCount);
	}

	private void AddPrefabs(Dictionary<GameObject, int> prefabsCount, Dictionary<GameObject, int> wavePrefabsCount)
	{
		foreach (KeyValuePair<GameObject, int> pair in wavePrefabsCount)
		{
			if (prefabsCount.ContainsKey(pair.Key))
			{
				prefabsCount[pair.Key] = prefabsCount[pair.Key] + pair.Value;
			}
			else
			{
				prefabsCount.Add(pair.Key, pair.Value);
			}
		}
		// Clearing the wave counts after merging keeps them from being added twice.
		wavePrefabsCount.Clear();
	}

	private void PrespawnPrefabs(Dictionary<GameObject, int> prefabsCount)
	{
		foreach (KeyValuePair<GameObject, int> pair in prefabsCount)
		{
			List<GameObject> daddyList = new List<GameObject>();
			int count = pair.Value;
			// At most MaxInstancesCount copies are made per prefab, so a need of 40 makes 25, and
			// later spawns beyond those instantiate on demand.
			count = Mathf.Min(count, MaxInstancesCount);

			GameObject dog = PlayerManager.instance.getDogObj();
			GameObject usableObject = null;
                  usableObject = pair.Key;
            for (int i = 0; i < count; i++)
			{
				GameObject go = (GameObject)Instantiate(usableObject);
                Debug.Log("------------------------------------------------ change dog" + pair.Key.gameObject.name);
				go.SetActive(false);
				daddyList.Add(go);
			}
			// The prefab must not already have a list here, because Dictionary.Add throws on a
			// duplicate key, as after an earlier SpawnEnemy or PrespawnEnemies for it.
			prespawnedEnemies.Add(usableObject, daddyList);	
            
		}
	}
	

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
