/*
 * Spawns particle effects along a `Ferr2D_Path` and restarts them at random. `Start` walks each
 * path segment and places a particle system, with emission off, every `DistanceStep` units, offset
 * by that vertex's entry in `normals`. Both `normals` and `magnitudes` are indexed per vertex and
 * must be filled before `Start`. Nothing is spawned while the mesh renderer is disabled. A
 * coroutine then restarts on-screen effects at random.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Spikes : MonoBehaviour {
	public const int DistanceStep = 2;

	[HideInInspector] public BoxCollider[] boxColliders;
	[HideInInspector] public Vector2[] normals;
	[HideInInspector] public float[] magnitudes;
	private List<ParticleSystem> fxs;

	public const int FxRareness = 20;

	void Start() {
		if(!GetComponent<MeshRenderer>().enabled)
			return;

		List<Vector2> points = GetComponent<Ferr2D_Path>().GetVertsRaw();

		fxs = new List<ParticleSystem>();
		ParticleSystem ps = null;
		ParticleSystem.EmissionModule em;
		int currentIndexStart = 0, currentIndexEnd = 1;
		Vector2 dir = Vector2.zero;
		bool closed = GetComponent<Ferr2D_Path>().closed;

		float progress = 1.0f;

		// Positions start 1 unit into a segment and advance by 2 while `progress` stays within
		// `magnitudes[start]`, so a magnitude of 5 gives effects at 1, 3 and 5. At the last
		// vertex, a closed path walks one more segment back to vertex 0, while an open path stops.
		// The path needs at least two points.
		while(currentIndexStart < points.Count) {
			dir = (points[currentIndexEnd] - points[currentIndexStart]).normalized;

			Vector3 localPos = points[currentIndexStart] + normals[currentIndexStart] + dir * progress;
			ps = Instantiate(GameData.Instance.SpikeFX);
			em = ps.emission;
			em.enabled = false;
			ps.transform.parent = transform;
			ps.transform.localPosition = localPos;
			fxs.Add(ps);

			progress += DistanceStep;
			if(progress > magnitudes[currentIndexStart]) {
				currentIndexStart++;

				if(currentIndexStart == points.Count - 1) {
					if(closed) {
						currentIndexEnd = 0;
					} else {
						currentIndexStart++;
					}
				} else currentIndexEnd++;

				progress = 1f;
			}
		}

		StartCoroutine(Coroutine_SpikeFX());
	}

	/// <summary>
	/// Every 0.1 to 0.2 s, each effect gets a chance to be turned on and replayed. An effect's
	/// emission stays enabled once it has been picked.
	/// </summary>
	IEnumerator Coroutine_SpikeFX() {
		int index = 0;

		while(true) {
			while(index < fxs.Count) {
				// `Random.Range(0, FxRareness)` returns 0 to 19, so each check has a 1-in-20
				// chance, and only for effects on screen.
				if(UnityEngine.Random.Range(0, FxRareness) == 1 && GameManager.Instance.IsOnScreen(fxs[index].transform.position)) {
					ParticleSystem.EmissionModule spikeFx_em = fxs[index].emission;
					spikeFx_em.enabled = true;

					fxs[index].Clear();
					fxs[index].Play();
				}

				index++;
			}

			yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
			index = 0;
		}
	}
}
