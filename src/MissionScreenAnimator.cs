/*
 * A component with empty Start and Update methods, so at runtime it adds no behavior.
 */
using UnityEngine;


public class MissionScreenAnimator : MonoBehaviour
{
	private void Start()
	{
	}
	
	private void Update()
	{
	}
}
