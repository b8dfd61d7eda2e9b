using UnityEngine;

/// <summary>
/// Places its object at a point of the screen given in 0..1 per axis, (0.5, 0.5) being the centre,
/// in the pixel space of the parent UI.
/// </summary>
public class UIFloatAnchor : MonoBehaviour
{
	private Vector2 _anchor = new Vector2(0.5f, 0.5f);

	public Vector2 anchor
	{
		get { return _anchor; }
		set
		{
			_anchor = value;
			Vector3 position = transform.localPosition;
			position.x = (_anchor.x - 0.5f) * Screen.width;
			position.y = (_anchor.y - 0.5f) * Screen.height;
			transform.localPosition = position;
		}
	}
}
