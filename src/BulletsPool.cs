/*
 * Singleton pool that creates three fixed sets of bullet objects under one root and hands them out
 * round-robin, so each shot reuses an instance rather than instantiating a new one. Init must run
 * before any getter, and the three prefabs must be assigned by then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityHelpers;

public class BulletsPool : MonoSingleton<BulletsPool>
{
	Transform BulletsPoolRoot;
	public GameObject enemyBulletPrefab;
	public GameObject playerBulletPrefab;
	public GameObject playerBulletPrefab_gold;

	List<Transform> enemyBullets = new List<Transform>();
	List<Transform> playerBullets = new List<Transform>();
	List<Transform> playerBullets_gold = new List<Transform>();

	private int playerBulletsIndex = 0;
	private int enemyBulletsIndex = 0;

	#region implemented abstract members of MonoSingleton
	public override void Init ()
	{
		BulletsPoolRoot = new GameObject().transform;
		BulletsPoolRoot.name = "BulletsPool";

		// Thirty of each kind are made, and the pool never grows.
		for (int i = 0; i < 30; i++)
		{
			GameObject bulletGo = (GameObject)Instantiate (enemyBulletPrefab);
			Transform bullet = bulletGo.transform;
			bullet.parent = BulletsPoolRoot;
			enemyBullets.Add (bullet);
		}

		for (int i = 0; i < 30; i++)
		{
			GameObject bulletGo = (GameObject)Instantiate (playerBulletPrefab);
			Transform bullet = bulletGo.transform;
			bullet.parent = BulletsPoolRoot;
			playerBullets.Add (bullet);
		}

		for (int i = 0; i < 30; i++)
		{
			GameObject bulletGo = (GameObject)Instantiate (playerBulletPrefab_gold);
			Transform bullet = bulletGo.transform;
			bullet.parent = BulletsPoolRoot;
			playerBullets_gold.Add (bullet);
		}
	}

	public Transform GetEnemyBullet ()
	{
		// The cursor advances before the read and wraps at the end. Starting at 0, the first call
		// returns index 1, and index 29 is followed by 0. After a wrap, a bullet handed out
		// earlier is handed out again, whether or not it is still in flight.
		if (++enemyBulletsIndex >= enemyBullets.Count)
			enemyBulletsIndex = 0;
		
		return enemyBullets[enemyBulletsIndex];
	}

	public Transform GetPlayerBullet ()
	{
		if (++playerBulletsIndex >= playerBullets.Count)
			playerBulletsIndex = 0;
		
		return playerBullets[playerBulletsIndex];
	}

	public Transform GetPlayerBullet_gold ()
	{
		if (++playerBulletsIndex >= playerBullets_gold.Count)
			playerBulletsIndex = 0;
		
		return playerBullets_gold[playerBulletsIndex];
	}
	#endregion
}
