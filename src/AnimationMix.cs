using UnityEngine;

/// <summary>
/// An animation played over an enemy's current state (a hit reaction, shooting while strafing):
/// one of its clips, picked at random for each play and never the same twice in a row. The asset is
/// shared, so each enemy plays a clone set up by InitRuntime, and destroys only clones.
/// </summary>
public class AnimationMix : ScriptableObject
{
	public string[] animations = new string[0];
	public float fadeLength = 0.1f;

	[System.NonSerialized]
	private bool clone;
	[System.NonSerialized]
	private int lastPicked = -1;

	public bool isClone
	{
		get { return clone; }
	}

	public AnimationMix Clone()
	{
		AnimationMix mix = CreateInstance<AnimationMix>();
		mix.name = name;
		mix.animations = animations;
		mix.fadeLength = fadeLength;
		mix.clone = true;
		return mix;
	}

	public void InitRuntime()
	{
		lastPicked = -1;
	}

	/// <summary>
	/// The clip for the next play; null when the mix has none.
	/// </summary>
	public string PickAnimation()
	{
		if (animations == null || animations.Length == 0)
		{
			return null;
		}
		int index = Random.Range(0, animations.Length);
		if (index == lastPicked && animations.Length > 1)
		{
			index = (index + 1) % animations.Length;
		}
		lastPicked = index;
		return animations[index];
	}

	public void Destroy()
	{
		if (isClone)
		{
			Destroy(this);
		}
	}
}
