/// <summary>
/// Per-weapon hooks for the item, firing, reload, show and hide, plus a CanShoot gate.
/// </summary>
public interface SpecialWeaponController 
{
	
	void SetItem( WeaponItem value );
	
	void OnShootingStart();
	
	void OnShoot();
	
	void OnShootingStop();
	
	void OnWeaponHide();
	
	void OnWeaponShow();
	
	void OnReload();
	
	bool CanShoot { get; }
}
