/*
 * Rotates the object around Z in an endless chain. Each tween adds a random angle to the current
 * rotation and, when it finishes, picks the next step at random. Both step kinds turn the same way
 * and differ only in size and time.
 */
using UnityEngine;

public class MainSightTween : MonoBehaviour
{
	public float rotationScale = 1;
	public float timeScale = 1;
	
	void Start ()
	{
		TweenLeft();
	}
	
	void TweenLeft()
	{
		// With both scales at 1, the turn is 220 to 319 degrees over 0.75 to 1.1 s;
		// Random.Range(0,2) makes each next-step choice 50/50.
		LTDescr left = LeanTween.rotateZ(this.gameObject, this.gameObject.transform.rotation.eulerAngles.z + rotationScale*(220+Random.Range(0,100)), timeScale*(0.7f+Random.Range(0.05f,0.4f)));
		left.setEase(LeanTweenType.easeInOutCubic);
		if(Random.Range(0,2) == 1)
		{
			left.onComplete = TweenRight;
		}
		else
		{
			left.onComplete = TweenLeft;
		}
		left.setDelay(Random.Range(0.05f,0.2f));
	}
	
	void TweenRight()
	{
		// With both scales at 1, the turn is 90 to 149 degrees over 0.55 to 0.8 s.
		LTDescr right = LeanTween.rotateZ(this.gameObject, this.gameObject.transform.rotation.eulerAngles.z + rotationScale*(90+Random.Range(0,60)), timeScale*(0.5f+Random.Range(0.05f,0.3f)));
		right.setEase(LeanTweenType.easeInOutCubic);
		if(Random.Range(0,2) == 1)
		{
			right.onComplete = TweenRight;
		}
		else
		{
			right.onComplete = TweenLeft;
		}
		right.setDelay(Random.Range(0.05f,0.2f));
	}
}
