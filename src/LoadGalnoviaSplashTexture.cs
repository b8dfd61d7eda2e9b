/*
 * Picks a splash image by exact screen resolution, loads it from Resources into the attached
 * UITexture after a 0.1 second delay, and frees it when the object is destroyed. At 1024x768 the
 * iPad image is stretched to the screen. At 2048x1536 the retina image is loaded and sized to
 * 1024x768. Any other size shows the iPhone image at pixel-perfect size.
 */
using UnityEngine;
using UnityHelpers;

[RequireComponent(typeof(UITexture))]
public class LoadGalnoviaSplashTexture : MonoBehaviour
{
	public string iPhoneSplashName = string.Empty;
	public string iPadSplashName = string.Empty;
	public string iPadRetinaSplashName = string.Empty;
	
	private void Start()
	{
		Delayed.Call(0.1f, () => {
		UITexture mTexture = gameObject.GetComponent<UITexture>();
		if(Screen.width == 1024 && Screen.height == 768)
		{
			mTexture.mainTexture = Resources.Load<Texture>(iPadSplashName);
			mTexture.width = Screen.width;
			mTexture.height = Screen.height;
		}
		else if(Screen.width == 2048 && Screen.height == 1536)
		{
			mTexture.mainTexture = Resources.Load<Texture>(iPadRetinaSplashName);
			
			mTexture.MakePixelPerfect();
		}
		else
		{
			mTexture.mainTexture = Resources.Load<Texture>(iPhoneSplashName);
			mTexture.MakePixelPerfect();
		}
		if(Screen.width == 2048 && Screen.height == 1536)
		{
			mTexture.width = 1024;
			mTexture.height = 768;
		}
			
		});
	}
	
	private void OnDestroy()
	{
		UITexture mTexture = gameObject.GetComponent<UITexture>();
		// The texture is detached and the component destroyed before unloading, so the UITexture
		// no longer references the asset when it is released.
		var internalResource = mTexture.mainTexture;
		mTexture.mainTexture = null;
		
		Object.Destroy(mTexture);
		
		Resources.UnloadAsset(internalResource);
		Resources.UnloadUnusedAssets();
	}
}
