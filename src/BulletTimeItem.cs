/*
 * Powerup item subclass that adds no fields or behavior of its own.
 */
using UnityEngine;

public class BulletTimeItem : PowerupItem
{
}
