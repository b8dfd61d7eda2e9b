/*
 * Logs every enable and disable of its GameObject at error level, with the object's name and the
 * current Time.time.
 */
using UnityEngine;

public class DebugGO : MonoBehaviour
{
	void OnEnable()
	{
		DDebug.LogError("DebugGO -> OnEnable: " + gameObject.name + " Time: " + Time.time);
	}

	void OnDisable()
	{
		DDebug.LogError("DebugGO -> OnDisable: " + gameObject.name + " Time: " + Time.time);
	}
}
