// Stand-in for the engine's particle system: keeps its settings and play state (a system that does not loop
// stops playing after its duration plus its particles' lifetime); no particle is simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constantMax;

			public MinMaxCurve(float constant) { constantMax = constant; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}

			public MinMaxCurve rate
			{
				get { return system.emissionRateCurve; }
				set { system.emissionRateCurve = value; }
			}
		}

		public struct CollisionModule
		{
			readonly ParticleSystem system;

			internal CollisionModule(ParticleSystem system) { this.system = system; }

			public bool enabled
			{
				get { return system.collisionEnabled; }
				set { system.collisionEnabled = value; }
			}
		}

		bool emissionEnabled = true;
		MinMaxCurve emissionRateCurve = new MinMaxCurve(10f);
		bool collisionEnabled;
		bool playing;
		bool paused;
		float playStart;

		public float duration = 5f;
		public bool loop = true;
		public float startLifetime = 5f;
		public Color startColor = Color.white;

		public EmissionModule emission => new EmissionModule(this);
		public CollisionModule collision => new CollisionModule(this);

		public float emissionRate
		{
			get { return emissionRateCurve.constantMax; }
			set { emissionRateCurve = new MinMaxCurve(value); }
		}

		public bool isPlaying => playing && !paused && (loop || Time.time < playStart + duration + startLifetime);

		public void Play() => Play(true);

		public void Play(bool withChildren)
		{
			if (!paused && !isPlaying)
				playStart = Time.time;
			playing = true;
			paused = false;
			if (withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
					if (child != this)
						child.Play(false);
		}

		public void Stop() => Stop(true);

		public void Stop(bool withChildren)
		{
			playing = false;
			paused = false;
			if (withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
					if (child != this)
						child.Stop(false);
		}

		public void Pause()
		{
			// Only this system is paused; the engine's Pause() also pauses child systems by
			// default.
			if (playing)
				paused = true;
		}

		// There are no particles to remove.
		public void Clear() { }

		// Advances the system by t seconds from now.
		public void Simulate(float t) => Simulate(t, true, true);

		/// <summary>
		/// withChildren is ignored here, so child systems are left as they are; in the engine, true
		/// also advances the children.
		/// </summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (restart || !playing)
				playStart = Time.time;
			playing = true;
			paused = true;
			playStart -= t;
		}
	}
}
