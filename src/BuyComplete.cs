/*
 * Plays a purchase banner on each enable: the child named "sprite" widens in three timed steps,
 * then the object deactivates itself, so enabling it again replays the whole run.
 */
using UnityEngine;
using UnityHelpers;

public class BuyComplete : MonoBehaviour
{
	void OnEnable ()
	{
		var appearTime = 0.2f;
		var staytime = 0.5f;
		var disappearTime = 0.2f;
		var spriteGO = gameObject.FindGameObjectWithNameInChilds("sprite");
		var sprite = spriteGO.GetComponent<UISprite>();
		// Reset because a previous run leaves the sprite faded out and fully widened.
		sprite.alpha = 1;
		sprite.width = 0;
		
		var appearAction = new UpdateValue(0, 391.4f, appearTime, (timeRate) => {
			sprite.width = (int) timeRate;
		});
		var staytimeAction = new UpdateValue(391.4f, 412f, staytime, (timeRate) => {
			sprite.width = (int) timeRate;
		});
		var disappearAction = new UpdateValue(412f, 1236f, disappearTime, (timeRate) => {
			sprite.width = (int) timeRate;
		});
		var callAction = new Call(()=>{
			gameObject.SetActive(false);
		});
		var completeSeq = new Sequence(appearAction, staytimeAction, disappearAction, callAction);
		completeSeq.Start(gameObject);

		// Waits 0.2 + 0.5 = 0.7 s, the end of the stay step, then fades over 0.1 s, the first half
		// of the final widening.
		var spriteDelay = new DelayTime(appearTime + staytime);
		var spriteFade = new FadeUISpriteTo(0, disappearTime * 0.5f);
		var spriteSeq = new Sequence(spriteDelay, spriteFade);
		spriteSeq.Start(spriteGO);
	}
	void OnDisable ()
	{
	}
}
