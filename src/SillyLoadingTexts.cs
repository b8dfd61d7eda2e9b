/*
 * Shows one of several localized texts, chosen by the progress bar's value, with the range 0..1
 * split into equal slices.
 */
using UnityEngine;

public class SillyLoadingTexts : MonoBehaviour
{
    public UILabelExt Label;
    public string[] Texts;

    private UIProgressBar progress;

	private void Awake () 
	{
        this.progress = this.GetComponent<UIProgressBar>();
	}

    public void OnProgressChanged()
    {
        // Dividing by the slice width picks the slice: with 4 texts a value of 0.6 gives 2.4,
        // floored to index 2; a value of 1 gives 4, which falls back to the last text.
        int curText = Mathf.FloorToInt(progress.value / (1f / Texts.Length));
        if (curText<Texts.Length)
        {
            Label.text = Localization.Get(Texts[curText]);
            Debug.Log("cur text = " + Texts[curText]);
        }
        else
        {
            Label.text = Localization.Get(Texts[Texts.Length - 1]);
        }
    }
}
