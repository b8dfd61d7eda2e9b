/*
 * Draws an immediate-mode developer panel while an InGameBriefing object is active and developer
 * options are unlocked. The panel toggles the outline camera and edits the far clip plane of the
 * main and outline cameras. It also sets two static balance multipliers that other code can read.
 * Positions and font size are scaled from a 1920x1080 layout to the real screen, or in the editor
 * to the Game view size, which is read by reflection.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DeveloperModeUi : MonoBehaviour
{
    public bool show = false;
    public Camera mainCamera;
    public Camera mainOutlineCamera;
    public Camera skyBoxCamera;

    InGameBriefing inGameBriefing;
    Camera[] cameras;
    float farPlane;
    float farPlaneMax;
    float nativeWidth = 1920;
    float nativeHeigh = 1080;
    float farPlaneMin = 5.0f;

    public static float startBalanceMultiplier = 1;
    public static float continueBalanceMultiplier = 1;

    private void Start()
    {
        inGameBriefing = FindObjectOfType<InGameBriefing>();
        cameras = new Camera[] {mainCamera, mainOutlineCamera};
        farPlaneMax = farPlane = 150f;
    }

    void Awake()
    {
        inGameBriefing = FindObjectOfType<InGameBriefing>();
    }

    void OnGUI()
    {
        if (inGameBriefing == null)
        {
            return;
        }
        // show is recomputed on every OnGUI call from the briefing's own active flag, so it
        // follows the briefing rather than keeping its last value.
        if (inGameBriefing.gameObject.activeSelf)
        {
            show = true;
        }
        else
        {
            show = false;
        }
        if (!show || !DeveloperOptions.DevelopersOptionsUnlocked)
        {
            return;
        }

        // Scale factors map the 1920x1080 reference layout to the screen. On a 960x540 screen both
        // factors are 0.5, which gives buttons of 175 by 45 pixels and a font size of 17.
        Vector2 res = new Vector2(Screen.width / nativeWidth, Screen.height / nativeHeigh);

        GUIStyle tmp = new GUIStyle();
        tmp.fontSize = (int)(35 * res.x);
        tmp.normal.textColor = Color.white;

        // In the editor the layout is rescaled to the Game view, but the font size has already
        // been taken from the screen size.
        if (Application.isEditor)
        {
            res = new Vector2(GetMainGameViewSize().x / nativeWidth, GetMainGameViewSize().y / nativeHeigh);            
        }

        float width = 350 * res.x;
        float height = 90f * res.y;

        Vector2 offset = new Vector2(270 * res.x, 110 * res.y);

        Rect pos = new Rect(350 * res.x, 25 * res.y, width, height);
        Rect label = new Rect(350 * res.x, 25 * res.y, width, height);

        if (GUI.Button(pos, "Toggle Outlines"))
        {
            mainOutlineCamera.gameObject.SetActive(!mainOutlineCamera.gameObject.activeSelf);
        }
        pos.y += offset.y;

        if (GUI.Button(pos, "Hide Developer Panel"))
        {
            show = false;
        }
        pos.y += offset.y*1.3f;


        // Each slider gets a rect four times the button width at the current row, and its label is
        // drawn over the first quarter.
        label = pos;
        label.width *= 4;
        farPlane = GUI.HorizontalSlider(label, farPlane, farPlaneMin, farPlaneMax);
        label = pos;
        GUI.Label(label, "Far Plane: " + farPlane, tmp);
        pos.y += offset.y*1.3f;

        label = pos;
        label.width *= 4;
        startBalanceMultiplier = GUI.HorizontalSlider(label, startBalanceMultiplier, 0.1f, 2);
        label = pos;
        GUI.Label(label, "Start balance multiplier: " + startBalanceMultiplier, tmp);
        pos.y += offset.y * 1.3f;

        label = pos;
        label.width *= 4;
        continueBalanceMultiplier = GUI.HorizontalSlider(label, continueBalanceMultiplier, 0.1f, 2);
        label = pos;
        GUI.Label(label, "Continue balance multiplier: " + continueBalanceMultiplier, tmp);

        // The far plane is pushed to both cameras on every drawn frame while the panel shows.
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].farClipPlane = farPlane;
        }
    }

    public Vector2 GetMainGameViewSize()
    {
        System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
        System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", BindingFlags.NonPublic | BindingFlags.Static);
        System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
        return (Vector2)Res;
    }
}
