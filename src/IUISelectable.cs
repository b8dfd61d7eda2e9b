/*
 * Gives a MonoBehaviour-bound UI element a settable selected flag.
 */
using UnityEngine;

public interface IUISelectable<T> where T : MonoBehaviour
{
    bool selected { get; set; }
}
