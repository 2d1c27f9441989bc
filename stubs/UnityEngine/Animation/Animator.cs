// Stand-in for the engine's animator, animator controller, animation clip and animation event: the animator keeps
// its parameters and the state played on each layer and animates nothing. Where the host gave the controller a
// placeholder clip for the played state, the clip's animation events are sent to the animator's object when
// the state's time (scaled by speed and, unless the update mode is unscaled, by the time scale) passes theirs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public string stringParameter = "";
		public int intParameter;
		public float floatParameter;
		public Object objectReferenceParameter;
	}

	// A placeholder clip: a length in seconds, whether it loops, and its animation events.
	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

		public float length;
		public bool isLooping;

		public AnimationEvent[] events => eventList.ToArray();

		public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
	}

	// The controller asset: which placeholder clip each state plays (registered by the host).
	public class RuntimeAnimatorController : Object
	{
		readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();

		public AnimationClip[] animationClips => new List<AnimationClip>(states.Values).ToArray();

		public void SetStateClip(string stateName, AnimationClip clip) => states[stateName] = clip;

		internal AnimationClip StateClip(string stateName)
		{
			AnimationClip clip;
			return stateName != null && states.TryGetValue(stateName, out clip) ? clip : null;
		}
	}

	public class Animator : Behaviour
	{
		sealed class LayerState
		{
			public string state;
			public AnimationClip clip;
			public float time;
			public bool fresh;
		}

		static readonly List<Animator> ticking = new List<Animator>();

		readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public float speed = 1f;
		public AnimatorCullingMode cullingMode;
		public AnimatorUpdateMode updateMode;
		public RuntimeAnimatorController runtimeAnimatorController;

		/// <summary>Host: gives this animator's controller (made if it has none) a placeholder clip for a state.</summary>
		public void SetStateClip(string stateName, AnimationClip clip)
		{
			if (runtimeAnimatorController == null)
				runtimeAnimatorController = new RuntimeAnimatorController();
			runtimeAnimatorController.SetStateClip(stateName, clip);
		}

		/// <summary>The state last played on a layer (null if none).</summary>
		public string CurrentState(int layer)
		{
			LayerState s;
			return layers.TryGetValue(layer, out s) ? s.state : null;
		}

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

		public void Play(string stateName, int layer, float normalizedTime) => Enter(stateName, layer, normalizedTime, true);

		public void PlayInFixedTime(string stateName, int layer, float fixedTime) => Enter(stateName, layer, fixedTime, false);

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Enter(stateName, -1, 0f, false);

		// As in the engine, playing the layer's current state again without a time does not restart it.
		void Enter(string stateName, int layer, float at, bool normalized)
		{
			if (layer < 0)
				layer = 0;
			LayerState s;
			if (!layers.TryGetValue(layer, out s))
				layers[layer] = s = new LayerState();
			else if (s.state == stateName && float.IsNegativeInfinity(at))
				return;
			s.state = stateName;
			s.clip = runtimeAnimatorController != null ? runtimeAnimatorController.StateClip(stateName) : null;
			s.time = float.IsNegativeInfinity(at) ? 0f : normalized ? at * (s.clip != null ? s.clip.length : 0f) : at;
			s.fresh = true;
			if (s.clip != null && !ticking.Contains(this))
				ticking.Add(this);
		}

		public void SetBool(string name, bool value) => bools[name] = value;

		public bool GetBool(string name)
		{
			bool v;
			return bools.TryGetValue(name, out v) && v;
		}

		public void SetFloat(string name, float value) => floats[name] = value;

		public float GetFloat(string name)
		{
			float v;
			return floats.TryGetValue(name, out v) ? v : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

		public float GetLayerWeight(int layerIndex)
		{
			float w;
			return layerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f);
		}

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name)
				h = (h ^ c) * 16777619;
			return (int)h;
		}

		// Called by the frame loop once per frame, after coroutines.
		internal static void Tick()
		{
			foreach (Animator a in ticking.ToArray())
			{
				if (a.destroyed || !Engine.IsLive(a.gameObject))
				{
					ticking.Remove(a);
					continue;
				}
				if (a.isActiveAndEnabled)
					a.Advance(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
			}
		}

		void Advance(float dt)
		{
			List<AnimationEvent> due = new List<AnimationEvent>();
			foreach (LayerState s in layers.Values)
			{
				if (s.clip == null)
					continue;
				float from = s.time, to = s.time + dt * speed, length = s.clip.length;
				bool fresh = s.fresh;
				s.fresh = false;
				if (!s.clip.isLooping || length <= 0f)
				{
					to = Mathf.Min(to, Mathf.Max(length, 0f));
					foreach (AnimationEvent e in s.clip.events)
						if ((e.time > from || (fresh && e.time == from)) && e.time <= to)
							due.Add(e);
				}
				else
				{
					int first = Mathf.FloorToInt(from / length), last = Mathf.FloorToInt(to / length);
					for (int k = first; k <= last && k - first < 100; k++)
						foreach (AnimationEvent e in s.clip.events)
						{
							float t = k * length + e.time;
							if ((t > from || (fresh && t == from)) && t <= to)
								due.Add(e);
						}
				}
				s.time = to;
			}
			due.Sort((x, y) => x.time.CompareTo(y.time));
			foreach (AnimationEvent e in due)
				SendEvent(gameObject, e);
		}

		// The engine picks the event's parameter from the receiving method's parameter type.
		static void SendEvent(GameObject go, AnimationEvent e)
		{
			if (!Engine.IsLive(go) || !go.activeInHierarchy)
				return;
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo m = null;
				for (Type t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == e.functionName && x.GetParameters().Length <= 1)
						{
							m = x;
							break;
						}
				if (m == null)
					continue;
				any = true;
				ParameterInfo[] ps = m.GetParameters();
				try
				{
					m.Invoke(c, ps.Length == 0 ? null : new[] { Argument(e, ps[0].ParameterType) });
				}
				catch (Exception ex)
				{
					Debug.LogException(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
				}
			}
			if (!any)
				Debug.LogError("'" + go.name + "' AnimationEvent '" + e.functionName + "' has no receiver!");
		}

		static object Argument(AnimationEvent e, Type type)
		{
			if (type == typeof(float))
				return e.floatParameter;
			if (type == typeof(int))
				return e.intParameter;
			if (type.IsEnum)
				return Enum.ToObject(type, e.intParameter);
			if (type == typeof(string))
				return e.stringParameter;
			if (type == typeof(AnimationEvent))
				return e;
			return type.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null;
		}
	}
}
