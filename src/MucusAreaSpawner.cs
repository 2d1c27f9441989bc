/*
 * Fills its collider's bounds with a grid of mucus at start and on reset, and disables timed
 * spawning by overriding Update with nothing.
 */
using UnityEngine;

public class MucusAreaSpawner : MucusSpawner
{
	public override void ResetActor()
	{
		base.ResetActor();
		SpawnMucus();
	}

	protected override void Start()
	{
		base.Start();
		SpawnMucus();
	}

	protected override void Update()
	{
	}

	void SpawnMucus()
	{
		float mucusRadius = mucusPrefab.GetComponent<SphereCollider>().radius;
		float mucusDiamater = mucusRadius * 2;
		// Counts truncate: bounds 10.9 by 4 with radius 0.5 give a 10 by 4 grid of 40 blobs, with
		// centers inset one radius from the top-left corner.
		int xCount = (int)(GetComponent<Collider>().bounds.size.x / mucusDiamater);
		int yDount = (int)(GetComponent<Collider>().bounds.size.y / mucusDiamater);

		Vector3 spawner = new Vector3(GetComponent<Collider>().bounds.min.x, GetComponent<Collider>().bounds.max.y, 0);

		for (int x = 0; x < xCount; x++)
			for (int y = 0; y < yDount; y++)
				RegisterMucus(((GameObject)Instantiate(mucusPrefab, spawner + new Vector3(x * mucusDiamater, - y * mucusDiamater, 0) + new Vector3(mucusRadius, -mucusRadius, 0), Quaternion.identity)).GetComponent<Mucus>());
	}
}
