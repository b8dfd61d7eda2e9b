using Galnovia.AnimEngine;
using UnityEngine;
using UnityHelpers;

/// <summary>
/// A stamp that lands with an impact: Impact plays the impact animation on its object.
/// </summary>
public class UISpriteImpact : MonoBehaviour
{
	public void Impact()
	{
		UIImpactAnim anim = gameObject.SafeComponent<UIImpactAnim>();
		anim.SetAnimationParams(gameObject);
		anim.Play();
	}
}
