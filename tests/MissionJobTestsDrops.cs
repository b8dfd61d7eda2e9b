using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>What killed enemies drop (DropItemComponent on their prefab) and picking it up.</summary>
	public class MissionPlayDropTests : GameTest
	{
		static DroppedItem Dropped(DroppableItemEnum type)
		{
			return Object.FindObjectsOfType<DroppedItem>().FirstOrDefault(d => d.itemType == type);
		}

		[Fact]
		public void MissionPlayDrop_MagnetPullsCoinsAndADroppedGunIsTakenUp()
		{
			PersistentDataAccessors.EquipItemToSlot("weapon", "glock");
			PersistentDataAccessors.EquipItemToSlot("pistol", "ak-47");
			ObscuredPrefs.SetInt("ak-47", 1);
			DroppableItemEnum[][] drops =
			{
				new[] { DroppableItemEnum.coin_vacuum },
				// the medkit is not owned, so it is never dropped; the gun comes instead
				new[] { DroppableItemEnum.medikit, DroppableItemEnum.AK_47 },
				new[] { DroppableItemEnum.coin },
			};
			// the spec op tuned down to the glock's power, as the remote game config may set it
			Resources.Load<ChallengeMission>("Worlds/Harbor/HarborSpec1").RecommendedWeaponPower = 10;
			MissionScene m = new MissionScene { missionPath = "Worlds/Harbor/HarborSpec1", stops = 3 };
			m.configureEnemy = (i, prefab) => MissionScene.Add<DropItemComponent>(prefab).items =
				drops[i].Select(d => new DroppableItem { item = d, probability = 100f }).ToArray();
			m.Build();
			Engine.Step();
			m.Go();

			Enemy first = m.KillNextEnemy();
			DroppedItem magnet = Dropped(DroppableItemEnum.coin_vacuum);
			Assert.Equal(first.transform.position.z, magnet.transform.position.z, 2);
			Assert.False(MagneticCoin.coinVacuumEnabled);
			// once it has landed, a tap on the drop (its NGUI button message) takes it
			Engine.StepSeconds(1f);
			magnet.gameObject.SendMessage("ActivateBonus");
			Assert.True(MagneticCoin.coinVacuumEnabled);
			Assert.False(magnet.GetComponent<Collider>().enabled);

			m.KillNextEnemy();
			Assert.Null(Dropped(DroppableItemEnum.medikit));
			DroppedItem gun = Dropped(DroppableItemEnum.AK_47);
			Engine.StepSeconds(1f);
			Assert.Equal("glock", m.weapon.CurrentWeapon.itemKey);
			gun.gameObject.SendMessage("ActivateBonus");
			Engine.StepSeconds(1f);
			Assert.Equal("ak-47", m.weapon.CurrentWeapon.itemKey);

			// the magnet still runs: the last enemy's coin is pulled in by itself
			m.KillNextEnemy();
			DroppedItem coin = Dropped(DroppableItemEnum.coin);
			Assert.True(coin.GetComponent<Collider>().enabled);
			Engine.Step(2);
			Assert.False(coin.GetComponent<Collider>().enabled);
			Assert.Empty(Engine.Exceptions);
		}

		// A wave's spawn set that picks a drop item places it where the spawn's path starts.
		[Fact]
		public void MissionPlayDrop_ASpawnSetPickingADropItemPlacesIt()
		{
			MissionScene m = new MissionScene { stops = 1 };
			Spawn spawn = Spawn.InstantiateNew();
			m.configure = s =>
			{
				GameObject set = MissionScene.Obj("CoinSet", null);
				MissionScene.Add<SpawnSet>(set).Objects = new[] { s.drops.droppedItemPrefabs[1].gameObject };
				spawn.prefab = set;
				spawn.spawnType = SpawnType.SpawnSet;
				spawn.path = s.levels.transform.Find("Level_01/EnemyPath_0").gameObject;
				s.waves[0].spawns.Add(spawn);
			};
			m.Build();
			Engine.Step();
			m.Go();
			m.NextEnemy();
			DroppedItem coin = Dropped(DroppableItemEnum.coin);
			Assert.NotNull(coin);
			Assert.Same(coin, spawn.droppedItem);
			Assert.True(spawn.isSpawned);
			Assert.Equal(spawn.path.GetComponent<EnemyPath>().Points[0].Position.x, coin.transform.position.x, 2);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
