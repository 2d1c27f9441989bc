/*
 * An actor that `Use` consumes only once. That call turns off its collider and particle emission
 * and spawns `Essence` at its position. Meanwhile a coroutine keeps restarting the particles at
 * random, and `ResetActor` destroys the object rather than restoring it.
 */
using UnityEngine;
using System.Collections;

public class DirtinkAssist : GameActor {
	public bool used { get; set; }
	private ParticleSystem particles;
	private ParticleSystem.EmissionModule particles_em;

	public override void ResetActor() {
		Destroy(gameObject);
	}

	protected override void Start() {
		base.Start();
		used = false;

		particles = GetComponent<ParticleSystem>();
		particles_em = particles.emission;

		StartCoroutine(Coroutine_FX());
	}

	public void Use() {
		if(!used) {
			used = true;
			GetComponent<Collider>().enabled = false;
			particles_em.enabled = false;
			Essence.Spawn(transform.position);
		}
	}

	IEnumerator Coroutine_FX() {
		// A random start delay of up to 0.25 s keeps several instances from restarting their
		// particles in step.
		yield return new WaitForSeconds(Random.Range(0f, .25f));
		particles_em.enabled = true;

		while(true) {
			// `Random.Range(0, 3)` yields 0, 1 or 2, so every 0.25 s there is a one-in-three
			// chance that the particles are cleared and replayed.
			if(Random.Range(0, 3) == 2) {
				particles.Clear();
				particles.Play();
			}

			yield return new WaitForSeconds(.25f);
		}
	}
}
