// Stand-in for NGUI: UIPlaySound, an interface sound played on a click or another trigger.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	/// <summary>
	/// This stub has no hover triggers, unlike NGUI, which can also play on mouse over and out.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
		Custom,
		OnEnable,
		OnDisable,
	}

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	void OnEnable()
	{
		if (trigger == Trigger.OnEnable) Play();
	}

	void OnDisable()
	{
		if (trigger == Trigger.OnDisable) Play();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play();
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if ((trigger == Trigger.OnPress && isPressed) || (trigger == Trigger.OnRelease && !isPressed)) Play();
	}

	public void Play()
	{
		NGUITools.PlaySound(audioClip, volume, pitch);
	}
}
