using UnityEngine;
using UnityHelpers;

/// <summary>
/// The UI camera's scale against the reference screen height the UI was laid out for.
/// </summary>
public class UICameraController : MonoSingleton<UICameraController>
{
	public float referenceHeight = 640f;

	public float targetScale
	{
		get { return Screen.height / referenceHeight; }
	}
}
