using UnityEngine;
using UnityHelpers;
using CodeStage.AntiCheat.ObscuredTypes;

#if NGUI
public class ButtonMainPlay : MonoBehaviour
{
	public string sceneName = string.Empty;
	
	public MonoBehaviour originalComponent;

	private void OnEnable()
	{
		if (IsPlayed())
		{
			originalComponent.enabled = true;
			
			if (gameObject.GetComponent<UIButtonMessageParam>() != null)
			{
				gameObject.GetComponent<UIButtonMessageParam>().enabled = false;
			}
		}
		else
		{
			originalComponent.enabled = false;
			UIButtonMessageParam tempComponent = gameObject.SafeComponent<UIButtonMessageParam>();
			tempComponent.enabled = true;
			tempComponent.target = gameObject;
			tempComponent.componentName = GetType().Name;
			tempComponent.functionName = "Play";
		}
	}

	public void Play()
	{
		SetPlayed();
		
		if (ScoreManager.Instance != null)
		{
			ScoreManager.Instance.Reset(false);
		}
	}

	private void SetPlayed()
	{
		ObscuredPrefs.SetInt("playedFirstTime", 1);
		ObscuredPrefs.Save();
	}

	private bool IsPlayed()
	{
		return ObscuredPrefs.GetInt("playedFirstTime") > 0;
	}
}
#endif
