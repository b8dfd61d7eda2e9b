using UnityHelpers;
using UnityEngine;

/// <summary>
/// Enables or disables the <see cref="UnityEngine.Component"/> while pausing or resuming the <see cref="PlayerManager"/>.
/// </summary>
public class PauseComponent : MonoBehaviour
{
    public Component component;
    private bool wasPaused;

    private void Update()
    {
        // Acts only on a change of the paused flag, so the component can be toggled by other code
        // in between.
        var paused = PlayerManager.instance.paused;
        if (paused && !wasPaused)
        {
            SetComponentEnabled(false);
        }
        else if (!paused && wasPaused)
        {
            SetComponentEnabled(true);
        }
        wasPaused = paused;
    }

    /// <summary>
    /// Attempt to enable or disable the component.
    /// </summary>
    /// <param name="enabled">Value to set for enabled.</param>
    private void SetComponentEnabled(bool enabled)
    {
        if (component != null)
        {
            // Only Animation and MonoBehaviour components are toggled; other component types are
            // ignored.
            if(component is Animation)
            {
                (component as Animation).enabled = enabled;
            }
            else if(component is MonoBehaviour)
            {
                (component as MonoBehaviour).enabled = enabled;
            }
        }
    }
}
