/*
 * ScriptableObject holding the time server URL, which GetTimeStamp loads from Resources.
 */
using UnityEngine;

[System.Serializable]
public class GetTimeStampConfig : ScriptableObject
{
	[SerializeField]
	public string url = string.Empty;
}
