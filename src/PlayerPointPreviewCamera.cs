/*
 * Destroys its own GameObject as soon as Awake runs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayerPointPreviewCamera : MonoBehaviour
{
	private void Awake()
	{
		Object.Destroy(base.gameObject);
	}
}
