/*
 * Two input schemes to choose from: gyroscope or swipe.
 */
using UnityEngine;

public enum ControlsType
{
    GYRO, SWIPE
}
