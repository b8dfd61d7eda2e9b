/*
 * Sets the value of a UIProgressBar on the same object and does nothing if there is none.
 */
using UnityEngine;

public class SetProgressBarValue : MonoBehaviour {
	
	public void SetValue(float value)
    {
        var progressBar = GetComponent<UIProgressBar>();

        if (progressBar != null)
		{
			progressBar.value = value;
		}
    }
}
