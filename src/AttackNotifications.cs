/*
 * Shows on-screen markers for registered enemies and grenades, and shows hit feedback when the
 * player is damaged from a point. Static methods are the entry points: registrations go into a
 * shared list and are forwarded to every enabled instance, and each instance keeps one pooled
 * marker widget per target in a dictionary. When bloodSplatters is set, a hit shows a random
 * splatter and a light, fog and clear-color tint that fades back; otherwise it places a pooled
 * directional hit marker. OnEnable must run before any forwarded call reaches an instance, because
 * it creates the collections those calls use.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackNotifications : MonoBehaviour 
{
	public Camera PlayerCamera;
	public GameObject NotificationPrefabForShoot;
	public GameObject NotificationPrefabForGrenade;
	public GameObject[] HitNotificationPrefabs;

	public int MaxCountOfBloodSplattersOnScreen = 5;
	/// <summary>
	/// Angle in degrees, compared with Vector2.Angle between screen directions; a new hit marker
	/// closer than this to any shown marker is dropped.
	/// </summary>
	public float MinAngleDifferenceToAddNewBloodSplatters = 20;

	public GameObject bloodSplatters;
	public GameObject cameraWithClearGo;
	public string lightName = string.Empty;

	/// <summary>
	/// Pools of inactive widgets, used as stacks: Get methods take from the end and create a new
	/// instance when the list is empty.
	/// </summary>
	private List<AttackNotificationWidget> enemiesNotificationsPool = new List<AttackNotificationWidget>();
	private List<AttackNotificationWidget> grenadesNotificationsPool = new List<AttackNotificationWidget>();
	private List<HitNotificationWidget> hitNotificationsPool = new List<HitNotificationWidget>();

	private Light aLight;
	private Color orgColor;	
	private float orgIntensity;
	private Color orgFogColor;	
	private Color orgClearColor;
	
	private Camera _camera;
	/// <summary>
	/// Maps each target to its marker, so a target never gets two markers in one instance;
	/// recreated on every OnEnable.
	/// </summary>
	private Dictionary<GameObject, AttackNotificationWidget> _notifications;
	private List<HitNotificationWidget> _hitNotifications = new List<HitNotificationWidget>();
	/// <summary>
	/// Tint-fade sequence that is running; it is null when idle, and a new hit aborts it before
	/// starting another.
	/// </summary>
	private UnityHelpers.Action currentBloodAction;

	/// <summary>
	/// Shared by all instances, so an instance that starts after an enemy was registered still gets
	/// a marker in Start.
	/// </summary>
	private static List<GameObject> _enemies = new List<GameObject>();
	/// <summary>
	/// Enabled instances only; OnEnable adds and OnDisable removes, and the static methods fan out
	/// to this list.
	/// </summary>
	private static List<AttackNotifications> _instances = null;

	/// <summary>
	/// A negative timeToDisappear is passed straight to the widget; registering an already-marked
	/// target only updates this value.
	/// </summary>
	public static void RegisterEnemyGameObject(GameObject gameObject, float timeToDisappear = -1)
	{
		_enemies.Add(gameObject);
		if(_instances != null)
		{
			foreach(var instance in _instances)
			{
				instance.CreateNotificationForEnemyGameObject(gameObject, timeToDisappear);
			}
		}
	}

	public static void UnregisterEnemyGameObject(GameObject gameObject)
	{
		_enemies.Remove(gameObject);
		if(_instances != null)
		{
			foreach(var instance in _instances)
			{
				instance.RemoveNotificationForEnemyGameObject(gameObject, true);
			}
		}
	}

	/// <summary>
	/// With the default hit set to false, a splatter-style instance shows the gray tint and no
	/// splatter.
	/// </summary>
	public static void NotifiHitFromPosition(Vector3 position, bool hit = true)
	{
		if(_instances != null)
		{
			foreach(var instance in _instances)
			{
				instance.InternalNotifiHitFromPosition(position, hit);
			}
		}
	}

	/// <summary>
	/// Unity runs OnEnable before Start, so the dictionary used by
	/// CreateNotificationForEnemyGameObject exists here.
	/// </summary>
	public void Start()
	{
		CreatePool();

		foreach(var gameObject in _enemies)
		{
			CreateNotificationForEnemyGameObject(gameObject);
		}

		if(bloodSplatters != null)
		{

            GameObject lightGo = GameObject.Find(lightName);
            if (lightGo != null)
            {
                aLight = lightGo.GetComponent<Light>();
            }
			
			// cameraWithClearGo must be assigned whenever bloodSplatters is, because its Camera is
			// read without a null check; the colors saved below are the targets the tint fades
			// back to.
			var camWithClear = cameraWithClearGo.GetComponent<Camera>();

			if(aLight != null)
			{
				orgColor = aLight.color;				
				orgIntensity = aLight.intensity;
			}

			orgFogColor = RenderSettings.fogColor;			
			orgClearColor = camWithClear.backgroundColor;
		}
	}

	void OnEnable()
	{
		if(_instances == null)
		{
			_instances = new List<AttackNotifications>();
		}
		_instances.Add(this);
		_notifications = new Dictionary<GameObject, AttackNotificationWidget>();
		_hitNotifications = new List<HitNotificationWidget>();
	}

	void OnDisable()
	{
		_instances.Remove(this);
		foreach(var gameObject in _notifications.Keys)
		{
			RemoveNotificationForEnemyGameObject(gameObject, false);
		}
		// Empties the shared registry for every instance, so instances started afterwards get no
		// markers for enemies registered before this point.
		_enemies.Clear();

		foreach(var notification in _hitNotifications)
		{
			Destroy(notification.gameObject);			
		}
		_hitNotifications.Clear();
	}

	/// <summary>
	/// A target with a GrenadeExplosion gets a grenade marker even if it also has an Enemy; a
	/// target with neither is logged and skipped.
	/// </summary>
	private void CreateNotificationForEnemyGameObject(GameObject gameObject, float timeToDisappear = -1)
	{
		if(!_notifications.ContainsKey(gameObject))
		{
			GrenadeExplosion isGrenade = gameObject.GetComponent<GrenadeExplosion>();
			Enemy enemy = gameObject.GetComponent<Enemy>();

			bool isEnemy = false;

			Vector3 centerOffset = new Vector3(0, 0, 0);

			AttackNotificationWidget notification = null;

			if(isGrenade != null) // if is grenade
			{				
				notification = GetGrenadeNotification();
				centerOffset = new Vector3(0, 0, 0);
			}
			else if(enemy != null) // if is enemy
			{
				notification = GetEnemyNotification();
				isEnemy = true;
				centerOffset = enemy.centerOffset;
			}
			else // incorrect
			{
                DDebug.LogError("Invalid target.", LogTags.Unspecified);
                return;
			}
			
			if(isEnemy)
			{
				// Only enemy markers remove themselves once the widget reports the target visible;
				// grenade markers stay until timeout or destruction.
				notification.onVisibleAction = delegate(AttackNotificationWidget widget)
				{
					RemoveNotificationForEnemyGameObject(widget.Target, true);
				};
			}									
			
			notification.onTimeout = delegate(AttackNotificationWidget widget) 
			{
				RemoveNotificationForEnemyGameObject(widget.Target, true);
			};
			// Captures the registered object, removes the entry directly and hides the widget,
			// instead of going through RemoveNotificationForEnemyGameObject, which returns early
			// when the target is null.
			notification.onTargetDestroy = delegate(AttackNotificationWidget widget) 
			{
				_notifications.Remove(gameObject);
				widget.Hide();
			};
			
			notification.SetCamera(this.PlayerCamera);
			notification.timeToDisappear = timeToDisappear;
			notification.centerOffset = centerOffset;
			notification.Target = gameObject;			
			notification.Show();

			_notifications.Add(gameObject, notification);
		}
		else
		{
			// A widget that was destroyed compares equal to null, so its stale entry is dropped,
			// and no new marker is made for the target in this call.
			var notification = _notifications[gameObject];
			if(notification != null)
			{
				notification.timeToDisappear = timeToDisappear;
			}
			else
			{
				_notifications.Remove(gameObject);
			}
		}
	}

	/// <summary>
	/// With removeFromDict false the entry stays; OnDisable uses that while it enumerates the
	/// dictionary keys, and OnEnable replaces the dictionary anyway.
	/// </summary>
	private void RemoveNotificationForEnemyGameObject(GameObject gameObject, bool removeFromDict = true)
	{
		if(gameObject == null || _notifications == null || !_notifications.ContainsKey(gameObject))
		{
			return;
		}
		AttackNotificationWidget notification = _notifications[gameObject];
		if(notification != null)
		{			
			if(removeFromDict)
			{
				_notifications.Remove(gameObject);		
			}
			notification.Hide();
		}
	}

	/// <summary>
	/// Splatter mode has no on-screen limit and ignores the position; marker mode is capped by
	/// MaxCountOfBloodSplattersOnScreen.
	/// </summary>
	private void InternalNotifiHitFromPosition(Vector3 position, bool hit = true)
	{		
		if(bloodSplatters != null)
		{
			ShowRandomBloodSplatter(hit);
			return;
		}
		
		if(_hitNotifications.Count >= MaxCountOfBloodSplattersOnScreen)
		{
			return;
		}

		var localTransfrom = PlayerCamera.transform;
		// Direction to the source in camera space, so x is right and y is up on screen; a source
		// at local (3, 4, 10) gives screen direction (0.6, 0.8).
		var posistionInLocalSpace = localTransfrom.InverseTransformDirection(position - localTransfrom.position);

		var positionOnScreen = new Vector2(posistionInLocalSpace.x, posistionInLocalSpace.y).normalized;

		foreach(var hitNotification in _hitNotifications)
		{
			// For example, a marker already at (1, 0) and a new one at (0.6, 0.8) are about 53
			// degrees apart, so with the default of 20 the new marker is added.
			if(Vector2.Angle(hitNotification.positionOnScreen, positionOnScreen) < MinAngleDifferenceToAddNewBloodSplatters)
			{
				return;
			}
		}

		var notification = GetHitNotification(position, positionOnScreen);
		_hitNotifications.Add(notification);
	}

    private void MakeAllBloodSplattersActive(bool active)
    {
        if (bloodSplatters != null)
        {
            foreach (Transform childrenTransform in bloodSplatters.transform)
            {
                childrenTransform.gameObject.SetActive(active);
            }
        }
    }

	/// <summary>
	/// Nothing is shown while the player is immortal.
	/// </summary>
	private void ShowRandomBloodSplatter(bool hit = true)
	{
		if(UnityHelpers.MonoSingleton<PlayerManager>.instance.playerHealth.HasImmortal)
		{
			return;
		}
		if(bloodSplatters != null)
		{
			// A miss never interrupts a fade that is already running; a hit always restarts it.
			if(currentBloodAction != null && !hit)
			{
				return;
			}

			MakeAllBloodSplattersActive(false);

			var totalChildren = bloodSplatters.transform.childCount;
			// Every splatter is hidden first, so at most one shows, and a miss hides them all.
			if(totalChildren > 0 && hit)
			{
				int index = Random.Range(0, totalChildren);
				var childrenTransform = bloodSplatters.transform.GetChild(index);
				childrenTransform.gameObject.SetActive(true);
				var toShow = childrenTransform.GetComponent<UISmoothShowAndHide>();
				toShow.Show();
			}

			// Without the light or the clear camera, only the splatter is shown.
			if(cameraWithClearGo == null || aLight == null)
				return;
		
			var cameraWithClear = cameraWithClearGo.GetComponent<Camera>();


			if(currentBloodAction != null)
			{
				currentBloodAction.Abort();
				currentBloodAction = null;
			}

			// Hits tint red at full light intensity, misses tint gray at 0.3.
			var tintColor = hit ? Color.red : Color.gray;
			var tintIntensity = hit ? 1f : 0.3f;

			aLight.color = tintColor;
			aLight.intensity = tintIntensity;

			RenderSettings.fogColor= tintColor;		
			cameraWithClear.backgroundColor = tintColor;


			// The callback lerps the light, fog and clear color from the tint back to the values
			// saved in Start as timeRate goes from 0 to 1.
			var upadteValue = new UnityHelpers.UpdateValue(0, 1, 0.9f, (timeRate) => {
				
				aLight.color = Color.Lerp(tintColor, orgColor, timeRate);					
				aLight.intensity = Mathf.Lerp(tintIntensity, orgIntensity, timeRate);					

				RenderSettings.fogColor = Color.Lerp(tintColor, orgFogColor, timeRate);									
				cameraWithClear.backgroundColor = Color.Lerp(tintColor, orgClearColor, timeRate);								
			}, false);

			// The trailing call clears currentBloodAction when the fade finishes, so a later miss
			// can start a new tint.
			currentBloodAction = new UnityHelpers.Sequence(upadteValue, new UnityHelpers.Call(() => {

				currentBloodAction = null;

			}));

			currentBloodAction.onAbort = ()=>
			{
				aLight.color = orgColor;					
				aLight.intensity = orgIntensity;					
				RenderSettings.fogColor = RenderSettings.fogColor;									
				cameraWithClear.backgroundColor = cameraWithClear.backgroundColor;
			};
		
			currentBloodAction.Start ();
		}

		return;
	}

	private void CreatePool()
	{
		AttackNotificationWidget newInstance = null;
		// Six shoot markers and six grenade markers are prebuilt per instance.
		for(int i = 0; i < 6; ++i)
		{
			newInstance = CreateInstanceWithPrefab(this.NotificationPrefabForShoot);
			newInstance.gameObject.SetActive(false);
			enemiesNotificationsPool.Add(newInstance);

			newInstance = CreateInstanceWithPrefab(this.NotificationPrefabForGrenade);
			newInstance.gameObject.SetActive(false);
			grenadesNotificationsPool.Add(newInstance);
		}

		var numberOfHitNotifications = HitNotificationPrefabs.Length;

		HitNotificationWidget hitNotificationInstance = null;

		for(int i = 0; i < numberOfHitNotifications; ++i)
		{
			hitNotificationInstance = CreateHitNotificationWithPrefab(HitNotificationPrefabs[i]);
			hitNotificationInstance.gameObject.SetActive(false);
			hitNotificationsPool.Add(hitNotificationInstance);

			// Two hit markers per prefab; pooled markers are not on the on-screen list.
			hitNotificationInstance = CreateHitNotificationWithPrefab(HitNotificationPrefabs[i]);
			hitNotificationInstance.gameObject.SetActive(false);
			hitNotificationsPool.Add(hitNotificationInstance);
		}
	}

	/// <summary>
	/// Taken widgets are activated here; callers set the target and callbacks.
	/// </summary>
	private AttackNotificationWidget GetEnemyNotification()
	{
		AttackNotificationWidget notification = null;
		if(enemiesNotificationsPool.Count > 0)
		{
			notification = enemiesNotificationsPool[enemiesNotificationsPool.Count - 1];
			enemiesNotificationsPool.RemoveAt(enemiesNotificationsPool.Count - 1);
		}
		else
		{
			notification = CreateInstanceWithPrefab(this.NotificationPrefabForShoot);
		}

		notification.gameObject.SetActive(true);

		return notification;
	}

	private AttackNotificationWidget GetGrenadeNotification()
	{
		AttackNotificationWidget notification = null;
		if(grenadesNotificationsPool.Count > 0)
		{
			notification = grenadesNotificationsPool[grenadesNotificationsPool.Count - 1];
			grenadesNotificationsPool.RemoveAt(grenadesNotificationsPool.Count - 1);
		}
		else
		{
			notification = CreateInstanceWithPrefab(this.NotificationPrefabForGrenade);
		}
		
		notification.gameObject.SetActive(true);

		return notification;
	}

	private HitNotificationWidget GetHitNotification(Vector3 position, Vector3 onScreenPosition)
	{
		HitNotificationWidget notification = null;
		if(hitNotificationsPool.Count > 0)
		{
			// Any pooled marker may be picked; it is taken out of the pool.
			notification = hitNotificationsPool[Random.Range(0, hitNotificationsPool.Count)];			
			hitNotificationsPool.Remove(notification);
		}
		else
		{
			// When the pool is empty, a fresh marker is built from a randomly chosen prefab.
			notification = CreateHitNotificationWithPrefab(HitNotificationPrefabs[Random.Range(0, HitNotificationPrefabs.Length)]);
		}

		notification.hitSourcePosition = position;
		notification.positionOnScreen = onScreenPosition;

		notification.gameObject.SetActive(true);

		return notification;
	}

	private AttackNotificationWidget CreateInstanceWithPrefab(GameObject prefab)
	{
		// Clones go under the prefab's parent with its local position, rotation and scale, so each
		// clone sits where the template is placed.
		AttackNotificationWidget newInstance = GameObject.Instantiate(prefab).GetComponent<AttackNotificationWidget>();
		
		// copy transform params
		newInstance.transform.parent = prefab.transform.parent;
		newInstance.transform.localPosition = prefab.transform.localPosition;
		newInstance.transform.localRotation = prefab.transform.localRotation;
		newInstance.transform.localScale = prefab.transform.localScale;

		return newInstance;
	}


	private HitNotificationWidget CreateHitNotificationWithPrefab(GameObject prefab)
	{
		var hitNotificationGo = GameObject.Instantiate(prefab);

		var widget = hitNotificationGo.GetComponent<HitNotificationWidget>();
		widget.SetCamera(this.PlayerCamera);
		// Timeout only hides the widget; onRemove then drops it from the on-screen list, which
		// frees a slot under the cap.
		widget.onTimeout = delegate (GameObject w)
		{
			w.GetComponent<HitNotificationWidget>().Hide();
		};
		widget.onRemove = delegate (GameObject w)
		{
			_hitNotifications.Remove(widget);
		};
		
		hitNotificationGo.transform.parent = prefab.transform.parent;
		hitNotificationGo.transform.localPosition = prefab.transform.localPosition;
		hitNotificationGo.transform.localRotation = prefab.transform.localRotation;
		hitNotificationGo.transform.localScale = prefab.transform.localScale;

		hitNotificationGo.SetActive(true);

		return widget;
	}

	private void ReturnEnemyNotification(AttackNotificationWidget notification)
	{
		notification.gameObject.SetActive(false);
		enemiesNotificationsPool.Add(notification);
	}

	private void ReturnGrenadeNotification(AttackNotificationWidget notification)
	{
		notification.gameObject.SetActive(false);
		grenadesNotificationsPool.Add(notification);
	}

	private void ReturnHitNotification(HitNotificationWidget notification)
	{
		notification.gameObject.SetActive(false);
		hitNotificationsPool.Add(notification);
	}
}
