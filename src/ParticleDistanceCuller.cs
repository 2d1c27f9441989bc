/*
 * Plays or pauses the ParticleSystem on the same object by squared distance to the player, polling
 * in a coroutine instead of every frame. Awake picks the activation threshold and destroys a
 * second culler found on the same object. OnEnable and ResetElement restart the polling coroutine,
 * and OnDisable stops it. Other code can override the threshold or the polling interval, or enable
 * a longer interval for far objects.
 */
using UnityEngine;
using System.Collections;

public class ParticleDistanceCuller : MonoBehaviour
{


    private ParticleSystem ps;

    /// <summary>
    /// Compared with sqrMagnitude, so 40000 means 200 world units.
    /// </summary>
    static float PARTICLE_DISTANCE_ACTIVATION = 40000;

    private float CUSTOM_PARTICLE_DISTANCE_ACT;
    private float Dt = 0.5f;
    private bool isDoubleDtEnabled = false;
    private bool CUSTOM_DISTANCE_SET = false;
    private float CustomDistance = 0f;

    private Coroutine rt;

    public bool isPlaying = false;

    void Awake()
    {
        //Reset to default distance
        CUSTOM_PARTICLE_DISTANCE_ACT = PARTICLE_DISTANCE_ACTIVATION;

        //If the scene is boss scene, lower the distance
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "A_Boss" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B_Boss" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C_Boss" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "A3" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C4" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name=="C3" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name=="C7")
        {
            // 6400 squared is 80 world units.
            CUSTOM_PARTICLE_DISTANCE_ACT = 6400;
        }
        

        //if the game object holds more than one culler component, we delete the second one
        if (this.GetComponents<ParticleDistanceCuller>().Length > 1)
        {
            // Only the component at index 1 is destroyed, so with three cullers the third one
            // remains.
            Destroy(this.GetComponents<ParticleDistanceCuller>()[1]);

        }
    }

    void OnEnable()
    {
        if (ps == null)
        {
            ps = GetComponent<ParticleSystem>();
        }

        if (ps != null)
        {
            if (rt != null)
            {
                StopCoroutine(rt);
                rt = null;
            }
            rt = StartCoroutine(OptimizedDistanceActivation());
        }
    }

    public void ResetElement()
    {
        if (rt != null)
        {
            StopCoroutine(rt);
            rt = null;
        }
        if (ps != null)
        {
            rt = StartCoroutine(OptimizedDistanceActivation());
        }
    }

    public void SetCustomDelta(float delta)
    {
        Dt = delta;
    }

    public void EnableDoubleDtDistanceMode()
    {
        isDoubleDtEnabled = true;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void SetCustomDistance(float dist)
    {
        CUSTOM_DISTANCE_SET = true;
        CustomDistance = dist;
    }

    IEnumerator OptimizedDistanceActivation()
    {
        // Starting from the system's real state means an already playing system isn't told to Play
        // again on the first pass.
        isPlaying = ps.isPlaying;
        while (ps != null)
        {
            // With no player, 9999999 lies far beyond the default thresholds, so the system gets
            // paused.
            float magDistance = (PlayerController.Instance != null) ? (transform.position - PlayerController.Instance.transform.position).sqrMagnitude : 9999999f;
            if (CUSTOM_DISTANCE_SET)
            {
                // The custom value is reapplied on each pass, so SetCustomDistance takes effect at
                // the next poll.
                CUSTOM_PARTICLE_DISTANCE_ACT = CustomDistance;
            }
            // Between the threshold and twice its value nothing changes: with 40000 the system
            // plays inside 200 units but pauses only past about 283 units, the square root of
            // 80000.
            if (magDistance < CUSTOM_PARTICLE_DISTANCE_ACT)
            {
                if (!isPlaying)
                {
                    ps.Play();
                    isPlaying = true;
                }
            }
            else if (magDistance > CUSTOM_PARTICLE_DISTANCE_ACT * 2 && isPlaying)
            {
                ps.Pause();
                isPlaying = false;
            }
            // This test uses the default constant, not the custom threshold: beyond 320000
            // squared, about 566 units, the wait becomes four intervals, which is 2 s at the
            // default 0.5.
            if (isDoubleDtEnabled && magDistance > PARTICLE_DISTANCE_ACTIVATION * 8)
            {
                yield return new WaitForSeconds(this.Dt * 4);
            }
            else
            {
                yield return new WaitForSeconds(this.Dt);
            }
        }
    }
    
}
