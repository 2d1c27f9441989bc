/*
 * Switches a hazard's particles and child tweens on and off depending on how close the player is.
 * OnEnable caches the first child carrying a HOTweenComponent and starts one polling coroutine.
 * Every 0.2–0.5 s that coroutine compares the squared distance to the player against a threshold.
 * Inside it, the particles show and the child's tweens play; outside it, they are hidden and
 * paused. Start adds an AudioSource and hands it to the looping sound setup.
 */
using UnityEngine;
using System.Collections;

public class Buzzsaw : MonoBehaviour
{
    public ParticleSystem particles;

    private AudioSource audioSource;
    private HOTweenComponent childTweener;

    bool DEBUG_UPDATE_ENABLED = true;

    private Coroutine rt;

    /// <summary>
    /// Squared so the check can use sqrMagnitude without a square root: 200 * 200 = 40000.
    /// </summary>
    private static float BUZZSAW_SQR_DISTANCE_ACTIVATION = 40000;//DISTANCE 200

    private void OnEnable()
    {
        foreach (Transform child in this.transform)
        {
            HOTweenComponent c = child.gameObject.GetComponent<HOTweenComponent>();
            if (c != null)
            {
                childTweener = c;
                break;
            }
        }

        // Stopping any earlier instance keeps repeated enables from leaving two polling loops
        // running.
        if (rt != null)
        {
            StopCoroutine(rt);
            rt = null;
        }
        rt = StartCoroutine(OptimizedDistanceActivation());
    }

    private void OnDisable()
    {
        rt = null;
        StopAllCoroutines();
    }

    IEnumerator OptimizedDistanceActivation()
    {

        // The listed scenes use a shorter 80-unit radius (80 * 80 = 6400) instead of 200.
        float CUSTOM_ACTIVATION_UPDATE_DISTANCE = BUZZSAW_SQR_DISTANCE_ACTIVATION;
        //FORCE SCENE COZ I DONT WANNA REBAKE ALL
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "A_Boss" ||
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B_Boss" ||
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C_Boss" ||
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "A3" ||
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C3" ||
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C4" ||
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C7")
        {
            CUSTOM_ACTIVATION_UPDATE_DISTANCE = 80 * 80; //DISTANCE 80
        }
        while (true)
        {

            // With no player instance the else branch runs, so everything is hidden and paused.
            if (PlayerController.Instance != null && (this.transform.position - PlayerController.Instance.transform.position).sqrMagnitude < CUSTOM_ACTIVATION_UPDATE_DISTANCE)
            {
                DEBUG_UPDATE_ENABLED = true;
                particles.gameObject.SetActive(true);


                if (childTweener != null && childTweener.generatedTweeners != null)
                {
                    foreach (var t in childTweener.generatedTweeners)
                        t.Play();
                }
            }
            else
            {
                DEBUG_UPDATE_ENABLED = false;
                particles.gameObject.SetActive(false);

                if (childTweener != null && childTweener.generatedTweeners != null)
                {
                    foreach (var t in childTweener.generatedTweeners)
                        t.Pause();
                }
            }
            // The random interval spreads the checks of many buzzsaws over different frames.
            yield return new WaitForSeconds(Random.Range(.2f,.5f) );
        }
    }

    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        GameData.Instance.SoundData.BuzzsawLoop.ForceSetup(audioSource, -1);
        // The coroutine's first check already ran in OnEnable, before Start, so this turns the
        // particles on until the next check.
        particles.gameObject.SetActive(true);
 
     }
}
