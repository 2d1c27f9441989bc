// Stand-in for the engine's audio source, clip and listener: they keep the values set on them and play nothing;
// a source counts as playing from Play until Stop, or until its clip's length (at its pitch) has passed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public enum AudioSourceCurveType
	{
		CustomRolloff = 0,
		SpatialBlend = 1,
		ReverbZoneMix = 2,
		Spread = 3
	}

	public class AudioClip : Object
	{
		int samples;
		int sampleRate = 44100;

		public float length => (float)samples / sampleRate;

		// As the engine's: a silent clip of lengthSamples samples at frequency samples per second.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, samples = lengthSamples, sampleRate = frequency };
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		AudioClip sourceClip;
		float sourcePitch = 1f;
		// Play state is not carried over to a copy made by Instantiate.
		[System.NonSerialized] bool playing;
		[System.NonSerialized] bool paused;
		[System.NonSerialized] float position;
		[System.NonSerialized] float stamp;
		readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

		public float volume = 1f;
		public bool loop;
		public bool mute;
		public int priority = 128;
		public float spatialBlend;
		public float panStereo;
		public float spread;
		public float dopplerLevel = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		public bool playOnAwake = true;
		public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup;

		static float Now => Time.unscaledTime;

		// Moves the play position on by the time passed since the last look, at the pitch.
		void Advance()
		{
			float now = Now;
			if (playing && !paused)
			{
				position += (now - stamp) * Mathf.Abs(sourcePitch);
				float length = sourceClip != null ? sourceClip.length : 0f;
				if (position >= length)
				{
					if (loop && length > 0f)
						position %= length;
					else
					{
						playing = false;
						position = 0f;
					}
				}
			}
			stamp = now;
		}

		public AudioClip clip
		{
			get { return sourceClip; }
			set
			{
				if (value != sourceClip)
				{
					playing = false;
					position = 0f;
				}
				sourceClip = value;
			}
		}

		public float pitch
		{
			get { return sourcePitch; }
			set { Advance(); sourcePitch = value; }
		}

		public float time
		{
			get { Advance(); return position; }
			set { Advance(); position = Mathf.Max(0f, value); }
		}

		public bool isPlaying
		{
			get { Advance(); return playing && !paused; }
		}

		public void Play()
		{
			if (playing)
				position = 0f;
			playing = sourceClip != null;
			paused = false;
			stamp = Now;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			position = 0f;
		}

		public void Pause()
		{
			Advance();
			paused = playing;
		}

		public void UnPause()
		{
			Advance();
			paused = false;
		}

		public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
		{
			AnimationCurve c;
			return curves.TryGetValue(type, out c) ? c : new AnimationCurve();
		}

		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => curves[type] = curve;
	}
}
