/*
 * ScriptableObject for one stop on a PlayerPath. It holds its position relative to the owning
 * path's transform, a rotation, easing types, behaviour flags and the enemy wave to run there. The
 * wave set is resolved into one wave at path Awake, after which Pause, Resume and Destroy pass
 * through to that wave.
 */
using UnityEngine;
public class PlayerPoint : ScriptableObject
{
	public Vector3 position = Vector3.zero;
	public Quaternion rotation = Quaternion.identity;
	
	public LeanTweenType ease;
	public LeanTweenType rotationEase;

	public bool rotationEnabled;
	public bool shootingEnabled;
	public bool moveToNextPoint;
	public bool waitForPreviousWave;
	public bool removePreviousWave;
	public bool reloadingEnabled = true;
	public bool startingPoint;
	public bool nativeSpeed;
	public bool cutScene;
	public bool noBump;
	public bool waveStartSound;
	public PlayerPath container;

	public bool dontLimitRotationSpeed;
	public bool positionAchieved;
	public EnemyWaveSet enemyWaveSet;
	public EnemyWave enemyWave;
	
	public float velocityToNext = 2f;
	public string checkpointName = string.Empty;

	/// <summary>
	/// Only the container's position is applied, not its rotation or scale. With the container at
	/// (10, 0, 0), setting (12, 0, 0) stores (2, 0, 0) and reading gives back (12, 0, 0); with no
	/// container the value is used as is.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			if (container == null)
			{
				return position;
			}
			
			return container.gameObject.transform.position + position;
		}
		
		set
		{
			if (container == null)
			{
				position = value;
			}
			else
			{
				position = value - container.gameObject.transform.position;
			}
		}
	}

	/// <summary>
	/// Raised by Pause and lowered by Resume, so nested pauses need matching resumes.
	/// </summary>
	private int pause;

	/// <summary>
	/// After AwakeWaveSet the set is already null, so only the chosen wave is destroyed before the
	/// point itself.
	/// </summary>
	public void Destroy()
	{
		container = null;

		if (enemyWaveSet)
		{
			enemyWaveSet.Destroy();
			enemyWaveSet = null;
		}

		if (enemyWave)
		{
			enemyWave.Destroy();
			enemyWave = null;
		}

		DestroyObject(this);
	}

	public void Init()
	{
	}
	
	public void AwakeWaveSet()
	{
		if (enemyWaveSet!=null && enemyWaveSet._waves!=null && enemyWaveSet._waves.Count>0)
		{
			int index = Random.Range(0, enemyWaveSet._waves.Count);
			enemyWave = enemyWaveSet._waves[index];
			// Clearing the set makes later calls do nothing, so the chosen wave is kept.
			enemyWaveSet = null;
		}
	}

	public PlayerPoint SetValues(Vector3 pos, float rot)
	{
		Position = pos;
		// rot is a yaw in degrees about the Y axis; returning this allows chained calls.
		rotation = Quaternion.Euler(new Vector3(0f, rot, 0f));
		
		return this;
	}
	
	public void Pause()
	{
		pause++;
		
		if (enemyWave!=null)
		{
			enemyWave.Pause();
		}
	}
	
	public void Resume()
	{
		pause--;
		
		if (enemyWave!=null)
		{
			enemyWave.Resume();
		}
	}

	/// <summary>
	/// The copy refers to the same container, wave and wave set objects as the original; pause is
	/// not copied.
	/// </summary>
	public PlayerPoint Copy()
	{
		PlayerPoint copy = CreateInstance<PlayerPoint>();
		copy.position = position;
		copy.rotation = rotation;
		copy.ease = ease;
		copy.rotationEase = rotationEase;
		copy.rotationEnabled = rotationEnabled;
		copy.shootingEnabled = shootingEnabled;
		copy.moveToNextPoint = moveToNextPoint;
		copy.waitForPreviousWave = waitForPreviousWave;
		copy.removePreviousWave = removePreviousWave;
		copy.reloadingEnabled = reloadingEnabled;
		copy.startingPoint = startingPoint;
		copy.velocityToNext = velocityToNext;
		copy.nativeSpeed = nativeSpeed;
		copy.cutScene = cutScene;
		copy.noBump = noBump;
		copy.dontLimitRotationSpeed = dontLimitRotationSpeed;
		copy.checkpointName = checkpointName;
		copy.waveStartSound = waveStartSound;
		copy.container = container;
		copy.enemyWave = enemyWave;
		copy.enemyWaveSet = enemyWaveSet;
		return copy;
	}
}
