using UnityEngine;

/// <summary>
/// Swells its object from the scale "from" to its own scale over duration seconds each time it is
/// enabled, then calls onComplete and switches itself off.
/// </summary>
public class TweenBulb : MonoBehaviour
{
	public Vector3 from = Vector3.zero;
	public float duration = 0.5f;

	public System.Action onComplete;

	private Vector3 to;
	private float time;

	private void OnEnable()
	{
		to = transform.localScale;
		time = 0f;
		transform.localScale = from;
	}

	private void Update()
	{
		time += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
		transform.localScale = Vector3.Lerp(from, to, t);
		if (t >= 1f)
		{
			enabled = false;
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
