/*
 * Preallocates inactive FeedbackObjects for each feedback listed in GameData's FeedbackData, hands
 * out inactive ones on request, and uses coroutines to end each played feedback. Feedback.Play
 * calls IsPooled, then either takes a slot through GetFeedbackObject or instantiates a new object.
 * Both paths call AddInstance, which schedules deactivation for pooled objects and destruction for
 * tracked non-pooled ones. ResetFeedbacks cancels every pending timer, destroys all tracked
 * instances and returns every pooled object to an inactive, unparented state. A slot counts as
 * free whenever its GameObject is not active in the hierarchy, so an object parented under an
 * inactive object is also handed out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeedbackPooler : MonoBehaviour
{
    public const string FeedbackTag = "Feedback";
    /// <summary>
    /// Set in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static FeedbackPooler Instance;
    
    /// <summary>
    /// Pools are keyed by the Feedback asset reference.
    /// </summary>
    Dictionary<Feedback, FeedbackObject[]> feedbackPools;
    /// <summary>
    /// Only non-pooled instances are tracked here, so that ResetFeedbacks can destroy them.
    /// </summary>
    List<FeedbackObject> InstantiatedFeedbacks = new List<FeedbackObject>();

    void Start()
    {
        Instance = this;
        InitializePool();
    }
    
    void InitializePool()
    {
        feedbackPools = new Dictionary<Feedback, FeedbackObject[]>(GameData.Instance.FeedbackData.pooledFeedbacks.Length);
        FeedbackObject instance;
        FeedbackObject[] pool;

        foreach (FeedbackData.FeedbackPool poolInfo in GameData.Instance.FeedbackData.pooledFeedbacks)
        {
            pool = new FeedbackObject[poolInfo.capacity];

            for (int i = 0; i < pool.Length; i++)
            {
                instance = null;

                // init particles
                if (poolInfo.feedback.particles)
                {
                    // Caches the prefab's ParticleSystem, whose startColor PlayFromPool copies
                    // when an object is reused.
                    poolInfo.feedback.AssignSourceParticles();
                    instance = ((GameObject)Instantiate(poolInfo.feedback.particles, Vector3.zero, poolInfo.feedback.particles.transform.rotation)).AddComponent<FeedbackObject>();
                    instance.name = "fb_" + poolInfo.feedback.name;
                    instance.transform.localScale = poolInfo.feedback.particles.transform.localScale;
                    // The child systems are captured once here, and PlayFromPool iterates only
                    // this array.
                    instance.particleSystems = instance.GetComponentsInChildren<ParticleSystem>();
                }

                // init audio
                if (poolInfo.feedback.soundEffect)
                {
                    // create main object if there wasn't any particle to create the object
                    if (!instance)
                    {
                        instance = new GameObject("fb_" + poolInfo.feedback.name).AddComponent<FeedbackObject>();
                        instance.transform.position = Vector3.zero;
                        // An empty array makes PlayFromPool's particle loop run zero times for a
                        // sound-only feedback.
                        instance.particleSystems = new ParticleSystem[] {};
                    }

                    instance.audioSource = instance.gameObject.AddComponent<AudioSource>();
                }

                // Each pooled feedback needs particles or a sound effect, because with neither,
                // instance is still null at this point.
                instance.tag = FeedbackTag;
                // An inactive object is what GetFeedbackObject treats as free.
                instance.gameObject.SetActive(false);
                pool[i] = instance;
            }

            // Adding a feedback that is already in the dictionary throws an ArgumentException.
            feedbackPools.Add(poolInfo.feedback, pool);
        }
    }

    public bool IsPooled(Feedback f)
    {
        return feedbackPools.ContainsKey(f);
    }
    
    public FeedbackObject GetFeedbackObject(Feedback f)
    {
        // The indexer throws KeyNotFoundException for a feedback that is not pooled, so callers
        // check IsPooled first, as Feedback.Play does.
        FeedbackObject[] pool = feedbackPools[f];

        // try and find available object
        for (int i = 0; i < pool.Length; i++)
        {
            // A linear scan that returns the lowest-index free object.
            if (!pool[i].gameObject.activeInHierarchy)
                return pool[i];
        }

        // no available object, returning null
        return null;
    }

    /// <summary>
    /// A pooled object with autoDestroy is deactivated after lifeTime, and a pooled object without
    /// it is left alone. A non-pooled object is always tracked and is destroyed after lifeTime only
    /// with autoDestroy.
    /// </summary>
    public void AddInstance(FeedbackObject obj, bool pooled, bool autoDestroy, float lifeTime = 0)
    {
        if (pooled)
        {
            if (autoDestroy)
                StartCoroutine(CoroutineDeactivetPooledFeedback(obj, lifeTime));
        }
        else
        {
            InstantiatedFeedbacks.Add(obj);
            if (autoDestroy)
                StartCoroutine(CoroutineDestroyFeedback(obj, lifeTime));
        }
    }

    /// <summary>
    /// deactivate or destroy depending on the "pooled" parameter
    /// </summary>
    public void RemoveInstance(FeedbackObject obj, bool pooled)
    {
        if (pooled)
            obj.gameObject.SetActive(false);
        else
        {
            Destroy(obj.gameObject);
            // The object is also dropped from tracking, so ResetFeedbacks does not destroy it a
            // second time.
            InstantiatedFeedbacks.Remove(obj);
        }
    }

    IEnumerator CoroutineDeactivetPooledFeedback(FeedbackObject obj, float lifeTime)
    {
        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the pending ends do not
        // arrive.
        yield return new WaitForSeconds(lifeTime);

        RemoveInstance(obj, true);
    }

    IEnumerator CoroutineDestroyFeedback(FeedbackObject obj, float lifeTime)
    {
        yield return new WaitForSeconds(lifeTime);

        RemoveInstance(obj, false);
    }

    public void ResetFeedbacks()
    {
        // Every pending timer is stopped first, so none fires later on an object that is destroyed
        // or deactivated here.
        StopAllCoroutines();
        foreach (FeedbackObject obj in InstantiatedFeedbacks)
        {
            Destroy(obj.gameObject);
        }
        InstantiatedFeedbacks.Clear();

        foreach (FeedbackObject[] pool in feedbackPools.Values)
        {
            foreach (FeedbackObject obj in pool)
            {
                // Unparenting means that destroying a former parent no longer takes the pooled
                // object with it.
                obj.transform.parent = null;
                obj.gameObject.SetActive(false);
            }
        }
    }
}
