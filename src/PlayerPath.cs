/*
 * Serialized container of PlayerPoint assets. On Awake each point replaces its wave set with one
 * random wave; on destroy every point is destroyed and the list cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerPath : MonoBehaviour
{
	[HideInInspector][SerializeField] public List<PlayerPoint> _points;
	[SerializeField][HideInInspector]public bool startingPath;

	public List<PlayerPoint> PlayerPoints
	{
		get
		{
			// Creates and stores an empty list on first access when none was serialized.
			return _points=_points==null?new List<PlayerPoint>():_points;
		}
	}

	void Awake ()
	{
		if (_points != null)
		{
			foreach(PlayerPoint p in _points)
			{
				p.AwakeWaveSet();
			}
		}
	}

	void OnDestroy()
	{
		if (_points != null && _points.Count > 0)
		{
			foreach(PlayerPoint p in _points)
			{
				if (p != null)
				{
					p.Destroy();
				}
			}

			_points.Clear();
		}
	}
}
