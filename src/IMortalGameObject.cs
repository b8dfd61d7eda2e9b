/*
 * Contract for objects with health and armour that take damage at a hit position.
 */
using UnityEngine;

public interface IMortalGameObject
{
    bool TakeDamage(float value, Vector3 hitPosition);

    [HideInInspector]
    float Health { get; set; }
    [HideInInspector]
    float Armour { get; set; }
}
