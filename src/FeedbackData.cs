/*
 * Defines Feedback, an asset pairing an optional particle prefab with an optional sound effect,
 * and FeedbackData, which lists the pooled feedbacks with their capacities and holds named
 * feedback references. Play checks FeedbackPooler.Instance: a pooled feedback reuses a
 * preallocated FeedbackObject through PlayFromPool, while any other feedback instantiates a fresh
 * object. Both paths drop particles when the position's sphere is off screen and skip the sound
 * when its cull test fails. Each then hands the object to the pooler with a lifetime equal to the
 * longest particle or sound duration plus 0.1 s, after which the object is deactivated or
 * destroyed. FeedbackPooler's Start must have run first, because that is where Instance is set.
 */
using System;
using UnityEngine;

public class Feedback : ScriptableObject
{
    public GameObject particles;
    public SoundEffect soundEffect;

    /// <summary>
    /// Range(0, 1) on an int restricts the Inspector to 0 or 1, and the value is cast to short
    /// whenever it is passed to the sound effect.
    /// </summary>
    [Range(0, 1)]
    public int soundChannel;

    /// <summary>
    /// A negative radius skips the on-screen test, so the particles always play; a zero or positive
    /// radius is checked with GameManager.Instance.IsSphereOnScreen.
    /// </summary>
    public float cullingTestRadius = 4;

    /// <summary>
    /// The ParticleSystem on the particles prefab root. PlayFromPool reads its startColor, so it
    /// must be assigned before pooled playback; FeedbackPooler.InitializePool does this for every
    /// pooled feedback that has particles.
    /// </summary>
    public ParticleSystem sourceParticles { get; private set; }

    private static Vector3 scaleOne = Vector3.one;

    public void AssignSourceParticles()
    {
        // The lookup runs only once, and later calls keep the cached component. It requires
        // particles to be set.
        if (!sourceParticles)
            sourceParticles = particles.GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Returns null when nothing plays: either the pool has no free object, or the particles are
    /// absent or culled and the sound is absent or culled too.
    /// </summary>
    public FeedbackObject Play(Vector3 position, Transform parent = null, bool autoDestroy = true, bool copyParentRotation = false)
    {
        // Pooled?
        if (FeedbackPooler.Instance.IsPooled(this))
        {
            return PlayFromPool(position, parent, autoDestroy, copyParentRotation);
        }
        // not Pooled
        else
        {
            FeedbackObject feedbackObject = null;
            AudioSource audioSource = null;
            float soundLength = 0;
            float particleSystemMaxLifetime = 0;

            // Initialize Prefab (audio or particles or both)
            if (particles)
            {
                if (cullingTestRadius < 0 || GameManager.Instance.IsSphereOnScreen(position, cullingTestRadius))
                {
                    // The cast is needed because this Instantiate overload returns Object.
                    // Position, parent and then localScale are set in that order, so the prefab's
                    // scale is kept as a local value under the new parent.
                    feedbackObject = ((GameObject)Instantiate(particles, position, particles.transform.rotation)).AddComponent<FeedbackObject>();
                    feedbackObject.name = "fb_" + feedbackObject.name;
                    // A non-null parent is required whenever copyParentRotation is true.
                    if (copyParentRotation)
                        feedbackObject.transform.rotation = parent.rotation;

                    feedbackObject.transform.position = position;
                    feedbackObject.transform.parent = parent;
                    feedbackObject.transform.localScale = particles.transform.localScale;

                    ParticleSystem[] particleSystems = feedbackObject.GetComponentsInChildren<ParticleSystem>();
                    float tempMaxLifetime;
                    foreach (ParticleSystem ps in particleSystems)
                    {
                        // The lifetime estimate is duration plus startLifetime, and the maximum is
                        // taken over every child system. For example, a system with duration 1 and
                        // startLifetime 0.5 gives 1.5.
                        tempMaxLifetime = ps.duration + ps.startLifetime;
                        if (tempMaxLifetime > particleSystemMaxLifetime)
                            particleSystemMaxLifetime = tempMaxLifetime;
                    }
                }
            }

            // Try play sound
            if (soundEffect && !soundEffect.CullTest(position, (short)soundChannel))
            {
                // If the particles were absent or culled, an empty carrier object is created only
                // to host the AudioSource.
                if (!feedbackObject)
                {
                    feedbackObject = new GameObject("fb_" + name).AddComponent<FeedbackObject>();
                    if (copyParentRotation)
                        feedbackObject.transform.rotation = parent.rotation;

                    feedbackObject.transform.position = position;
                    feedbackObject.transform.parent = parent;
                }

                audioSource = feedbackObject.gameObject.AddComponent<AudioSource>();
                soundEffect.Setup(audioSource, (short)soundChannel, false);
                // Playing time scales inversely with the absolute pitch: a 2 s clip lasts 4 s at
                // pitch 0.5, and still 2 s at pitch -1.
                soundLength = audioSource.clip.length * (1 / Mathf.Abs(audioSource.pitch));
            }

            if (!feedbackObject)
                return null;

            // For example, a 1.5 s particle lifetime and a 1.2 s sound give destruction after 1.6
            // s. Without autoDestroy, the object is only tracked until ResetFeedbacks or
            // RemoveInstance removes it.
            if (autoDestroy)
                FeedbackPooler.Instance.AddInstance(feedbackObject, false, true, Mathf.Max(soundLength, particleSystemMaxLifetime) + 0.1f);
            else
                FeedbackPooler.Instance.AddInstance(feedbackObject, false, false, 0);

            return feedbackObject;
        }
    }

    /// <summary>
    /// Takes the first inactive pooled object and returns null when every object is active, so
    /// plays beyond the pool's capacity do nothing.
    /// </summary>
    public FeedbackObject PlayFromPool(Vector3 position, Transform parent, bool autoDestroy = true, bool copyParentRotation = false)
    {
        // Get available object
        FeedbackObject feedbackObject = FeedbackPooler.Instance.GetFeedbackObject(this);

        if (!feedbackObject) return null;

        float soundLength = 0;
        float particleSystemMaxLifetime = 0;

        // Initialize object
        if (copyParentRotation)
            feedbackObject.transform.rotation = parent.rotation;
        else if (particles)
            feedbackObject.transform.rotation = particles.transform.rotation;

        feedbackObject.transform.localScale = scaleOne;

        feedbackObject.transform.position = position;
        feedbackObject.transform.parent = parent;
        // Activating the object marks it as taken, because GetFeedbackObject hands out only
        // inactive objects.
        feedbackObject.gameObject.SetActive(true);

        // Culling test
        float tempMaxLifetime;
        // An off-screen object is still activated and returned, but its particles are cleared and
        // stopped, and only its sound may play.
        bool onScreen = cullingTestRadius < 0 || GameManager.Instance.IsSphereOnScreen(position, cullingTestRadius);

        foreach (ParticleSystem particle in feedbackObject.particleSystems)
        {
            // reset particle system
            particle.Clear();
            if (onScreen)
            {
                // set particle system start color according to the object start color
                // this is to prevent some colored obj to gain the particle color of whatever colored object played it last
                if (particle.gameObject == feedbackObject.gameObject)
                    particle.startColor = sourceParticles.startColor;

                // play particle system
                particle.Play();

                // set later deactivation
                tempMaxLifetime = particle.duration + particle.startLifetime;
                if (tempMaxLifetime > particleSystemMaxLifetime)
                    particleSystemMaxLifetime = tempMaxLifetime;
            }
            else
            {
                particle.Stop();
            }
        }

        // An AudioSource exists only if the feedback had a sound effect when the pool was built.
        if (feedbackObject.audioSource)
        {
            if (!soundEffect.CullTest(position, (short)soundChannel))
            {
                // The clip is rewound to its start before it is reconfigured and played again.
                feedbackObject.audioSource.time = 0;
                soundEffect.Setup(feedbackObject.audioSource, (short)soundChannel, false);
                soundLength = feedbackObject.audioSource.clip.length * (1 / Mathf.Abs(feedbackObject.audioSource.pitch));
                feedbackObject.audioSource.Play();
            }
            else
            {
                feedbackObject.audioSource.Stop();
            }
        }

        // A pooled object is deactivated after its lifetime, never destroyed. Without autoDestroy
        // it stays active and keeps its slot until ResetFeedbacks or RemoveInstance(obj, true)
        // frees it.
        if (autoDestroy)
            FeedbackPooler.Instance.AddInstance(feedbackObject, true, true, Mathf.Max(soundLength, particleSystemMaxLifetime) + 0.1f);
        else
            FeedbackPooler.Instance.AddInstance(feedbackObject, true, false, 0);

        return feedbackObject;
    }
}

public class FeedbackData : ScriptableObject
{
    /// <summary>
    /// Describes one pool. FeedbackPooler creates capacity inactive objects for this feedback at
    /// startup. A capacity of 0 still counts as pooled, so every play of that feedback returns
    /// null, and listing the same feedback twice makes Dictionary.Add throw.
    /// </summary>
    [Serializable]
    public struct FeedbackPool
    {
        public Feedback feedback;
        public int capacity;
    }

    public FeedbackPool[] pooledFeedbacks;

    #region Feedbacks
    /// <summary>
    /// Any of these feedbacks goes through the pool only if it also appears in pooledFeedbacks.
    /// </summary>
    public Feedback PaintImpact;
    public Feedback PaintImpactAntiwater;
    public Feedback PaintImpactCancel;
    public Feedback PaintImpactFromPlayer;
    public Feedback PaintImpactThin;
    public Feedback AntiwaterSplash;
    public Feedback AntiwaterSplash_Big;
    public Feedback AntiwaterSplash_BigNoSound;
    public Feedback AntiwaterSplash_Small;
    public Feedback AntiwaterSplash_Tiny;
    public Feedback PlayerLand;
	public Feedback PlayerJump_NoPaint;
    public Feedback PlayerJump_FromPaint;
    public Feedback PlayerLand_Metal;
    public Feedback PlayerLand_Paint;
    public Feedback PlayerLand_Cancel;
    public Feedback PlayerFootStep;
    public Feedback PlayerFootStep_Metal;
    public Feedback PlayerFootStep_Paint;
    public Feedback PlayerFootStep_NoPaint;
    public Feedback PlayerPaddle;
    public Feedback PlayerGunShot;
    public Feedback PlayerRespawn;
    public Feedback BulbExplode;
    public Feedback EggHatch;
    public Feedback LaserBreak;
    public Feedback LaserSmoke;
    public Feedback RobotHit;
    public Feedback BubonHit;
    /// <summary>
    /// A plain GameObject rather than a Feedback, so Feedback.Play cannot play it.
    /// </summary>
    public GameObject RewardActivation;
    public Feedback BossBubonExplode;
    public Feedback PlatformArrival;
    #endregion
    
}
