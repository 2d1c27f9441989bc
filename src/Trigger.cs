/*
 * The base class for triggers that fan out to the GameObjects in toTrigger. A valid collider
 * entry, an animation event or a call from another trigger makes it call OnGenericTriggerEnter on
 * every GameActor of each client and play the client's first HOTween tweener, either at once or
 * after delay seconds. Subclasses choose which colliders count by overriding IsColliderValid,
 * which rejects every collider by default. ResetActor rewinds or fast-forwards the clients'
 * tweeners depending on NoReset and on whether a checkpoint was passed. triggerOnce and onlyOnce
 * set the alreadyTriggered latch, and only onlyOnce keeps it through a reset without NoReset.
 */
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class Trigger : GameActor, CheckpointListener
{
    public float delay;
	public bool triggerOnce;
	public bool onlyOnce;

	public GameObject[] toTrigger;

    public Collider Collider { get { return colliderComponent; } }
    /// <summary>
    /// Null when the collider is not a BoxCollider.
    /// </summary>
    public BoxCollider Box { get { return colliderComponent as BoxCollider; } }

	protected bool alreadyTriggered;
    protected Collider colliderComponent;

    protected bool checkpointPassed;

    protected bool initialized = true;
    protected bool firstInitialisation = true;

	protected virtual void Awake()
	{
        colliderComponent = GetComponent<Collider>();

        InitClients();
	}

    protected IEnumerator Coroutine_Initialize()
    {
        // Waits until the end of the second frame before marking the trigger as initialized.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        initialized = true;
    }

	public override void ResetActor()
	{
        // Stops any pending delayed notification, so it cannot fire after the reset.
        StopAllCoroutines();

        if (!NoReset)
        {
            InitClients();

            if (!onlyOnce)
                alreadyTriggered = false;
        }

		for (int i = 0; i < toTrigger.Length; i++)
		{
            HOTweenComponent tweenComponent = toTrigger[i].GetComponent<HOTweenComponent>();
            if (tweenComponent)
			{
				foreach (Tweener tweener in tweenComponent.generatedTweeners)
				{
					// Under NoReset, or once a checkpoint has been passed after this trigger
					// fired, the clients' tweens are put in their end state: a looping tween
					// (loops < 0) keeps playing from one duration in, and a finite tween jumps to
					// fullDuration and is disabled. Otherwise each tween is rewound and paused,
					// ready for the next trigger.
					if(NoReset || checkpointPassed)
                    {
                        if (tweener.loops < 0)
                        {
                            tweener.GoToAndPlay(tweener.duration);
                        }
                        else
                        {
                            tweener.GoTo(tweener.fullDuration);
                            tweener.enabled = false;
                        }
                    }
                    else
                    {
                        tweener.Restart();
                        tweener.Pause();
                    }
				}
			}
		}
	}

	protected virtual void InitClients()
	{
		for (int i = 0; i < toTrigger.Length; i++)
            InitClient(i);
	}

    protected virtual void InitClient(int clientIndex)
	{
		GameActor[] gAs = toTrigger[clientIndex].GetComponents<GameActor>();
		foreach (GameActor gA in gAs)
			gA.OnGenericTriggerInit(this);
	}

	protected override void Start()
	{
        base.Start();

		Checkpoint.Register(this);

		foreach (GameObject obj in toTrigger)
			if (obj && obj.GetComponent<HOTweenComponent>())
				obj.GetComponent<HOTweenComponent>().generatedTweeners[0].Pause();

        FirstInitialisation();
    }

	protected virtual void FirstInitialisation()
    {
        firstInitialisation = false;
    }

	protected virtual void OnTriggerEnter(Collider col)
	{
        if (IsColliderValid(col))
		{
			// OnTriggerEnter never sets alreadyTriggered itself. The latch is set in
			// RawNotifyClients only after the clients are notified, so each entry during a pending
			// delay starts its own coroutine.
			if (alreadyTriggered) return;

            // A delay of exactly 0 notifies within the same physics callback; any other value goes
            // through the coroutine.
            if (delay == 0)
                NotifyClients();
			else
				StartCoroutine(DelayedTriggerCoroutine());
		}
	}

	protected virtual bool IsColliderValid(Collider col) { return false; }
	/// <summary>
	/// Subclasses may override NotifyClients, and RawNotifyClients performs the base notification.
	/// </summary>
	protected virtual void NotifyClients() { RawNotifyClients(); }

	protected virtual IEnumerator DelayedTriggerCoroutine()
	{
		yield return new WaitForSeconds(delay);

		NotifyClients();
	}

	protected void RawNotifyClients()
	{
		for (int i = 0; i < toTrigger.Length; i++)
            NotifyClient(i);

		// With both flags false the latch stays off, so the trigger fires on every entry.
		alreadyTriggered = triggerOnce | onlyOnce;
	}

	protected virtual void NotifyClient(int clientIndex)
	{
		GameActor[] gAs = toTrigger[clientIndex].GetComponents<GameActor>();
		foreach (GameActor gA in gAs)
			gA.OnGenericTriggerEnter();

		HOTweenComponent tweenComponent = toTrigger[clientIndex].GetComponent<HOTweenComponent>();
		if (tweenComponent)
			tweenComponent.generatedTweeners[0].Play();
	}

	protected virtual void DrawIcon() { }

	protected override void OnSetNoReset()
	{
		foreach (GameObject obj in toTrigger)
		{
            GameActor[] gAs = obj.GetComponents<GameActor>();
            foreach (GameActor gA in gAs)
				gA.NoReset = NoReset;

			// Looks up the first AutoAntiwaterFX on the object or its children.
			AutoAntiwaterFX aFX = obj.GetComponentInChildren<AutoAntiwaterFX>();
			if (aFX)
                aFX.NoReset = NoReset;
		}
	}

	// called by animation event
	public void TriggerByAnimationEvent()
    {
		OnGenericTriggerEnter();
    }

    // called by other trigger
	public override void OnGenericTriggerEnter() 
    {
		if (alreadyTriggered) return;

        if (delay == 0)
            NotifyClients();
        else
			StartCoroutine(DelayedTriggerCoroutine());

		// Unlike OnTriggerEnter, this latches immediately, so a second call made before a delayed
		// notification fires is ignored.
		alreadyTriggered = triggerOnce | onlyOnce;
    }

    public virtual void OnCheckpoint(Checkpoint checkpoint)
    {
        // checkpointPassed is set only if the trigger has already fired, and it is never cleared
        // here, so every later reset fast-forwards the clients' tweens.
        if (alreadyTriggered)
            checkpointPassed = true;
    }
}
