/*
 * Drives the in-game boost button. A click opens the boost selection popup, and UsePowerup
 * activates the chosen powerup and shows its icon and progress bar. The powerup's "_end" event
 * then starts a ten-second cooldown before the button works again. The cooldown and the rising
 * boost price are static, so every instance shares them.
 */
using UnityEngine;

public class PowerupButton : MonoBehaviour
{
	public const int boostPriceIncreaseFactor = 2;

	public const int maxBoostUsePrice = 16;

	public const int boostStaringPrice = 2;

	public const int boostCooldown = 10;

	/// <summary>
	/// Seconds left before another boost can be picked; zero or below means ready.
	/// </summary>
	public static float boostCooldownLeft;

	public UISprite progressBar;

	public UISprite buyPowerupIcon;

	public UISprite immortalityIcon;

	public UISprite slowMotionIcon;

	public UISprite doubleDamageIcon;

	public UISprite unlimitedAmmoIcon;

	public UISprite cooldownIcon;

	public GameObject powerupPopup;

	/// <summary>
	/// The price starts at 2 and doubles on each use, capped at 16: 2, 4, 8, 16, 16.
	/// </summary>
	public static int boostUsePrice = boostStaringPrice;

	private PowerupItem powerup;

	private bool usingBoost;

	private void Start()
	{
		EnableBuyIcon();
		usingBoost = false;
	}

	private void OnDestroy()
	{
		if (powerup != null)
		{
			EvtBase<EvtDelegate<float>>.Unregister(powerup.itemKey + "_timeUpdate", UpdateProgress);
			EvtBase<EvtDelegate>.Unregister(powerup.itemKey + "_end", PowerupFinished);
		}
	}

	private void UpdateProgress(float timeElapsed)
	{
		// Treats timeElapsed as a fraction, so 0.25 leaves the bar three quarters full.
		progressBar.fillAmount = 1f - timeElapsed;
	}

	private void PowerupFinished()
	{
		EvtBase<EvtDelegate<float>>.Unregister(powerup.itemKey + "_timeUpdate", UpdateProgress);
		EvtBase<EvtDelegate>.Unregister(powerup.itemKey + "_end", PowerupFinished);
		EnableBuyIcon();
		usingBoost = false;
		boostCooldownLeft = boostCooldown;
		InvokeRepeating("CoolingDown", 0.02f, 0.02f);
	}

	private void CoolingDown()
	{
		if (base.gameObject == null)
		{
			CancelInvoke("CoolingDown");
		}
		else if (boostCooldownLeft <= 0f)
		{
			cooldownIcon.fillAmount = 1f;
			CancelInvoke("CoolingDown");
		}
		else
		{
			boostCooldownLeft -= Time.deltaTime;
			// The fill grows from 0 to 1 as the cooldown runs out; with 4 seconds left it is (10 -
			// 4) / 10 = 0.6.
			cooldownIcon.fillAmount = (boostCooldown - boostCooldownLeft) / boostCooldown;
		}
	}

	private void OnClick()
	{
		// Blocked while a boost runs and until the cooldown reaches zero.
		if (!usingBoost && boostCooldownLeft <= 0f)
		{
			Evt.Dispatch("BoostSelectionButtonClicked");
			powerupPopup.gameObject.SetActive(true);
		}
	}

	public void UsePowerup(GearItem powerup)
	{
		PowerupItem powerupItem = powerup as PowerupItem;
		NGUITools.PlaySound(powerupItem.powerupSound);
		EquipmentManager.Instance.UseInventoryItem(powerup);
		Evt<GearItem>.Dispatch("activateBonus", powerup);
		Evt.Dispatch("BoostButtonClicked");
		this.powerup = powerup as PowerupItem;
		usingBoost = true;
		EnablePowerupIcon(powerup.itemKey);
		boostCooldownLeft = boostCooldown;
		// The cooldown is set here, but it only counts down once PowerupFinished starts
		// CoolingDown, so the cooldown icon stays empty for the whole boost.
		cooldownIcon.fillAmount = 0f;
		boostUsePrice = Mathf.Min(boostUsePrice * boostPriceIncreaseFactor, maxBoostUsePrice);
		EvtBase<EvtDelegate<float>>.Register(powerup.itemKey + "_timeUpdate", UpdateProgress);
		EvtBase<EvtDelegate>.Register(powerup.itemKey + "_end", PowerupFinished);
	}

	private void EnableBuyIcon()
	{
		if (!(this == null))
		{
			progressBar.gameObject.SetActive(false);
			// The buy icon shows when the component is enabled; otherwise the four powerup icons
			// show instead.
			buyPowerupIcon.gameObject.SetActive(base.enabled);
			immortalityIcon.gameObject.SetActive(!base.enabled);
			slowMotionIcon.gameObject.SetActive(!base.enabled);
			doubleDamageIcon.gameObject.SetActive(!base.enabled);
			unlimitedAmmoIcon.gameObject.SetActive(!base.enabled);
		}
	}

	private void EnablePowerupIcon(string key)
	{
		progressBar.gameObject.SetActive(true);
		buyPowerupIcon.gameObject.SetActive(false);
		immortalityIcon.gameObject.SetActive(false);
		slowMotionIcon.gameObject.SetActive(false);
		doubleDamageIcon.gameObject.SetActive(false);
		unlimitedAmmoIcon.gameObject.SetActive(false);
		// Any other key leaves all four icons hidden, with only the progress bar visible.
		if (key == "slowMotion")
		{
			slowMotionIcon.gameObject.SetActive(true);
		}
		else if (key == "die_hard")
		{
			immortalityIcon.gameObject.SetActive(true);
		}
		else if (key == "awesome_ammo")
		{
			doubleDamageIcon.gameObject.SetActive(true);
		}
		else if (key == "mega_clip")
		{
			unlimitedAmmoIcon.gameObject.SetActive(true);
		}
	}
}
