/*
 * Stacks up to ten simultaneous HOTween shakes on the camera. Start builds a chain of ten nested
 * empty transforms and reparents this object under the deepest one, so each slot's local offset
 * adds to the camera's position. Shake uses the first free slot, and when all ten are busy the
 * request is dropped. ResetActor kills running shakes and zeroes every slot. Unless the reset
 * happens at an ArenaVortex, it then queues a checkpoint shake two frames later.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Object = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;

public class CameraShaker : GameActor
{
    const int slotCount = 10;

    public struct ShakeSlot
    {
        public Tweener tweener;
        public Transform transform;

        /// <summary>
        /// A slot is free if it has never shaken or if its tweener has been destroyed; shakes are
        /// set to auto-kill when they complete.
        /// </summary>
        public bool Available { get { return tweener == null || tweener.destroyed; } }
    }

    private List<ShakeSlot> shakeSlots;

    /// <summary>
    /// Depends on Start having built shakeSlots, because the list is created there.
    /// </summary>
    public override void ResetActor()
    {
        ShakeSlot s;

        for (int i = 0; i < slotCount; ++i)
        {
            s = shakeSlots[i];

            if (!s.Available)
            {
                s.tweener.Kill();
                s.tweener = null;
            }

            s.transform.localPosition = Vector3.zero;
            // ShakeSlot is a struct, so the modified copy must be written back into the list.
            shakeSlots[i] = s;
        }

        if (ArenaVortex.ResetAtVortex)
            return;

        StartCoroutine(CoroutineRespawnShake());
    }

    IEnumerator CoroutineRespawnShake()
    {
        // The respawn shake starts two end-of-frame waits after the reset and goes through
        // PlayerCamera.Instance.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        PlayerCamera.Instance.Shake(GameActor.GD.CheckpointData.ShakeCamParameters);
    }

    protected override void Start()
    {
        base.Start();

        shakeSlots = new List<ShakeSlot>(slotCount);
        for (int i = 0; i < slotCount; ++i)
        {
            shakeSlots.Add(new ShakeSlot() { tweener = null, transform = new GameObject("CamShaker" + i).transform });
            if (i > 0)
                shakeSlots[i].transform.parent = shakeSlots[i-1].transform;
        }

        // The camera ends up under the deepest slot, so all ten offsets apply to it.
        transform.parent = shakeSlots[slotCount-1].transform;
    }

    public void Shake(ShakeCameraParams shakeParams)
    {
        ShakeSlot s;
        for (int i = 0; i < slotCount; ++i)
        {
            s = shakeSlots[i];

            if (s.Available)
            {
                s.transform.localPosition = Vector3.zero;
                // The shake is vertical and scales with distance: the negated local z times
                // DistanceMultiplier. For example, z=-10 with multiplier 0.1 gives a shake of 1
                // unit.
                TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0f, -transform.localPosition.z * shakeParams.DistanceMultiplier, 0f), true).UpdateType(UpdateType.Update);
                s.tweener = HOTween.Shake(s.transform, shakeParams.Duration, parms, shakeParams.Amplitude, shakeParams.Period);
                s.tweener.autoKillOnComplete = true;
                shakeSlots[i] = s;
                return;
            }
        }
    }
}
