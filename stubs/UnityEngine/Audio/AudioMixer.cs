// Stand-in for the engine's audio mixer, its groups and snapshots: the mixer keeps the parameter values set on it
// and the snapshot last transitioned to; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		// The snapshot last transitioned to, and the transition's length in seconds.
		public AudioMixerSnapshot currentSnapshot { get; internal set; }
		public float transitionTime { get; internal set; }

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; }

		public AudioMixerGroup(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; }

		public AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}

		public void TransitionTo(float timeToReach)
		{
			audioMixer.currentSnapshot = this;
			audioMixer.transitionTime = timeToReach;
		}
	}
}
