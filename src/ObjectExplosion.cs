/*
 * Runs an explosive object: its child particle effects stay off until StartExplosion, which can be
 * called directly or fired by the event named eventName. The blast checks every active child of
 * the scene's "Dynamic" object within explosionRadius: another explosive there is triggered after
 * a short stagger, a live enemy takes damage that falls off with distance, a grenade is hit, and a
 * dropped item is activated. The exploding root is then tweened up and away and destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ObjectExplosion : MonoBehaviour 
{
	/// <summary>
	/// Static, so one lookup of the "Dynamic" object serves every instance; StartExplosion iterates
	/// it and depends on Start having found it.
	/// </summary>
	static Transform enemiesNode;

	private bool alreadyExploded = false;

	public bool toExplode = false;
 

	
	public float explosionRadius = 4.5f;
	public float explosionDamage = 10000.0f;
	public float coinMultiplier = 2.0f;
    public int notificationMinimumKillCount = 2;
    private List<GameObject> emittersCopy = new List<GameObject>();
	
	[Header("Controlled explosion")]
	public string eventName = "explosion";

	void Awake()
	{

		Transform objectTransform = gameObject.transform;

		Transform t;

		for(int i = 0; i < objectTransform.childCount; i++)
		{
			t = objectTransform.GetChild(i);

			t.gameObject.SetActive(false);

			ParticleSystem system = t.gameObject.GetComponent<ParticleSystem>();
			ParticleEmitter emitter = t.gameObject.GetComponent<ParticleEmitter>();

			if(system)
				system.Stop();

			if(emitter)
			{
				emitter.emit = false;

				// The source child is already inactive here, so each copy starts inactive and not
				// emitting.
				emittersCopy.Add( (GameObject) Instantiate(emitter.gameObject));
			}
		
		}

		// Copies are parented after the loop so the child count it iterates does not grow while it
		// runs.
		foreach(GameObject emitter in emittersCopy)
		{
			emitter.transform.parent = objectTransform;
		}


		alreadyExploded = false;
		toExplode = false;

		RegisterEvents ();
	}	
	
	// Use this for initialization
	IEnumerator Start () 
	{
		Transform objectTransform = gameObject.transform;

		for(int i = 0; i < objectTransform.childCount; i++)
		{
			Transform t = objectTransform.GetChild(i);

			t.gameObject.SetActive(false);

			ParticleSystem system = t.gameObject.GetComponent<ParticleSystem>();
			ParticleEmitter emitter = t.gameObject.GetComponent<ParticleEmitter>();

			if(system)
				system.Stop();

			if(emitter)
				emitter.emit = false;
		}

		// Polls every half second until the "Dynamic" object exists; the first instance to find it
		// sets it for all of them.
		while(enemiesNode == null)
		{
			GameObject dynamicNode = GameObject.Find("Dynamic");

			if(dynamicNode)
			{
				enemiesNode = dynamicNode.transform;
				break;
			}

			yield return new WaitForSeconds(0.5f);
		}

		alreadyExploded = false;
		toExplode = false;
		

	}

	public void StartExplosion()
	{
		if(alreadyExploded)
			return;

        Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY1);

        gameObject.GetComponent<AudioSource>().Play();

        alreadyExploded = true;
		// toExplode is also set on neighbors before their delayed call, so one scan never queues
		// the same explosive twice; alreadyExploded stops a second run of this method.
		toExplode = true;
		Evt.Dispatch("BarrelExploded");
		Transform t = null;
		Transform objectTransform = gameObject.transform;

		for(int i = 0; i < objectTransform.childCount; i++)
		{
			t = objectTransform.GetChild(i);
			
			t.gameObject.SetActive(true);
			
			ParticleSystem system = t.gameObject.GetComponent<ParticleSystem>();
			ParticleEmitter emitter = t.gameObject.GetComponent<ParticleEmitter>();
			
			if(system)
				system.Play();
			
			if(emitter)
				emitter.emit = true;
		}

		t = objectTransform;

		Transform explodingRoot;
		// Climbs to the highest ancestor in an unbroken chain of parents tagged "Exploding
		// Object"; the object needs an ancestor without that tag to end the walk.
		do
		{
			explodingRoot = t;
			t = t.parent;
		}
		while(t.gameObject.tag == "Exploding Object");

		int ExplosionNumber = 0;
		int delayCounter = 0;

		foreach(Transform enemyT in enemiesNode)
		{
			if (!enemyT.gameObject.activeSelf) continue;

			Vector3 vec = (enemyT.position - objectTransform.position);

			// Targets are compared by squared distance, so a target exactly at the radius is
			// excluded.
			if(vec.sqrMagnitude < explosionRadius*explosionRadius) 
			{	
				ObjectExplosion otherExplosion = enemyT.GetComponentInChildren<ObjectExplosion>();

				if(otherExplosion && !otherExplosion.toExplode)
				{
					otherExplosion.toExplode = true;


					// The nth chained explosion starts n times 0.05 seconds later, so the first
					// runs on the next delay tick and the fourth after 0.15.
					UnityHelpers.Delayed.Call(delayCounter*0.05f, ()=>
					                          {
						otherExplosion.StartExplosion();
					});

					delayCounter += 1;
				}
				else 
				{
					Enemy enemy = enemyT.gameObject.GetComponent<Enemy>();
					if((enemy != null) && enemy.alive)
					{
						// Damage falls off linearly to zero at the radius; with the defaults 10000
						// and 4.5, an enemy 1.5 away takes 10000 * 3 / 4.5, about 6667.
						EnemyHitHelpers.HitEnemyLogic((Enemy)enemy, explosionDamage*(explosionRadius - vec.magnitude)/explosionRadius, enemyT.position + new Vector3(0, 1.5f, 0), null, true, coinMultiplier);
                        
                        // Counts enemies killed by this blast, hostages excluded.
                        if (!enemy.alive && !enemy.isHostage)
                        {
                            ExplosionNumber++;
                        }
                            
					}
					else
					{
						GrenadeExplosion OtherEplosion = enemyT.gameObject.GetComponent<GrenadeExplosion>();
						if(OtherEplosion != null)
						{
							EnemyHitHelpers.GrenadeHit (OtherEplosion.gameObject);
						}
						else
						{
							DroppedItem droppedItem = enemyT.gameObject.GetComponent<DroppedItem>();
							if(droppedItem != null)
							{
								droppedItem.ActivateBonus();
								
								Evt<string>.Dispatch("TaskCollectEvent",droppedItem.name);
							}
						}
					}
				}
			}
		}

		Vector3 rbPosition = explodingRoot.position;
		// Integer Random.Range excludes its maximum, so the root rises 20 to 49 units and drifts
		// -15 to 14 on x and z over the 5-unit tween.
		rbPosition.y += UnityEngine.Random.Range(20,50);
		rbPosition.x += UnityEngine.Random.Range(-15,15);
		rbPosition.z += UnityEngine.Random.Range(-15,15);

		LTDescr explPos = LeanTween.move(explodingRoot.gameObject,rbPosition,5);
		explPos.setEase(LeanTweenType.easeOutSine);
		// The destroyed object is this object's grandparent, which can differ from the root being
		// tweened.
		explPos.onComplete = () => Destroy(transform.parent.transform.parent.gameObject);

        explPos = LeanTween.rotateLocal(explodingRoot.gameObject, UnityEngine.Random.onUnitSphere * 50, 0.2f);
        explPos.setEase(LeanTweenType.easeInSine);
	}



	private void RegisterEvents()
	{
		// Registered in Awake and unregistered in OnDestroy, so the named event explodes every
		// live instance that listens for the same name.
		EvtBase<EvtDelegate>.Register(eventName, StartExplosion);
	}
	
	private void UnregisterEvents()
	{
		EvtBase<EvtDelegate>.Unregister(eventName, StartExplosion);
	}
    void OnDestroy()
    {
        UnregisterEvents();
    }
	
}
