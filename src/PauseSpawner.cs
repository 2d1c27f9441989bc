/*
 * Receiver that flips emission on each spawner that has started and isn't destroyed.
 */
using UnityEngine;

public class PauseSpawner : Receiver
{
	public EnemySpawner[] spawners;

	protected override void Execute()
	{
		foreach (EnemySpawner spawner in spawners)
		{
			if (spawner.Started && !spawner.Destroyed)
				spawner.EnableEmission = ! spawner.EnableEmission;
		}
	}
}
