/*
 * Eases the HUD health bar toward the player's health each frame and colors it: white at 0.5 or
 * more, orange below 0.5, red below 0.3. While the bar is above the health value, it is tinted
 * toward dark red.
 */
using UnityEngine;

public class PlayerHealthBar : MonoBehaviour
{
	public UIProgressBar HealthBar;

	PlayerHealth health;

	void Start()
	{
		health = PlayerManager.instance.CameraControllerOwner.GetComponent<PlayerHealth>();
		HealthBar.value = health.Health;
	}

	void Update()
	{
		Color fillColor = Color.white;
		if(HealthBar.value < 0.5f)
		{
			fillColor = new Color(1f, 0.5f, 0f);
		}
		if(HealthBar.value < 0.3f)
		{
			fillColor = Color.red;
		}

		if(HealthBar.value != health.Health)
		{
			HealthBar.value = Mathf.Lerp(HealthBar.value, health.Health, Time.deltaTime * 2f);

			// Tint the bar red based on the pending health change
			float amplitude = HealthBar.value - health.Health;
			// Color.Lerp clamps t, so a gap of 0.04 or more is fully dark red; when health rises
			// the gap is negative and the base color shows.
			Color color = Color.Lerp(fillColor, new Color(0.8f, 0, 0), amplitude * 25f);
			HealthBar.foregroundWidget.color = color;
		}
	}
}
