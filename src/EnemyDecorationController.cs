/*
 * When "ToggleEnemyDecoration" fires and no decoration exists, it loads "NewEnemyDecoration" and
 * clones the main and outline cameras as their children, rendering only the enemy layers on top.
 * It parents the decoration to the main camera and fills in its header and description. After 1.5
 * s, Hide unregisters the event and fires the "Hide" animation trigger. One second later the
 * decoration and both cameras are destroyed. Because of that unregistration, each component shows
 * the decoration at most once.
 */
using UnityEngine;
using System.Collections;

public class EnemyDecorationController : MonoBehaviour
{
	/// <summary>
	/// Seconds between the hide trigger and destruction, giving the animation time to play.
	/// </summary>
	private const float destroyDelay = 1f;
	
	public LayerMask enemy;
	public string enemyDecorationPrefab;
	public Camera mainCamera;
	public Camera outlineCamera;
	public float enemyCameraDepth;
	public float enemyCameraFar;
	
	private int hideAnimHash;
	private bool visible;
	private Camera enemyCamera;
	private Camera enemyCameraOutline;
	private EnemyDecoration decoration;
	
	void Start()
	{
		EvtBase<EvtDelegate<string, string>>.Register("ToggleEnemyDecoration", OnShowEnemyDecoration);
		visible = false;
		hideAnimHash = Animator.StringToHash("Hide");
	}
	
	void OnDestroy()
	{
		EvtBase<EvtDelegate<string, string>>.Unregister("ToggleEnemyDecoration", OnShowEnemyDecoration);
	}
	
	void OnShowEnemyDecoration(string header, string dsc)
	{
		if(visible)
		{
			// Clearing the flag removes nothing; only the Invoke of Hide takes the decoration
			// down.
			visible = false;
			Debug.Log("Hide()...................");
		}
		else if(decoration == null)
		{
			Debug.Log("Show()...................");
			StartCoroutine(Show(header, dsc));
		}
	}
	
	void Hide()
	{
		EvtBase<EvtDelegate<string, string>>.Unregister("ToggleEnemyDecoration", OnShowEnemyDecoration);
		
		if(decoration != null)
		{
			Animator animator = decoration.GetComponent<Animator>();
			
			if(animator != null)
			{
				animator.SetTrigger(hideAnimHash);
			}
		}
		
		StartCoroutine(DestroyDelay());
	}
	
	IEnumerator DestroyDelay()
	{
		yield return new WaitForSeconds(destroyDelay);
		
		Destroy(decoration.gameObject);
		Destroy(enemyCamera.gameObject);
		Destroy(enemyCameraOutline.gameObject);
	}
	
	IEnumerator Show(string header, string description)
	{
		GameObject instance = (GameObject)Instantiate(Resources.Load("NewEnemyDecoration"));
		
		while(instance == null)
		{
			yield return null;
		}
		
		Debug.Log("show decoration() PROB =  " + enemyDecorationPrefab + "obj name = " + gameObject.name);
		
		visible = true;
		
		// Camera clones are parented to the originals so they keep following them.
		enemyCamera = (Instantiate(mainCamera.gameObject, mainCamera.transform.position, mainCamera.transform.rotation) as GameObject).GetComponent<Camera>();
		enemyCamera.transform.parent = mainCamera.transform;
		
		enemyCameraOutline = (Instantiate(outlineCamera.gameObject, outlineCamera.transform.position, outlineCamera.transform.rotation) as GameObject).GetComponent<Camera>();
		enemyCameraOutline.transform.parent = outlineCamera.transform;
		
		// Both clones render only the enemy layers. Depth-only clearing draws them over whatever
		// lower-depth cameras have already drawn.
		enemyCamera.cullingMask = enemyCameraOutline.cullingMask = enemy;
		enemyCamera.depth = enemyCameraDepth;
		// The outline camera sits just below the enemy camera's depth, so it renders first and the
		// enemy camera draws over it.
		enemyCameraOutline.depth = NextBelow(enemyCamera.depth);
		enemyCamera.farClipPlane = enemyCameraOutline.farClipPlane = enemyCameraFar;
		enemyCamera.clearFlags = enemyCameraOutline.clearFlags = CameraClearFlags.Depth;
		
		decoration = instance.GetComponent<EnemyDecoration>();
		
		if(decoration != null)
		{
			Debug.Log("show decoration()...................");
		}
		else
		{
			Debug.Log("show decoration is null...................");
		}
		
		decoration.transform.parent = mainCamera.transform;
		decoration.transform.localPosition = Vector3.zero;
		decoration.transform.localRotation = Quaternion.identity;
		decoration.header.text = header;
		decoration.description.text = description;
		
		// Hide is invoked by name, so renaming that method would silently stop it from running.
		Invoke("Hide", 1.5f);
	}
	
	/// <summary>
	/// Returns the nearest float below value by stepping its bit pattern one unit. Positive values
	/// decrement it, and negative values increment it, which makes the magnitude larger. For
	/// example, 1 gives 0.99999994. Zero returns the smallest negative float.
	/// </summary>
	private static float NextBelow(float value)
	{
		if(value == 0f)
		{
			return -Mathf.Epsilon;
		}
		int bits = System.BitConverter.ToInt32(System.BitConverter.GetBytes(value), 0);
		bits += value > 0f ? -1 : 1;
		return System.BitConverter.ToSingle(System.BitConverter.GetBytes(bits), 0);
	}
}
