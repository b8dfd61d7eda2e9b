/*
 * Overrides Unity's global fog for the render of the camera this is attached to. OnPreRender saves
 * the current RenderSettings values and applies its own, and OnPostRender puts the saved ones
 * back, so other cameras keep the scene's fog. ExecuteInEditMode makes this apply in the editor as
 * well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomFogSettings : MonoBehaviour
{
    public bool ScriptActive = true;
    public bool FogActive = true;
    public Color FogColor = Color.black;
    public float FogDensity;

    private bool orgFogEnabled;
    private float orgFogDensity;
    private Color orgFogColor;

    void OnPreRender()
    {
        if (ScriptActive)
        {
            // The fog flag is saved whenever ScriptActive is set, but density and color only when
            // FogActive is set. OnPostRender restores along the same branches, so both flags must
            // keep their values between the two callbacks.
            orgFogEnabled = RenderSettings.fog;
            RenderSettings.fog = FogActive;

            if (FogActive)
            {
                orgFogDensity = RenderSettings.fogDensity;
                orgFogColor = RenderSettings.fogColor;
                RenderSettings.fogDensity = FogDensity;
                RenderSettings.fogColor = FogColor;
            }
        }
    }

    void OnPostRender()
    {
        if (ScriptActive)
        {
            RenderSettings.fog = orgFogEnabled;

            if (FogActive)
            {
                RenderSettings.fogDensity = orgFogDensity;
                RenderSettings.fogColor = orgFogColor;
            }
        }
    }
}
