/*
 * Keeps a fixed pool of trail renderers, created inactive on Start, and hands one out per Play
 * call with a colour and a jump animation. Coloured paint also switches on one shared particle
 * emitter. Each trail handed out starts its own coroutine, which parks the emitter at the trail,
 * stops emission and then deactivates the trail, putting it back in the pool. ResetActor cancels
 * those coroutines and hides every trail at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerTrail : GameActor
{
    /// <summary>
    /// Caps how many trails can show at once; once all twenty are active, Play returns null.
    /// </summary>
    const int PoolSize = 20;
    Dictionary<TrailRenderer, Animator> trailPool;
    
    ParticleSystem particleTrail;
    ParticleSystem.EmissionModule particleTrail_em;

    protected override void Start()
    {
        base.Start();
        trailPool = new Dictionary<TrailRenderer, Animator>(PoolSize);

        for (int i = 0; i < PoolSize; i++)
        {
            TrailRenderer trail = Instantiate<TrailRenderer>(PlayerController.Instance.CD.Trail);
            trail.gameObject.SetActive(false);
            trailPool.Add(trail, trail.GetComponent<Animator>());
        }

        particleTrail = transform.FindChild("PlayerParticleTrail").GetComponent<ParticleSystem>();
        particleTrail.gameObject.SetActive(true);
        particleTrail_em = particleTrail.emission;
    }
    public override void ResetActor()
    {
        StopAllCoroutines();
        particleTrail_em.enabled = false;
        foreach (Animator anim in trailPool.Values)
            anim.gameObject.SetActive(false);
    }

    public GameObject Play(PaintType p)
    {
        foreach (KeyValuePair<TrailRenderer,Animator> trail in trailPool)
        {
            // An active trail object counts as in use; the pool keeps no other bookkeeping.
            if (trail.Key.gameObject.activeInHierarchy)
                continue;
            trail.Key.gameObject.SetActive(true);
            var noPaint = p == PaintType.None;

            // Air trails (PaintType.None) use TrailAirColor and the smaller jump animation, while
            // painted ones take the paint colour.
            trail.Key.materials[0].color = noPaint ? PlayerController.Instance.CD.TrailAirColor : GD.GetPaintColor(p);
            trail.Value.Play(noPaint ? "JumpSmall" : "Jump");

            if (!noPaint)
            {
                particleTrail_em.enabled = true;
                particleTrail.startColor = GD.GetPaintColor(p);
            }
            StartCoroutine(CoroutineDeactivateTrail(trail.Key.gameObject));
            return trail.Key.gameObject;
        }
        return null;
    }
    IEnumerator CoroutineDeactivateTrail(GameObject obj)
    {
        // This reads the shared emitter flag, so an air trail played while paint emission is still
        // on also moves the emitter and turns emission off.
        if(particleTrail_em.enabled)
        {
            yield return new WaitForEndOfFrame();
            //Move particle trail emitter to last emission location
            particleTrail.transform.position = obj.transform.position;
            yield return new WaitForSeconds(.2f);
            particleTrail_em.enabled = false;
        }
        //Wait for it to rest by itself or/and the small particle effect to deactivate by itself
        yield return new WaitForSeconds(.8f);
        // Deactivating returns the trail to the pool: a painted trail comes back after about one
        // second, an air trail after 0.8 s.
        obj.SetActive(false);
    }
}
