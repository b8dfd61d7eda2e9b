/*
 * Has a click handler with an empty body, so clicking does nothing.
 */
using UnityEngine;

public class UnlockMetro : MonoBehaviour 
{
    void OnClick()
    {
    }


}
