/*
 * Pre-creates fixed rings of stopped particle systems (10 metal sparks, 5 sparks-around, 10 smoke,
 * 10 wooden, 10 gold) under a new root object and hands them out in round-robin order. Each GetX
 * method advances its ring's index and returns that instance's transform. The matching GetActualX
 * method returns the ParticleSystem at the same index, so calling GetX first and then GetActualX
 * gives the system belonging to the transform just handed out. A request past the ring size reuses
 * the earliest instance whatever it is doing, so the eleventh metal-spark request returns the same
 * object as the first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityHelpers;

public class ParticlesPool : MonoSingleton<ParticlesPool>
{
	public GameObject metalSparkParticlesPrefab;
	public GameObject metalSparkAroundPrefab;
	public GameObject whiteSmokeParticlesPrefab;
	public GameObject woodenSparkParticlesPrefab;
	public GameObject particlesPrefab_gold;

    /// <summary>
    /// Created as a new GameObject of its own, not as a child of this component's object.
    /// </summary>
    private Transform ParticlesPoolRoot;
	
	/// <summary>
	/// Each transform list runs parallel to the ParticleSystem list of the same kind: index i in
	/// both comes from the same instance.
	/// </summary>
	private List<Transform> metalSparksParticles = new List<Transform>();
	private List<Transform> metalSparkAroundParticles = new List<Transform>();
	private List<Transform> whiteSmokeParticles = new List<Transform>();
	private List<Transform> woodenSparkParticles = new List<Transform>();
	private List<Transform> Particles_gold = new List<Transform>();
	
	/// <summary>
	/// Starts at 0 and is incremented before use, so the first Get returns element 1, and element 0
	/// comes only after the wrap.
	/// </summary>
	private int metalSparksIndex = 0;
	private int metalSparksAroundIndex = 0;
	private int whiteSmokeIndex = 0;
	private int woodenSparkIndex = 0;
	private int goldIndex = 0;
	
	private List<ParticleSystem> metalSparksParticleSystems = new List<ParticleSystem>();
	private List<ParticleSystem> metalSparksAroundParticleSystems = new List<ParticleSystem>();
	private List<ParticleSystem> whiteSmokeParticleSystems = new List<ParticleSystem>();
	private List<ParticleSystem> woodenSparkParticleSystems = new List<ParticleSystem>();
	private List<ParticleSystem> ParticleSystems_gold = new List<ParticleSystem>();

    public override void Init()
	{
        ParticlesPoolRoot = new GameObject().transform;
        ParticlesPoolRoot.name = "ParticlesPool";
        
		for (int i = 0; i < 10; i++)
		{
			GameObject go = Instantiate(metalSparkParticlesPrefab) as GameObject;
			Transform tr = go.transform;
			tr.parent = ParticlesPoolRoot;
			this.metalSparksParticles.Add(tr);
			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			// Stopped so pooled emitters sit idle until a caller plays them.
			ps.Stop();
			metalSparksParticleSystems.Add(ps);
		}

		for (int i = 0; i < 5; i++)
		{
			GameObject go = Instantiate(metalSparkAroundPrefab) as GameObject;
			Transform tr = go.transform;
			tr.parent = ParticlesPoolRoot;
			this.metalSparkAroundParticles.Add(tr);
			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			ps.Stop();
			metalSparksAroundParticleSystems.Add(ps);
		}
		
		for (int i = 0; i < 10; i++)
		{
			GameObject go = Instantiate(whiteSmokeParticlesPrefab) as GameObject;
			Transform tr = go.transform;
			tr.parent = ParticlesPoolRoot;
			this.whiteSmokeParticles.Add(tr);
			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			ps.Stop();
			whiteSmokeParticleSystems.Add(ps);
		}
		
		for (int i = 0; i < 10; i++)
		{
			GameObject go = Instantiate(woodenSparkParticlesPrefab) as GameObject;
			Transform tr = go.transform;
			tr.parent = ParticlesPoolRoot;
			this.woodenSparkParticles.Add(tr);
			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			ps.Stop();
			woodenSparkParticleSystems.Add(ps);
		}
		
		for (int i = 0; i < 10; i++)
		{
			GameObject go = Instantiate(particlesPrefab_gold) as GameObject;
			Transform tr = go.transform;
			tr.parent = ParticlesPoolRoot;
			Particles_gold.Add(tr);
			
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			ps.Stop();
			ParticleSystems_gold.Add(ps);
		}
	}
	
	public Transform GetMetalSparksParticles()
	{
		// For the ring of 10, successive calls give indices 1 through 9, then 0, then 1 again;
		// with Init not yet run the list is empty, the index becomes 0, and the lookup throws.
		if (++metalSparksIndex >= metalSparksParticles.Count)
			metalSparksIndex = 0;
		return metalSparksParticles[metalSparksIndex];
	}
	
	public Transform GetWhiteSmokeParticles()
	{
		if (++whiteSmokeIndex >= whiteSmokeParticles.Count)
			whiteSmokeIndex = 0;
		return whiteSmokeParticles[whiteSmokeIndex];
	}
	
	public Transform GetMetalSparksAroundParticles()
	{
		if (++metalSparksAroundIndex >= metalSparkAroundParticles.Count)
			metalSparksAroundIndex = 0;
		return metalSparkAroundParticles[metalSparksAroundIndex];
	}
	
	public Transform GetWoodenSparksParticles()
	{
		if (++woodenSparkIndex >= woodenSparkParticles.Count)
			woodenSparkIndex = 0;
		return woodenSparkParticles[woodenSparkIndex];
	}
	
	public Transform GetParticles_gold()
	{
		if (++goldIndex >= Particles_gold.Count)
			goldIndex = 0;
		return Particles_gold[goldIndex];
	}
	
	public ParticleSystem GetActualMetalSparksParticleSystem()
	{
		// Reads the current index without advancing it; before any GetMetalSparksParticles call it
		// returns element 0.
		return metalSparksParticleSystems[metalSparksIndex];
	}
	
	public ParticleSystem GetActualMetalSparksAroundParticleSystem()
	{
		return metalSparksAroundParticleSystems[metalSparksAroundIndex];
	}
	
	public ParticleSystem GetActualWhiteSmokeParticleSystem()
	{
		return whiteSmokeParticleSystems[whiteSmokeIndex];
	}
	
	public ParticleSystem GetActualWoodenSparkParticleSystem()
	{
		return woodenSparkParticleSystems[woodenSparkIndex];
	}
	
	public ParticleSystem GetActuaParticleSystem_gold()
	{
		return ParticleSystems_gold[goldIndex];
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
}
