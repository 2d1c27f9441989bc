/*
 * Spawns mucus at a fixed rate while the player is in its zone, under a cap shared by a chain of
 * nested spawners. Registration and mucus events are forwarded up through parents carrying a
 * MucusSpawner. Only the topmost one keeps the list, and the cap is checked against it. Blobs
 * created by paint are adopted there too, and the oldest is evicted beyond the limit.
 */
using UnityEngine;
using System.Collections.Generic;

public class MucusSpawner : GameActor
{
	public PlayerDetectZone zone;
	public float spawnRate = 0.25f;
	public int maxCount = 50;

	protected List<Mucus> mucusList;
	protected GameObject mucusPrefab;
	protected float spawnElapsedTime = 1;

	public override void ResetActor()
	{
		// Starting at spawnRate makes the first spawn immediate once the player is inside.
		spawnElapsedTime = spawnRate;
		mucusList.Clear();
	}

	protected override void Start()
	{
		base.Start();
		spawnElapsedTime = spawnRate;
		mucusPrefab = (tag == "Bouncy") ? GD.MucusData.PrefabBouncyMucus : ((tag == "Sticky") ? GD.MucusData.PrefabStickyMucus : GD.MucusData.PrefabDeadlyMucus);
		mucusList = new List<Mucus>();
	}

	protected virtual void Update()
	{
		MucusSpawner root = RootSpawner();
		if (zone.PlayerInside && root.mucusList.Count < root.maxCount)
		{
			spawnElapsedTime += Time.deltaTime;
			if (spawnElapsedTime >= spawnRate)
			{
				Mucus newMucus = ((GameObject)Instantiate(mucusPrefab, transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0), Quaternion.identity)).GetComponent<Mucus>();
				RegisterMucus(newMucus);
				spawnElapsedTime = 0;
			}
		}
	}

	private MucusSpawner RootSpawner()
	{
		// Climbs only while each parent has a MucusSpawner; the first parent without one ends the
		// chain.
		if (transform.parent && transform.parent.GetComponent<MucusSpawner>())
			return transform.parent.GetComponent<MucusSpawner>().RootSpawner();
		return this;
	}

	protected void RegisterMucus(Mucus m)
	{
		if (transform.parent && transform.parent.GetComponent<MucusSpawner>())
			transform.parent.GetComponent<MucusSpawner>().RegisterMucus(m);
		else
		{
			m.GetComponent<Renderer>().sortingOrder = Mucus.Prio;
			m.AddMucus += OnAddMucus;
			m.KillMucus += OnKillMucus;
			mucusList.Add(m);
			Mucus.Prio++;
		}
	}

	void OnKillMucus(Mucus m)
	{
		if (transform.parent && transform.parent.GetComponent<MucusSpawner>())
			transform.parent.GetComponent<MucusSpawner>().OnKillMucus(m);
		else
			mucusList.Remove(m);
	}

	void OnAddMucus(Mucus newMucus)
	{
		if (transform.parent && transform.parent.GetComponent<MucusSpawner>())
			transform.parent.GetComponent<MucusSpawner>().OnAddMucus(newMucus);
		else
		{
			mucusList.Add(newMucus);
			newMucus.AddMucus += OnAddMucus;
			newMucus.KillMucus += OnKillMucus;

			// Desapear raises KillMucus, which removes the oldest entry: a 51st blob with maxCount
			// 50 brings the list back to 50.
			if (mucusList.Count > maxCount)
			{
				mucusList[0].Desapear();
			}
		}
	}
}
