/*
 * Holds a spawned feedback's particle systems and optional AudioSource; GetParticleSystem returns
 * null when the array is null or the index is past its end.
 */
using UnityEngine;

public class FeedbackObject : MonoBehaviour
{
    public ParticleSystem[] particleSystems;
    public AudioSource audioSource;

    public ParticleSystem GetParticleSystem(int index = 0)
    {
        return particleSystems != null && particleSystems.Length > index ? particleSystems[index] : null;
    }
}
