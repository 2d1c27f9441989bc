/*
 * Like PaintSpawner, but each reset runs the base reset only after the current frame ends.
 */
using UnityEngine;
using System.Collections;

public class PaintSpawnerMobile : PaintSpawner
{
    public override void ResetActor()
    {
        StartCoroutine(CoroutineReset());
    }

    IEnumerator CoroutineReset()
    {
        yield return new WaitForEndOfFrame();

        base.ResetActor();
    }
}
