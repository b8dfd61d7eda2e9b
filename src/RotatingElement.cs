/*
 * Sways the object back and forth around its Z axis while enabled, and restores the rotation
 * stored on enable when disabled.
 */
using UnityEngine;
using UnityHelpers;

public class RotatingElement : MonoBehaviour
{
	public float angle = 3;
	public float duration = 4;
	public bool pingpong = true;

	private RepeatForever rep;
	private Quaternion originalRotation;

	void OnEnable ()
	{
		this.originalRotation = gameObject.transform.rotation;

		// Starting at +angle/2, each eased -angle then +angle pass swings it between +angle/2 and
		// -angle/2, for example ±1.5° for angle 3. Without pingpong it keeps turning +angle each
		// duration, with no easing.
		gameObject.transform.Rotate(new Vector3(0, 0, angle * 0.5f));
		var rotBy1 = new RotateBy(new Vector3(0, 0, -angle), duration);
		var rotBy2 = new RotateBy(new Vector3(0, 0, angle), duration);

		var rot1Sine = new EaseSineInOut(rotBy1);
		var rot2Sine = new EaseSineInOut(rotBy2);

		Sequence seq = null;
		if (this.pingpong)
		{
			seq = new Sequence(rot1Sine, rot2Sine);
		}
		else
		{
			seq = new Sequence(rotBy2);
		}

		this.rep = new RepeatForever(seq);
		this.rep.Start(gameObject);
	}

	void OnDisable()
	{
		this.rep.Abort();
		this.rep = null;
		gameObject.transform.rotation = this.originalRotation;
	}
}
