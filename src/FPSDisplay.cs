/*
 * Shows a developer overlay with the frame rate and the shortest and longest frame times,
 * refreshed once per interval. Awake turns the component off unless developer options are
 * unlocked, and sizes the label font from the screen relative to 1920x1080. Update counts frames
 * and tracks times, then rebuilds the label strings when the interval elapses. OnGUI draws the
 * combined string.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    public float interval;

	private string FpsLabel;
	private string FrameTimeMinLabel;
    private string FrameTimeMaxLabel;
	private int frames;
    private float nativeWidth = 1920f;
    private float nativeHeigh = 1080f;
    private float frameTimeMin;
    private float frameTimeMax;
	private float timer;
	private FPSCounter.FPSPerformance fpsPerformance;
	private GUIStyle labelStyle;
    private Vector2 scale;
	

    void Awake() {
		enabled = DeveloperOptions.DevelopersOptionsUnlocked;
        // Scale is the ratio to a 1920x1080 layout; on a 3840x2160 screen it is (2, 2), which
        // gives a 60-point font.
        scale = new Vector2(Screen.width / nativeWidth, Screen.height / nativeHeigh);
    	labelStyle = new GUIStyle ();
    	labelStyle.fontSize = (int)(30F * scale.x);
		labelStyle.normal.textColor = Color.white;

        // When testing from the editor we want to ensure the correct proportions are scaled.
        if(Application.isEditor) {
            scale = new Vector2(GetMainGameViewSize().x / nativeWidth, GetMainGameViewSize().y / nativeHeigh);
        }
    }

    void Update()
    {
        timer += Time.unscaledDeltaTime;
        frames++;
        frameTimeMin = Mathf.Min(frameTimeMin, Time.deltaTime);
        frameTimeMax = Mathf.Max(frameTimeMax, Time.deltaTime);

        if (timer >= interval)
        {
            // This is the average rate over the window: 30 frames in 0.5 s gives "FPS: 60.0".
            FpsLabel = "FPS: " + (frames / timer).ToString("0.0");
            FrameTimeMinLabel = "MIN: " + (frameTimeMin * 1000f).ToString("0.0") + "ms";
            FrameTimeMaxLabel = "MAX: " + (frameTimeMax * 1000f).ToString("0.0") + "ms";
            timer = 0f;
            frames = 0;
            // Min and max restart from the current frame so that each window is measured on its
            // own.
            frameTimeMin = frameTimeMax = Time.deltaTime;
        }
    }

	void OnGUI()
	{
		if(DeveloperOptions.DevelopersOptionsUnlocked) {
			GUI.Label(new Rect(65F * scale.x, 25F * scale.y, 500f, 50f), FpsLabel + "  " + FrameTimeMinLabel + " " + FrameTimeMaxLabel, labelStyle);
		}
	}
	public Vector2 GetMainGameViewSize()
 	{
	        // Reads the editor Game view size by reflection on a non-public static method of
	        // UnityEditor.GameView.
	        System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
	        System.Reflection.MethodInfo GetSizeOfMainGameView = 
      		T.GetMethod("GetSizeOfMainGameView",System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
	        System.Object Res = GetSizeOfMainGameView.Invoke(null,null);
	        return (Vector2)Res;
	}
}
