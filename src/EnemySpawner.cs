/*
 * Spawns the enemies listed in enemies, one per run of Coroutine_Spawn, and each run starts the
 * next. Turning EnableEmission on marks the spawner alerted for arena music and starts the chain;
 * turning it off stops spawning and closes the door. Each spawned Sentinel gets this spawner as
 * ParentSpawner, and RemoveEnemy lowers the counts. When a non-infinite spawner has spawned every
 * set and has no active enemies left, Finish fires the trigger and later plays the finished
 * effects. The static TotalEnemies is shared by all spawners and is checked against each spawner's
 * maxTotal before spawning.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One entry describes one spawned enemy; its wait flags can hold the spawn back until other
/// enemies are cleared or another spawner has progressed.
/// </summary>
[System.Serializable]
public class EnemySet
{
	public bool waitForClean = false;
	public bool waitForTotalClean = false;
	public EnemySpawner waitForSpawner_Ref;
	/// <summary>
	/// The spawn waits until the referenced spawner's currentIndex is at least this value.
	/// </summary>
	public int waitForSpawner_Index;
	public Enemy enemyType = Enemy.Fly;
	public float spawnDelay = 1f;
}

public class EnemySpawner : GameActor
{
	/// <summary>
	/// Shared by every spawner: raised on each spawn, lowered on each RemoveEnemy.
	/// </summary>
	public static int TotalEnemies = 0;
	public int maxTotal = 30;
	
	// attributes
	public int collectableCount = 0;
	public float initialDelay = 0f;
	public bool infinite = false;
	public EnemySet[] enemies;
	/// <summary>
	/// Index of the next set to spawn; it reaches enemies.Length once a non-infinite spawner has
	/// spawned everything.
	/// </summary>
	int enemyIndex = 0;
	/// <summary>
	/// Starts at -1 and rises at the start of each run, plus once more after the last enemy dies.
	/// Example: with 3 sets it reads 0, 1, 2 while spawning, then 3 once all are dead, so another
	/// spawner waiting on index 3 waits for full clearance.
	/// </summary>
	int currentIndex = -1;
	
	// music
	public bool playMusic = true;
	public bool playJingle = true;
	/// <summary>
	/// Counts spawners that are alerted at the same time: arena music starts on 0 to 1 and stops on
	/// 1 to 0.
	/// </summary>
	static public int AlertedSpawnerCount = 0;
	bool alerted = false;
	
	// completion and checkpoint
	ElectronicTrigger electroTrig;
	Animator gyroAnimation;
	bool _enableEmission = false;
	int activeEnemiesCount = 0;
	int remainingEnemies = 0;
	
	bool open = false;
	AudioSource audioSource;

	Animator animator;
	
	#region public
	public bool EnableEmission
	{
		get { return _enableEmission; }
		set
		{
			// Enabling is refused once every set is spawned, so a finished sequence cannot restart
			// its coroutine.
			if(_enableEmission == value || (value && enemyIndex == enemies.Length)) return;
			_enableEmission = value;
			
			if(_enableEmission)
			{
				// music
				if(AlertedSpawnerCount == 0 && playJingle) GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_FightStarts, 1);
				// Started makes each run add itself to AlertedSpawnerCount at most once, even if
				// emission is toggled several times.
				if(!Started)
				{
					Started = true;
					UpdateAlertedSpawnerCount(true);
				}
				
				StartCoroutine("Coroutine_Spawn");
			}
			else
			{
				StopCoroutine("Coroutine_Spawn");
				
				Open(false);
				gyroAnimation.Play("GyroOff");
			}
		}
	}
	public bool Started { get; private set; }
	public bool Destroyed { get; private set; }
	#endregion
	
	#region initialization 
	public override void ResetActor()
	{
		StopAllCoroutines();
		// GM.SoftReset has already set AlertedSpawnerCount to 0 before any actor reset.
		alerted = false;
		EnableEmission = false;
		
		gyroAnimation.Play("GyroOff");
		
		// A spawner kept by a checkpoint keeps its progress, counters and door state; only its
		// coroutines and emission are stopped.
		if(!NoReset)
		{
			Started = false;
			
			activeEnemiesCount = 0;
			enemyIndex = 0;
			currentIndex = -1;
			animator.Play("Idle");
			open = false;
			Destroyed = false;
			remainingEnemies = enemies.Length;
		}
	}
	private void Awake()
	{
		electroTrig = GetComponentInChildren<ElectronicTrigger>();
		electroTrig.CollectableCount = collectableCount;
		electroTrig.UnlockDelay = true;
		if(!infinite) electroTrig.ShakeCam = GD.CommonEnemyData.SpawnerShakeParameters;
		
		// The gyro animator is expected on the first child of the trigger's transform.
		gyroAnimation = electroTrig.transform.GetChild(0).GetComponent<Animator>();
		
		remainingEnemies = enemies.Length;
		
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;

		animator = GetComponent<Animator>();
	}
	public override int GetCollectableCount()
	{
		int count = 0;
		// Sums the reward of every set plus the spawner's own. Example: two Fly sets and one
		// Shooter set give 2 × FlyData + ShooterData + collectableCount; enum values without a
		// case add nothing.
		foreach(EnemySet set in enemies)
		{
			switch(set.enemyType)
			{
				case Enemy.Fly:
				case Enemy.FlyShooter:
					count += GD.FlyData.CollectableCount;
					break;
				case Enemy.Goombase: count += GD.GoombaseData.CollectableCount; break;
				case Enemy.Shooter: count += GD.ShooterData.CollectableCount; break;
			}
		}
		
		return count + collectableCount;
	}
	#endregion
	
	public void RemoveEnemy(Sentinel enemy)
	{
		activeEnemiesCount--;
		TotalEnemies--;
		
		// Infinite spawners only keep the live counts and never finish through enemy deaths.
		if(infinite) return;
		
		remainingEnemies --;
		if(activeEnemiesCount == 0 && enemyIndex == enemies.Length)
		{
			Finish();
		}
	}
	
	#region completion
	void Finish()
	{
		// Destroyed is set at once, but the music and animation wait in the coroutine below for
		// the trigger's unlock delay.
		electroTrig.OnGenericTriggerEnter();
		
		#region Coroutine_NotifyNorMoreEnemies
		StartCoroutine(Coroutine_NotifyNorMoreEnemies());
		
		Destroyed = true;
		#endregion
	}
	#endregion
	#region coroutines
	IEnumerator Coroutine_NotifyNorMoreEnemies()
	{
		yield return new WaitForSeconds(GD.ElectronicTriggerData.UnlockDelay);
		
		// music
		UpdateAlertedSpawnerCount(false);
		
		animator.Play("Finished");
		GD.CommonEnemyData.GenericPoof.Play(transform.position, null, true, false);
	}
	IEnumerator Coroutine_Spawn()
	{

		// The shared initial delay applies only before the first set of a non-infinite spawner.
		if(enemyIndex == 0 && !infinite) yield return new WaitForSeconds(GD.CommonEnemyData.SpawnerInitialDelay);
		
		EnemySet set = enemies[enemyIndex];
		
		// wait for total enemies
		while(TotalEnemies >= maxTotal) yield return null;
		
		// initial delay
		if(currentIndex == -1 && initialDelay != 0) yield return new WaitForSeconds(initialDelay);
		// The index rises before any waiting, so spawners that reference this one see it advance
		// as soon as this set begins.
		++currentIndex;
		// waiting for referenced spawner
		if(set.waitForSpawner_Ref)
		{
			// Each wait branch pauses 1 s, closes the door and stops the gyro, then polls every
			// frame. waitForClean wins if both clean flags are set.
			yield return new WaitForSeconds(1f);
			Open(false);
			gyroAnimation.Play("GyroOff");
			while(set.waitForSpawner_Ref.currentIndex < set.waitForSpawner_Index) yield return null;
		}
		
		if(set.waitForClean)
		{
			// waitForClean waits only for this spawner's own enemies; waitForTotalClean waits for
			// every spawner's enemies via TotalEnemies.
			yield return new WaitForSeconds(1f);
			Open(false);
			gyroAnimation.Play("GyroOff");
			while(activeEnemiesCount > 0) yield return null;
		}
		else if(set.waitForTotalClean)
		{
			yield return new WaitForSeconds(1f);
			Open(false);
			gyroAnimation.Play("GyroOff");
			while(TotalEnemies > 0) yield return null;
		}
		
		gyroAnimation.Play("GyroOn");
		yield return new WaitForSeconds(set.spawnDelay);

		// CAN I SPAWN THE ENEMY?
		while(Vector3.Distance(PlayerController.Instance.BoxCenter, transform.position) < GD.CommonEnemyData.SpawnerNoSpawnRadius)
		{
			yield return null;
		}
		while(TotalEnemies >= maxTotal) yield return null; // wait for total enemies

		
		
		// SPAWN ENEMY
		GameCharacter character;	
		// Any enemyType other than Fly, Goombase or FlyShooter gets the Shooter prefab.
		if(set.enemyType == Enemy.Fly)
			character = Instantiate(GD.CommonEnemyData.PrefabFly) as Fly;
		else if(set.enemyType == Enemy.Goombase)
			character = Instantiate(GD.CommonEnemyData.PrefabGoombase) as Goombase;
		else if(set.enemyType == Enemy.FlyShooter)
			character = Instantiate(GD.CommonEnemyData.PrefabFlyShooter) as FlyShooter;
		else
			character = Instantiate(GD.CommonEnemyData.PrefabShooter) as Shooter;
			
			
		Sentinel sentinel = character as Sentinel;			
		sentinel.ParentSpawner = this;
		sentinel.isSpawned = true;
		// Infinite spawners turn playGreat off on their enemies.
		sentinel.playGreat = !infinite;
		sentinel.StartAlerted = true;
		sentinel.transform.position = transform.position;
		sentinel.snapOnGround = false;
		
			
		if(GM.CurrentResetGroup) GM.CurrentResetGroup.AddActor(sentinel);
			
		
		++activeEnemiesCount;
		++TotalEnemies;
		
		++enemyIndex;
		Open(true);
		
		// Infinite spawners wrap to 0 here, so they always take the next-run branch and never
		// reach the clean-up wait.
		if(infinite && enemyIndex == enemies.Length) enemyIndex = 0;
		
		if(enemyIndex < enemies.Length) // other enemies will spawn
		{
			// If the player is dead, the chain simply stops, and spawning resumes only when
			// emission is started again.
			if(PlayerController.Instance.State != PlayerState.Dead)
				StartCoroutine("Coroutine_Spawn");
		}
		else // all enemies are spawned
		{
			yield return new WaitForSeconds(1f);
			gyroAnimation.Play("GyroOff");
			Open(false);
			// wait for all enemies to be dead
			while(activeEnemiesCount > 0)
				yield return null;
			// This last increment, after every enemy is dead, is what a referencing spawner
			// waiting for full clearance sees.
			++currentIndex;
		}
	}
	#endregion
	
	#region trigger 
	public override void OnGenericTriggerEnter()
	{
		if(Destroyed) return;
		
		base.OnGenericTriggerEnter();
		
		// A trigger hit that turns emission off finishes the spawner. If every set is already
		// spawned, the setter refuses true, emission stays false, and Finish runs at once.
		EnableEmission = !EnableEmission;
		if(!EnableEmission)
			Finish();
	}
	public void ForceFinish() // triggered by other objects
	{
		EnableEmission = false;
		Finish();
	}
	#endregion
	
	#region functions
	void Open(bool val)
	{
		if(open != val)
		{
			// The animation plays only on a real change of state, so repeated Open(false) calls do
			// not replay Close.
			animator.Play(val? "Open" : "Close");
			open = val;
		}
	}
	#endregion
	
	#region checkpoint
	protected override void OnSetNoReset()
	{
		base.OnSetNoReset();
		
		electroTrig.NoReset = true;
	}
	public void OnCheckpoint(Checkpoint p)
	{
		// Only a spawner that is emitting at the checkpoint keeps its progress through later
		// resets.
		if(EnableEmission) NoReset = true;
	}
	#endregion
	
	#region sound
	public void PlayDoorOpenSound()
	{
		GD.SoundData.SpawnerDoorOpen.Setup(audioSource, 0, true);
	}
	public void PlayDoorCloseSound()
	{
		GD.SoundData.SpawnerDoorClose.Setup(audioSource, 0, true);
	}
	#endregion
	
	#region private functions UTILITY
	void UpdateAlertedSpawnerCount(bool add)
	{
		if(add)
		{
			if(AlertedSpawnerCount == 0 && playMusic)
			{
				// The first alerted spawner mutes the other layers over 2 s and restarts the arena
				// layer 1.5 s later.
				GM.AudioManager.MuteLayers(2f);
				StartCoroutine(CoroutineArenaMusicStart());
			}
			AlertedSpawnerCount ++;
			alerted = true;
		}
		else
		{
			// alerted pairs each decrement with one earlier increment; Mathf.Max keeps the shared
			// count from going below 0.
			if(!alerted) return;
			alerted = false;
			AlertedSpawnerCount = Mathf.Max(AlertedSpawnerCount-1, 0);
			
			// When the last alerted spawner finishes, the arena layer stops and the other layers
			// come back. A brief slow motion plays and anti-water paint is cleared.
			if(AlertedSpawnerCount == 0 && playMusic)
			{
				GM.AudioManager.StopLayer(MusicLayerID.ARENA);
				GM.AudioManager.UnmuteLayers(2f);
				
				GM.SlowMotion(1f, .3f);
				PaintBullet.KillAntiwaters();
			}
		}
	}
	IEnumerator CoroutineArenaMusicStart()
	{
		yield return new WaitForSeconds(1.5f);
		GM.AudioManager.RestartLayer(MusicLayerID.ARENA);
	}
	#endregion
}
