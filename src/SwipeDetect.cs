using UnityEngine;

/// <summary>
/// Marks a panel that takes swipes; SkinPanel switches it off while the skins are shown and back on
/// when they close.
/// </summary>
public class SwipeDetect : MonoBehaviour
{
}
