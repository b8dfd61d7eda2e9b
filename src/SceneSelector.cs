/*
 * Holds a scene name in a public field, with no behaviour of its own.
 */
using UnityEngine;

public class SceneSelector : MonoBehaviour
{
    public string scene;
}
