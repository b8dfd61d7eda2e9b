/*
 * Scales the intensity and range of every static, non-directional light by this component's
 * multipliers, in edit mode too. Each Update compares a multiplier with the value last applied,
 * divides the old one out of each light and multiplies the new one in. Going from 2 to 3 turns an
 * intensity of 4 into 6.
 */
using UnityEngine;

/// <summary>
/// Steers all lights in the scene - indirectly
/// </summary>
[ExecuteInEditMode]
[System.Serializable]
public class LightModifier : MonoBehaviour
{
	public float intensityMultiplier = 1.0f;
	/// <summary>
	/// Serialized but hidden, so the last applied factor is kept with the scene and is not divided
	/// out wrongly after a reload.
	/// </summary>
	[SerializeField, HideInInspector]
	private float previousIntensity = 1.0f;
	
	public float rangeMultiplier = 1.0f;
	[SerializeField, HideInInspector]
	private float previousRange = 1.0f;
	
	void Start()
	{
		previousIntensity = intensityMultiplier;
	}
	
	void Update()
	{
		//Intensity
		if(!Mathf.Approximately(previousIntensity, intensityMultiplier) && !Mathf.Approximately(intensityMultiplier, 0))
		{
			Light[] allLights = UnityEngine.Object.FindObjectsOfType(typeof(Light)) as Light[];
			
			foreach(var light in allLights)
			{
				if(light.type != LightType.Directional)
				{
					if(light.gameObject.isStatic)
					{
						light.intensity /= previousIntensity;
						light.intensity *= intensityMultiplier;
					}
				}
			}
			previousIntensity = intensityMultiplier;
		}
		
		//Range
		if(!Mathf.Approximately(previousRange, rangeMultiplier) && !Mathf.Approximately(rangeMultiplier, 0))
		{
			Light[] allLights = UnityEngine.Object.FindObjectsOfType(typeof(Light)) as Light[];
			
			foreach(var light in allLights)
			{
				if(light.type != LightType.Directional)
				{
					if(light.gameObject.isStatic)
					{
						light.range /= previousRange;
						light.range *= rangeMultiplier;
					}
				}
			}
			previousRange = rangeMultiplier;
		}
	}
}
