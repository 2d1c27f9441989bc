/*
 * Defines the serializable set of shake parameters that data assets embed, and a Receiver that
 * makes PlayerCamera shake with such a set when it executes, optionally only while this object is
 * on screen.
 */
using System;
using UnityEngine;

[Serializable]
public class ShakeCameraParams
{
    public float Duration;
    public float Amplitude;
    public float Period;
    public float DistanceMultiplier;

    public ShakeCameraParams(float duration, float amplitude, float period, float distanceMultiplier)
    {
        Duration = duration;
        Amplitude = amplitude;
        Period = period;
        DistanceMultiplier = distanceMultiplier;
    }
}

public class ShakeCamera : Receiver
{
    public ShakeCameraParams shakeParams;

    [Tooltip("negative = no screen test (shake wherever the object is on screen)")]
    public float screenTestRadius = -1.0f;

    protected override void Execute()
    {
        // Zero as well as negative skips the screen test, because the check is <= 0.
        if (screenTestRadius <= 0 || GameActor.GM.IsSphereOnScreen(transform.position, screenTestRadius))
            PlayerCamera.Instance.Shake(shakeParams);
    }
}
