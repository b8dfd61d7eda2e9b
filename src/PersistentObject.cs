/*
 * Keeps its GameObject across scene loads and, while developer options are unlocked, draws a
 * developer-mode label.
 */
using UnityEngine;

public class PersistentObject : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnGUI()
    {
        if (DeveloperOptions.DevelopersOptionsUnlocked)
        {
            // The label is placed at 80% of the screen width and 95% of the height, in a 400 by 50
            // box.
            GUI.Label(new Rect(Screen.width * 0.8f, Screen.height * 0.95f, 400, 50), "Developer mode enabled");
        }
    }
}
