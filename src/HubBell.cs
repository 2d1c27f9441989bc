/*
 * Hub bell: anything entering its trigger makes the secretaire react and plays the Ding animation.
 * Check_28 runs, and the timer restarts, only when the bell sound's Setup returns true and more
 * than half a second has passed since the last counted ring.
 */
using UnityEngine;

public class HubBell : GameActor
{
    public HubSecretaire secretaire;

    private Animator animator;
    private AudioSource audioSource;
    private float elapsedTime;

    public override void ResetActor()
    {
    }

    protected override void Start()
    {
        base.Start();

        audioSource = gameObject.AddComponent<AudioSource>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;
    }

    void OnTriggerEnter(Collider col)
    {
        secretaire.OnGenericTriggerEnter();

        if (GD.SoundData.HubBell.Setup(audioSource ,0,true) && elapsedTime > 0.5f)
        {
            GameAchievements.Instance.Check_28();
            elapsedTime = 0;
        }

        animator.Play("Ding");
    }
}
