using UnityEngine;

/// <summary>
/// A popup with one scene instance of T, reached through instance. Init runs once for the instance:
/// from Awake, or from the first read of instance if that comes first.
/// </summary>
public abstract class AbstractSingletonPopup<T> : AbstractPopup where T : AbstractSingletonPopup<T>
{
	private static T self;

	/// <summary>
	/// Null when the scene holds no such popup.
	/// </summary>
	public static T instance
	{
		get
		{
			if (self == null)
			{
				T found = FindObjectOfType<T>();
				if (found != null)
				{
					self = found;
					found.Init();
				}
			}
			return self;
		}
	}

	public static bool exists
	{
		get { return self != null; }
	}

	protected virtual void Awake()
	{
		if (self != this)
		{
			self = this as T;
			Init();
		}
	}

	public virtual void Init()
	{
	}
}
