/*
 * Static helpers turn player weapon hits into enemy reactions, score events, damage and death
 * handling, and send coins and shot grenades on their way. Body hits enter through HitEnemyLogic
 * and headshots through HeadshotHitEnemyLogic. A helmet that is still on takes a headshot and is
 * knocked off; otherwise both paths reach HitEnemySharedLogic with damage scaled by ComputeDamage.
 * HitEnemySharedLogic plays hit effects and scores the hit, then MakeDamage lowers HP and, on the
 * killing hit, starts the die command and returns true so the caller runs kill scoring, sounds and
 * blood decals. Every call shares the static camera, weapon and decal fields, which must be set
 * beforehand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class EnemyHitHelpers : MonoBehaviour
{
    /// <summary>
    /// The blood raycast on a kill and CoinHit read this without a null check, so it must be
    /// assigned before either runs.
    /// </summary>
    public static Camera playerCamera;
    /// <summary>
    /// Each hit path checks this for null. When it is unset, the path logs an error and skips the
    /// hit, and ComputeDamage returns 0.
    /// </summary>
    public static PlayerWeapon playerWeapon;
    /// <summary>
    /// Used only on kills to place a decal, and dereferenced there without a null check.
    /// </summary>
    public static BloodDecals bloodDecals;

    public static GameObject coinPrefab;
    private static ScoreManager _scoreManager;
    private static EnemyHealthBar _enemyHpProgressBar;

    public static readonly int coinsForBoss = 10;
    /// <summary>
    /// Looks up ScoreManager.Instance lazily and caches it; while the cached value compares equal
    /// to null, every access looks it up again.
    /// </summary>
    private static ScoreManager ScoreManager
    {
        get
        {
            if (_scoreManager == null)
            {
                _scoreManager = global::ScoreManager.Instance;
            }
            return _scoreManager;
        }
    }

    /// <summary>
    /// Same lazy caching for the health bar singleton; callers still test the result for null
    /// before using it.
    /// </summary>
    private static EnemyHealthBar EnemyHpProgressBar
    {
        get
        {
            if (_enemyHpProgressBar == null)
            {
                _enemyHpProgressBar = EnemyHealthBar.GetInstance();
            }
            return _enemyHpProgressBar;
        }
    }

    /// <summary>
    /// Looks for the animation controller on the enemy first, then on its children, and plays the
    /// enemy's hit state.
    /// </summary>
    public static void PlayHitAnim(Enemy enemy)
    {
        var anim = enemy.GetComponent<AnimationStateController>();
        if (anim == null)
        {
            anim = enemy.GetComponentInChildren<AnimationStateController>();
        }
        anim.Play(enemy.hit);
    }

    /// <summary>
    /// Scales base damage by the weapon multiplier and, for headshots, by the headshot multiplier:
    /// 10 base with multipliers 2 and 3 gives 60, or 20 on a body hit.
    /// </summary>
    public static float ComputeDamage(float damage, bool headshoot)
    {
        if (playerWeapon == null)
        {
            DDebug.LogError("playerWeapon is null. ComputeDamage", LogTags.InjectableObject);
            return 0.0f;
        }

		damage *= playerWeapon.DamageMultiplayer;
		return damage * (headshoot ? playerWeapon.HeadshotDamageMultiplier : 1.0f);
    }

    /// <summary>
    /// Body-hit entry point; barrel is forwarded down to the TaskKillEvent dispatched on a kill.
    /// </summary>
    public static void HitEnemyLogic(Enemy enemy, float damage, Vector3 hitPosition, WeaponItem currentWeapon, bool barrel, float coinMultiplier = 1)
    {
        HitEnemySharedLogic(enemy, ComputeDamage(damage, false), hitPosition, currentWeapon, false, barrel, coinMultiplier);
    }

    public static void HeadshotHitEnemyLogic(Enemy enemy, float damage, Vector3 hitPosition, WeaponItem currentWeapon)
    {
        var helmetGo = enemy.helmetGO;
        // The helmet path runs only if the helmet object exists, is active and the enemy's helmet
        // flag is still set; otherwise the headshot deals full headshot damage.
        if (helmetGo == null || !helmetGo.activeSelf || !enemy.helmet)
        {
            // no helmet: sharedLogic
            HitEnemySharedLogic(enemy, ComputeDamage(damage, true), hitPosition, currentWeapon, true, false, 1.0f);
        }
        else
        {
            if (playerWeapon == null)
            {
                DDebug.LogError("playerWeapon is null. HeadshotHitEnemyLogic", LogTags.InjectableObject);
                return;
            }

            ScoreManager.HelmetshotHit();
            // Clearing the flag sends the next headshot on this enemy down the damage path.
            enemy.helmet = false;

            Transform previousParent = helmetGo.transform.parent;
            string previousTag = helmetGo.tag;
            // Moving the helmet to the scene root lets it fly on its own; its parent and tag are
            // saved first so they can be restored.
            helmetGo.transform.parent = helmetGo.transform.root;
            helmetGo.tag = "ShootedHelmet";

            var rigid = helmetGo.SafeComponent<Rigidbody>();
            rigid.mass = .1f;

            helmetGo.transform.position += Vector3.up * 0.25f;
            // Launch velocity is random, up to 5.5 either way on each horizontal axis and 0 to 5.5
            // upward.
            rigid.velocity = new Vector3(UnityEngine.Random.Range(-1.1f, 1.1f), UnityEngine.Random.Range(0.0f, 1.1f), UnityEngine.Random.Range(-1.1f, 1.1f)) * 5.0f;

            // After one second the helmet is hidden, put back under its old parent with its old
            // tag, and loses its Rigidbody.
            Delayed.Call(1.0f, () =>
                {
                    helmetGo.SetActive(false);
                    helmetGo.transform.parent = previousParent;
                    helmetGo.tag = previousTag;
                    UnityEngine.Object.Destroy(rigid);
                });

            // This path deals no damage; the hit only costs the enemy its helmet.
            playerWeapon.PlayMetalHitSound();
            PlayHitAnim(enemy);
        }
    }

    static void HitEnemySharedLogic(Enemy enemy, float damage, Vector3 hitPosition, WeaponItem currentWeapon, bool headshot, bool barrel, float coinMultiplier = 1)
    {
        if (playerWeapon == null)
        {
            DDebug.LogError("playerWeapon is null. HitEnemySharedLogic", LogTags.InjectableObject);
            return;
        }

        // SimpleHitController is fetched from the enemy object itself, not from its children.
        if (headshot)
        {
            enemy.GetComponent<SimpleHitController>().GetCriticalHit(hitPosition);
        }
        else
        {
            enemy.GetComponent<SimpleHitController>().GetHit(hitPosition);
        }

        // A hostage hit scores as a hostage hit even on a headshot, because the hostage check
        // comes first.
        if (enemy.isHostage)
        {
            ScoreManager.HostageHit(enemy);
        }
        else if (headshot)
        {
            ScoreManager.HeadshotHit();
        }
        else
        {
            ScoreManager.EnemyNormalHit();
        }

        // Sampled before damage is applied, so it is true only while currentHp still equals hp. A
        // one-shot kill therefore leaves the health bar untouched.
        bool firstHit = (enemy.currentHp / enemy.hp) == 1;
        // MakeDamage returns true only on the hit that takes HP from above zero to zero or below.
        // A hit on an already dead enemy returns false and falls to the else branch.
        if (MakeDamage(enemy, damage, currentWeapon, headshot, barrel, coinMultiplier))
        {
            // only when enemy is dying
            if (enemy.isOccupyingMeleeQueue)
            {
                // Releases every melee queue slot the dying enemy held.
                foreach (int index in enemy.occupyingQueueIndices)
                {
                    EnemyCommandQueueUp.IsQueueFree[index] = true; // free indeces
                }
            }

            if (enemy.isHostage)
            {
                ScoreManager.HostageKill(enemy);
                PlayerManager.instance.HostageKilled();
                // analytika
                Evt<string>.Dispatch("GameAnalytics.MissionProgress", "hostageKilled");
            }
            else if (headshot)
            {
                ScoreManager.EnemyHeadshotKill(enemy);
            }
            else
            {
                Evt.Dispatch("EnemyKillWithoutHeadshot");
                ScoreManager.EnemyNormalKill(enemy);
            }

            // Each enemy that reaches this line needs a shadowInstance that carries an
            // EnemyShadowDisabler.
            enemy.shadowInstance.GetComponent<EnemyShadowDisabler>().Disable();
            // A boss kill is scored on top of the headshot or normal kill scoring above.
            if (enemy.boss)
            {
                ScoreManager.BossKill(enemy);
            }

            // Drops the bar to zero; skipped for first-hit kills, where the bar was never updated.
            if (enemy.showHealthBar && !firstHit && EnemyHpProgressBar != null)
            {
                EnemyHpProgressBar.enemyHit(0);
            }

            enemy.DeathSound();
            enemy.DropItems();
            if (!enemy.isHostage)
            {
                if (headshot)
                {
                    playerWeapon.PlayerHeadshotTauntSound();
                }
                else
                {
                    playerWeapon.PlayerKillTauntSound();
                }
            }

            // The ray starts 0.8 units past the hit point along the camera view and goes forward,
            // so it lands on a surface behind the enemy.
            Ray ray = new Ray(hitPosition + playerCamera.transform.forward * 0.8f, playerCamera.transform.forward);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                Vector3 bloodPosition = hitInfo.point;
                float distanceFromCamera = hitInfo.distance;
                // hitInfo.distance is measured from the ray origin behind the enemy, not from the
                // camera. Decals appear only within 10 units and never on exploding objects.
                if (distanceFromCamera < 10.0f && hitInfo.collider.tag != "Exploding Object")
                {
                    bloodDecals.CreateBloodDecal(bloodPosition, ray, hitInfo);
                }
            }
        }
        else
        {
            // On a non-lethal hit, the bar shows the remaining HP percentage.
            if (enemy.showHealthBar && EnemyHpProgressBar != null)
            {
                EnemyHpProgressBar.enemyHit(enemy.GetHpPercentage());
            }
            enemy.BeingHitSound();
            PlayHitAnim(enemy);
        }
    }

    /// <summary>
    /// Subtracts damage and reports whether this hit killed the enemy. A non-lethal hit can also
    /// switch a patrolling enemy to its patrolCommand and reschedules the enemy's next shot.
    /// </summary>
    private static bool MakeDamage(Enemy enemy, float damageGiven, WeaponItem currentWeapon, bool headshot, bool barrel, float coinMultiplier = 1)
    {
        if (enemy.currentHp <= 0)
        {
            return false;
        }
        enemy.currentHp -= damageGiven;

        // Keeps futureHp no higher than currentHp: futureHp 80 with currentHp 70 after the hit
        // becomes 70.
        if (enemy.futureHp > enemy.currentHp)
        {
            enemy.futureHp = enemy.currentHp;
        }

        // Bosses flagged persistentBossHp copy their HP into the static Enemy.currentBossHp.
        if (enemy.boss && enemy.persistentBossHp)
        {
            Enemy.currentBossHp = enemy.currentHp;
        }
        if (enemy.currentHp <= 0)
        {
            // The current command is dropped and the ActionManager target aborted before the die
            // command starts.
            enemy.currentCommand = null;
            ActionManager.AbortTarget(enemy.gameObject);
            
            enemy.currentCommand = ScriptableObject.CreateInstance<EnemyCommandDie>();
            enemy.currentCommand.isClone = true;
            enemy.currentCommand.StartCommand(enemy);

            enemy.alive = false;

            // koniec hry musi byt po animaci, pri vela nepriatefoch, by mohlo desat level passed caslabo
            float delay = 3.01f;
            // Removal waits 3.01 seconds; the lambda checks for null because the enemy may already
            // be destroyed by then.
            new Sequence(
			    new DelayTime(delay),
			    new Call(() => { if (enemy != null) enemy.Remove(); })
		    ).Start(enemy.gameObject);
            if (enemy.forceStopCurrentWave)
            {
                enemy.ForceStopCurrentWave();
            }
            // Task listeners receive the weapon, the enemy, and whether the kill was a headshot or
            // a barrel kill.
            Evt<WeaponItem, Enemy, bool, bool>.Dispatch("TaskKillEvent", currentWeapon, enemy, headshot, barrel);
            return true;
        }

        var custom = enemy.currentCommand as EnemyCommandCustom;
        // The is test also rules out a null or non-custom command.
        if (custom is EnemyCommandCustom && custom.GetCurrentValue<bool>("Patrol"))
        {
            // When patrolCommand is set, it replaces the patrol: the running child command is
            // marked done, actions are aborted, and a clone of patrolCommand starts.
            var doNothing = custom.GetCurrentValue<EnemyCommandCustom>("patrolCommand");
            if (doNothing)
            {
                custom.GetChildCommand().Invoke("SetIsDone");
                ActionManager.AbortTarget(enemy.gameObject);
                enemy.currentCommand = doNothing.Clone();
                enemy.currentCommand.StartCommand(enemy); // Clone ho nekopiruje
            }
        }

        if (enemy != null)
        {
            enemy.CalculateNewShootingTimeAfterBeingHit();
        }
        return false;
    }

    /// <summary>
    /// Pops a coin up with gravity on and force (10·up + 3·random unit vector)·20, which is 200
    /// upward plus up to 60 in a random direction.
    /// </summary>
    public static void CoinDrop(Rigidbody rigidbody, SimpleRotateItem rotateItem)
    {
        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;
        rigidbody.AddForce((10 * rigidbody.transform.up + 3f * UnityEngine.Random.onUnitSphere) * 20);

        var boxCollider = rigidbody.gameObject.GetComponent<BoxCollider>();
        if (boxCollider)
            boxCollider.enabled = false;

        // One second later, any DroppedItem bonus activates with destroyAfterActivate set. CoinHit
        // then sends the coin toward the camera with a random upward offset of 5 to 10.
        Delayed.Call(1.0f, () =>
            {
                var droppedItem = rigidbody.GetComponent<DroppedItem>();
                if (droppedItem != null)
                {
                    droppedItem.destroyAfterActivate = true;
                    droppedItem.ActivateBonus();
                }
                CoinHit(rigidbody.transform.position, rigidbody, rotateItem, new Vector3(0, UnityEngine.Random.Range(5f, 10f), 0));
            });
    }

    /// <summary>
    /// Pushes the coin toward a point 3.5 units above the camera plus moveOffset. The force is the
    /// unnormalized offset times 30, so a coin farther away gets a stronger push.
    /// </summary>
    public static void CoinHit(Vector3 hitPosition, Rigidbody rigidbody, SimpleRotateItem rotateItem, Vector3 moveOffset = new Vector3())
    {
        rigidbody.isKinematic = false;
        rigidbody.AddForce((playerCamera.transform.position + moveOffset + 3.5f * playerCamera.transform.up - hitPosition) * 30f);
        // The pickup sound is delayed by a random 0.4 to 0.8 seconds.
        Delayed.Call(UnityEngine.Random.Range(0.4f, 0.8f), () =>
            {
                // onDestroySound = picked up sound, condition, because coins implicitly deletes itself if blocks are being dropped
	            if (rigidbody != null && rigidbody.gameObject.GetComponent<DroppedItem>() != null && rigidbody.gameObject.GetComponent<DroppedItem>().onDestroySound != null)
	            {
		            AudioSource source = PlayerManager.instance.GetComponent<AmbientSoundManager>().additionsSource;
		            if (source != null)
		            {
			            source.PlayOneShot(rigidbody.gameObject.GetComponent<DroppedItem>().onDestroySound);
		            }
	            }
            });

        // With its collider off, the coin passes through other colliders on its way to the camera.
        var collider = rigidbody.gameObject.GetComponent<Collider>();
        if (collider)
        {
            collider.enabled = false;
        }
        // Sets the spin to a fixed 0.3 seconds with no random variation, then restarts it.
        rotateItem.duration = 0.3f;
        rotateItem.randomDuration = 0;
        rotateItem.Reset();
        rigidbody.useGravity = true;
    }

    public static void GrenadeHit(GameObject collider)
    {
        // The GrenadeHit event fires even when playerWeapon is unset; scoring and grenade handling
        // are skipped in that case.
        Evt.Dispatch("GrenadeHit");
        if (playerWeapon == null)
        {
            DDebug.LogError("playerWeapon is null. GrenadeHit", LogTags.InjectableObject);
            return;
        }

        ScoreManager.FlyingObjectHit();

        var grenade = collider.GetComponent<GrenadeExplosion>();
        // A shot grenade explodes on the spot once its pending behaviour and tweens are cancelled,
        // and it is removed from attack notifications; any other flying object is simply
        // destroyed.
        if (grenade)
        {
            grenade.Cancel();
            LeanTween.cancel(collider);
            grenade.StartExplosion();
            AttackNotifications.UnregisterEnemyGameObject(collider);
        }
        else
        {
            UnityEngine.Object.Destroy(collider);
        }
    }
}
