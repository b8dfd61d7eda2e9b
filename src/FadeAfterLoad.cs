/*
 * Persists across scene loads. When a scene other than thisLevelName loads, it waits 0.35 s, then
 * fades its UI panel to 0 over 1 s and destroys itself, while textureToFade fades out in parallel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHelpers;

public class FadeAfterLoad : MonoBehaviour {

	public GameObject textureToFade;
	
	public string thisLevelName  = "MiniSplashScene"; 
	
	void Awake ()
	{
		 DontDestroyOnLoad(gameObject);
	}
	
	void  OnLevelWasLoaded ( int  level  )
	{
		if(SceneManager.GetActiveScene().name != thisLevelName)
		{
			UnityHelpers.Delayed.Call(0.35f, delegate 
			{
		    new Sequence(new FiniteTimeAction[] {
				new FadeUIPanelTo(0,1),
				new Call(delegate { Destroy(gameObject); })
	    	}).Start(gameObject);
			new FadeUITextureTo(0, 1).Start(textureToFade);
			}, null);
		}
	}
}
