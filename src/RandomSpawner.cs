/*
 * Toggled by OnGenericTriggerEnter. While enabled, it loops: waits 0.5 to 3 s, opens, waits 0.5 s,
 * spawns a random enemy at its position and closes again. Spawned characters are set NoReset and
 * frozen with unfreezing disallowed, get drag 2, no reward, and no AimingRadius child. ResetActor
 * stops the loop and returns the door to Idle.
 */
using UnityEngine;
using System.Collections;

public class RandomSpawner : GameActor {
	
	public override void ResetActor()
	{
		GetComponent<Animator>().Play("Idle");
		// open is cleared with the Idle animation, so the next Open(true) plays Open again.
		open = false;
		
		StopAllCoroutines();
		
		enableSpawn = false;
	}
	
	#region mechanism
	bool open = false;
	bool enableSpawn = false;
	
	AudioSource audioSource;
	
	private void Awake()
	{
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
	}
	IEnumerator Coroutine_Spawn()
	{
		while(true)
		{
			// The float overload of Random.Range includes both ends.
			yield return new WaitForSeconds(Random.Range(.5f, 3f));
			
			Open (true);
			
			yield return new WaitForSeconds(.5f);
			
			// The int overload excludes its upper bound, giving 1, 2 or 3.
			int enemy = Random.Range(1, 4);
			GameCharacter charac;
			
			if(enemy == 1)
				charac = Instantiate(GD.CommonEnemyData.PrefabGoombase) as Goombase;
			else if(enemy == 2)
				charac = Instantiate(GD.CommonEnemyData.PrefabChicken) as Chicken;
			else if(enemy == 3)
				charac = Instantiate(GD.CommonEnemyData.PrefabShooter) as Shooter;
			else
				charac = Instantiate(GD.CommonEnemyData.PrefabShooterWater) as ShooterWater;
			
			charac.NoReset = true;
			charac.FreezeBehavior = true;
			charac.AllowUnfreeze = false;
			charac.transform.position = transform.position;
			charac.GetComponent<Rigidbody>().drag = 2;

			ElectronicTrigger trig = charac.GetComponent<ElectronicTrigger>();
			// The reward is zeroed only when the character has an ElectronicTrigger.
			if(trig) trig.CollectableCount = 0;

			Transform t = charac.transform.Find("AimingRadius");
			if(t) Destroy(t.gameObject);
			
			Open (false);
		}
	}
	void Open(bool val)
	{
		if(open != val)
		{
			GetComponent<Animator>().Play(val? "Open" : "Close");
			open = val;
		}
	}
	public override void OnGenericTriggerEnter()
	{
		// Each trigger hit flips spawning; start and stop both use the coroutine name so the stop
		// matches.
		enableSpawn = !enableSpawn;
		if(enableSpawn)
			StartCoroutine("Coroutine_Spawn");
		else
			StopCoroutine("Coroutine_Spawn");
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
}
