using UnityEngine;

/// <summary>
/// Plays the animation that the state parts set by the game name: kind, weapon, posture, moving,
/// direction, action and variant. The parts that are not blank (a single space clears a part),
/// joined by "_", name the clip, e.g. "rifle_stand_idle_shoot". A changed part takes effect at the
/// next SetCurrentAnim or UpdateStates, or else at the next frame. The current length is the clip's
/// length (defaultLength when there is no such clip), or the length given to SetCurrentLength, to
/// which the next animation is stretched.
/// </summary>
public class AnimationStateController : MonoBehaviour
{
	public float defaultLength = 0.5f;
	public float defaultBlendTime = 0.3f;

	private string kind = " ";
	private string weapon = " ";
	private string posture = " ";
	private string moving = " ";
	private string direction = " ";
	private string action = " ";
	private int variant;

	private bool changed;
	private float requestedLength = -1f;
	private float speed = 1f;
	private float playSpeed = 1f;
	private float currentLength;
	private int pauseCount;
	private string mixAnimation;
	private float mixTimeLeft;
	private Animation animationComponent;

	/// <summary>
	/// The clip name the states gave last, whether or not such a clip exists.
	/// </summary>
	public string currentAnimation { get; private set; }

	public string stateKind { get { return kind; } set { Change(ref kind, value); } }
	public string stateWeapon { get { return weapon; } set { Change(ref weapon, value); } }
	public string statePosture { get { return posture; } set { Change(ref posture, value); } }
	public string stateMoving { get { return moving; } set { Change(ref moving, value); } }
	public string stateDirection { get { return direction; } set { Change(ref direction, value); } }
	public string stateAction { get { return action; } set { Change(ref action, value); } }

	public int stateVariant
	{
		get { return variant; }
		set
		{
			changed |= variant != value;
			variant = value;
		}
	}

	private void Update()
	{
		UpdateStates();

		// A mix plays over the state animation, which comes back when the mix ends.
		if (mixAnimation != null && pauseCount == 0)
		{
			mixTimeLeft -= Time.deltaTime;
			if (mixTimeLeft <= 0f)
			{
				mixAnimation = null;
				AnimationState state = StateOf(currentAnimation);
				if (state != null)
				{
					animationComponent.CrossFade(currentAnimation, defaultBlendTime);
				}
			}
		}
	}

	public void SetCurrentAnim(float blendTime)
	{
		SetCurrentAnim(blendTime, false, false, false);
	}

	/// <summary>
	/// Plays the animation the states name, fading over blendTime. An animation already playing
	/// goes on, unless restart is set or a length was asked for. With rewindFadingOut the animation
	/// being left goes back to its start. queued is not used by the game (always false).
	/// </summary>
	public void SetCurrentAnim(float blendTime, bool queued, bool restart, bool rewindFadingOut)
	{
		string name = ComposeName();
		changed = false;
		if (name == currentAnimation && !restart && requestedLength <= 0f)
		{
			return;
		}

		string previous = currentAnimation;
		currentAnimation = name;
		AnimationState state = StateOf(name);
		float clipLength = state != null && state.length > 0f ? state.length : defaultLength;
		currentLength = requestedLength > 0f ? requestedLength : clipLength;
		requestedLength = -1f;
		playSpeed = clipLength / currentLength;

		if (state != null)
		{
			AnimationState leaving = StateOf(previous);
			if (rewindFadingOut && leaving != null && leaving != state)
			{
				leaving.time = 0f;
			}
			state.speed = pauseCount > 0 ? 0f : playSpeed * speed;
			if (restart)
			{
				state.time = 0f;
			}
			if (mixAnimation == null)
			{
				animationComponent.CrossFade(name, blendTime);
			}
		}
	}

	/// <summary>
	/// The next animation lasts this long.
	/// </summary>
	public void SetCurrentLength(float length)
	{
		requestedLength = length;
	}

	public void SetCurrentSpeed(float newSpeed)
	{
		speed = newSpeed;
		AnimationState state = StateOf(currentAnimation);
		if (state != null && pauseCount == 0)
		{
			state.speed = playSpeed * speed;
		}
	}

	public float GetCurrentLength()
	{
		return currentAnimation != null ? currentLength : defaultLength;
	}

	public void UpdateStates()
	{
		if (changed || requestedLength > 0f)
		{
			SetCurrentAnim(defaultBlendTime, false, false, false);
		}
	}

	/// <summary>
	/// Plays one of the mix's clips over the state animation.
	/// </summary>
	public void Play(AnimationMix mix)
	{
		string clip = mix != null ? mix.PickAnimation() : null;
		AnimationState state = StateOf(clip);
		if (state == null)
		{
			return;
		}
		mixAnimation = clip;
		mixTimeLeft = state.length;
		state.speed = pauseCount > 0 ? 0f : 1f;
		state.time = 0f;
		animationComponent.CrossFade(clip, mix.fadeLength);
	}

	/// <summary>
	/// Pauses nest: only the first Pause stops the animation and the last Resume goes on with it.
	/// </summary>
	public void Pause()
	{
		if (++pauseCount == 1)
		{
			SetPlayingSpeed(0f);
		}
	}

	public void Resume()
	{
		if (pauseCount > 0 && --pauseCount == 0)
		{
			SetPlayingSpeed(playSpeed * speed);
		}
	}

	/// <summary>
	/// Only the given weapons' animations are needed from now on. Clips take no memory here, so
	/// there is nothing to unload.
	/// </summary>
	public void UnloadAnimationsExceptWeapons(string[] weapons)
	{
	}

	private void SetPlayingSpeed(float stateSpeed)
	{
		AnimationState state = StateOf(currentAnimation);
		if (state != null)
		{
			state.speed = stateSpeed;
		}
		AnimationState mix = StateOf(mixAnimation);
		if (mix != null)
		{
			mix.speed = stateSpeed > 0f ? 1f : 0f;
		}
	}

	private void Change(ref string part, string value)
	{
		if (part != value)
		{
			part = value;
			changed = true;
		}
	}

	private string ComposeName()
	{
		string name = string.Empty;
		foreach (string part in new string[] { kind, weapon, posture, moving, direction, action, variant > 0 ? variant.ToString() : null })
		{
			if (!string.IsNullOrEmpty(part) && part.Trim().Length > 0)
			{
				name += (name.Length > 0 ? "_" : string.Empty) + part.Trim();
			}
		}
		return name;
	}

	private AnimationState StateOf(string clip)
	{
		if (animationComponent == null)
		{
			animationComponent = GetComponent<Animation>();
		}
		if (animationComponent == null || string.IsNullOrEmpty(clip))
		{
			return null;
		}
		return animationComponent[clip];
	}
}
