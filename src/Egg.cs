/*
 * Egg waits for the player to come within GD.EggData.DetectionRadius of its sprite centre. It then
 * shakes for GD.TrapDelay seconds with a rising-pitch sound and hatches into a spawned Fly. If its
 * ElectronicTrigger reports Destroyed first, Die runs instead, and both outcomes set hatched so
 * Update stops. The egg registers with Checkpoint in Start. At a checkpoint it sets NoReset once
 * it is destroyed or its fly is dead, so later GM.Reset calls keep that result.
 */
using UnityEngine;
using System.Collections;

public class Egg : GameActor, CheckpointListener
{
	bool hatched = false;
	bool destroyed = false;
	/// <summary>
	/// Set when the countdown coroutine begins, so Update does not start Coroutine_Hatch again on
	/// every frame while the player stays in range.
	/// </summary>
	bool mustHatch = false;
	
	Animator anim;
	AudioSource audioSource;
	
	Collider colliderComponent;
	
	ElectronicTrigger electroTrigger;
	SpriteRenderer spriteRender;
	
	Fly currentFly = null;
	
	override public void ResetActor()
	{
		// These two steps run before the NoReset check, so even an egg kept by a checkpoint loses
		// its pending countdown and its link to the spawned fly.
		StopAllCoroutines(); // stop coroutine Coroutine_Hatch
		
		currentFly = null;
		
		if(NoReset) return; // leave actives out (for rebels)
		
		hatched = false;
		destroyed = false;
		mustHatch = false;
		
		anim.Play("Stand");
		
		if(audioSource.isPlaying) audioSource.Stop();
	}
	private void Awake()
	{
		anim = GetComponent<Animator>();
		colliderComponent = GetComponent<Collider>();
		
		electroTrigger = GetComponent<ElectronicTrigger>();
		// Life and reward are pushed into the sibling trigger here, so the trigger must be on the
		// same GameObject.
		electroTrigger.Life = GD.EggData.Life;
		electroTrigger.CollectableCount = GD.FlyData.CollectableCount;
		
		spriteRender = GetComponent<SpriteRenderer>();
		
		audioSource = gameObject.AddComponent<AudioSource>();
	}
	protected override void Start()
	{
		base.Start();
		
		Checkpoint.Register(this);
	}
	void Update()
	{
		if(hatched) return;
		
		// Destruction is checked before proximity, so a destroyed egg dies even while its hatch
		// countdown is still running.
		if(electroTrigger.Destroyed)
			Die();
		else if(!mustHatch)
		{
			if(Vector3.Distance(spriteRender.bounds.center, PlayerController.Instance.BoxCenter) < GD.EggData.DetectionRadius)
				StartCoroutine("Coroutine_Hatch");
		}
	}
	public override int GetCollectableCount()
	{
		return GD.FlyData.CollectableCount;
	}
	
	#region appear/disappear
	public void Die()
	{
		audioSource.Stop();
		
		// The string overload is used because the coroutine was started by name, and only
		// name-started coroutines are stopped this way.
		StopCoroutine("Coroutine_Hatch");
		GD.FeedbackData.BulbExplode.Play(spriteRender.bounds.center, transform.parent, true, false);
		
		hatched = true;
		destroyed = true;
	}
	void Hatch()
	{
		audioSource.loop = false;
		hatched = true;
		colliderComponent.enabled = false;
		// The collider on the first child is switched off as well, so the hatched shell no longer
		// touches anything.
		transform.GetChild(0).GetComponent<Collider>().enabled = false;
		anim.Play("Hatch");
		
		GD.FeedbackData.BulbExplode.Play(colliderComponent.bounds.center, transform.parent, true, false);
		
		// SPAWN FLY
		currentFly = Instantiate(GD.CommonEnemyData.PrefabFly, transform.FindChild("SpawnPosition").position, Quaternion.identity) as Fly;
		
		currentFly.NoReset = true; // protect from Reset
		currentFly.StartAlerted = true;
		currentFly.isSpawned = true;
		
		
		// The fly joins the current reset group only when one exists; otherwise it is tracked by
		// nothing here except currentFly.
		if(GM.CurrentResetGroup) GM.CurrentResetGroup.AddActor(currentFly);

		electroTrigger.StopSmoke();
	}
	
	#region coroutines
	IEnumerator Coroutine_Hatch()
	{
		mustHatch = true;
		anim.Play("Shake");
		
		GD.SoundData.SoundEffect_Trap.Setup(audioSource, 0, true);
		
		float elapsedTime = 0f;
		while(elapsedTime < GD.TrapDelay)
		{
			elapsedTime += Time.deltaTime;
			// Mathf.Lerp clamps its last argument to 0..1, so overshooting TrapDelay on the last
			// frame keeps maxPitch. Example: halfway through the delay the pitch is midway between
			// minPitch and maxPitch.
			audioSource.pitch = Mathf.Lerp(GD.SoundData.SoundEffect_Trap.minPitch, GD.SoundData.SoundEffect_Trap.maxPitch, elapsedTime/GD.TrapDelay);
			yield return null;
		}

		Hatch();
	}
	#endregion
	#endregion
	
	#region trigger
	private void OnTriggerEnter(Collider c)
	{
		// Only the player's capsule counts, and never while the player is invincible.
		if(c == PlayerController.Instance.Capsule && !PlayerController.Instance.Invincible)
			electroTrigger.Finish();
	}
	#endregion
	
	#region checkpoint
	public void OnCheckpoint(Checkpoint checkpoint)
	{
		// A null or destroyed fly makes the Unity bool test false, so only a fly that is alive as
		// an object but in the Dead state counts.
		if(destroyed || (currentFly && currentFly.CurrentState == GameCharacter.State.Dead))
			NoReset = true;
	}
	protected override void OnSetNoReset()
	{
		// The trigger is marked too, so it keeps its finished state across resets along with the
		// egg.
		electroTrigger.NoReset = true;
	}
	#endregion
}
