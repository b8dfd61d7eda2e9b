using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Has no behaviour in either method.
/// </summary>
public class HarborDownloader : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
