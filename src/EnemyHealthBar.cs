/*
 * Drives one shared enemy health bar, and GetInstance returns the last instance to run Awake.
 * Start hides both sprites with zero alpha. enemyHit shows the bar at the given fraction and fades
 * it after hitDisappearTime. A fraction of zero or less updates only a fully visible bar, which
 * then fades after killBarDisappearTime.
 */
using UnityEngine;
using UnityHelpers;

public class EnemyHealthBar : MonoBehaviour
{
    public UISlider progressBar;
    private UISprite foreground;
    private UISprite background;
	public float killBarDisappearTime = 0.5f;
	public float hitDisappearTime = 1.5f;
	public float fadeOutTime = 0.3f;

    private static EnemyHealthBar _instance;

    public static EnemyHealthBar GetInstance()
    {
        return _instance;
    }

    public void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        progressBar = gameObject.GetComponent<UISlider>();
        foreground = progressBar.transform.GetChild(0).gameObject.GetComponent<UISprite>();
        background = progressBar.transform.GetChild(1).gameObject.GetComponent<UISprite>();
        foreground.alpha = 0f;
        background.alpha = 0f;
    }

    public void enemyHit(float hpProgress) 
	{
        // Stops LeanTween tweens on the bar and both sprites before updating it.
        LeanTween.cancel(gameObject);
        LeanTween.cancel(foreground.gameObject);
        LeanTween.cancel(background.gameObject);
        if (hpProgress > 0f) 
		{
            foreground.alpha = 1f;
            background.alpha = 1f;
            progressBar.value = hpProgress;
            if (hpProgress > 0f) 
			{
                Delayed.Call(hitDisappearTime, Disappear);
            }
        } 
		else if (Mathf.Approximately(background.alpha, 1f))
		{
            progressBar.value = hpProgress;
            Delayed.Call(killBarDisappearTime, Disappear);
        }          
    }

    public void Disappear()
	{
        if (this != null && gameObject != null)
		{
			new FadeUIWidgetTo(0f, fadeOutTime).Start(background.gameObject);
			new FadeUIWidgetTo(0f, fadeOutTime).Start(foreground.gameObject);
        }
    }
}
