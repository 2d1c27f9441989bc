/*
 * A Receiver that switches the player camera between target and the player on alternate
 * executions, using inDuration when switching in and outDuration when switching back. With
 * autoTimer above zero, a coroutine returns the camera to the player later. When
 * autoSwicthWithPlayer is false, every execution targets target again, because the first line
 * clears mustTargetPlayer.
 */
using System.Collections;
using UnityEngine;

public class SetCameraTarget : Receiver
{
    public Transform target;
    public float inDuration = 1.0f;
    public float outDuration = 1.0f;
    public float autoTimer;
    public bool autoSwicthWithPlayer = true;

    bool mustTargetPlayer;
    Coroutine autoTimerCoroutine;

    protected override void Execute()
    {
        mustTargetPlayer &= autoSwicthWithPlayer;

        if (!mustTargetPlayer)
        {
            PlayerCamera.Instance.SetTarget(target, inDuration, target.GetComponent<Camera>());

            if (autoTimer > 0)
            {
                // The timer is restarted rather than stacked on top of a running one.
                if (autoTimerCoroutine != null) StopCoroutine(autoTimerCoroutine);
                autoTimerCoroutine = StartCoroutine(Coroutine_AutoTimer());
            }

            mustTargetPlayer = true;
        }
        else
        {
            PlayerCamera.Instance.TargetPlayerController(outDuration);
            mustTargetPlayer = false;
        }
    }

    private IEnumerator Coroutine_AutoTimer()
    {
        // For example, with inDuration 1 and autoTimer 3, the camera returns to the player 4 s
        // after the switch in.
        yield return new WaitForSeconds(inDuration + autoTimer);

        PlayerCamera.Instance.TargetPlayerController(outDuration);
        // The toggle is reset so that the next execution switches back to target.
        if (autoSwicthWithPlayer) mustTargetPlayer = false;
    }
}
