// Stand-in for the tween library's tween (Holoville.HOTween.Tweener): moves the named fields or
// properties (float, Vector2, Vector3, Color, Quaternion) of its target over time, with easing,
// loops (restart or yoyo), delay, time scale, pause and kill. HOTween's frame loop advances it.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		class PropTween
		{
			public PropertyInfo property;
			public FieldInfo field;
			public Type type;
			public object endVal;
			public bool isRelative;
			public object from;
			public object to;
		}

		object target;
		TweenType tweenType;
		float _duration;
		int _loops;
		LoopType loopType;
		EaseType easeType;
		float amplitude;
		float period;
		float delay;
		float delayLeft;
		float timeScale;
		internal UpdateType updateType;
		readonly List<PropTween> props = new List<PropTween>();
		bool startedUp;
		float _fullElapsed;
		float _elapsed;

		public bool isPaused { get; private set; }
		public bool isComplete { get; private set; }
		public bool destroyed { get; private set; }
		public bool enabled = true;
		public bool autoKillOnComplete;

		internal Tweener(object p_target, TweenType p_type, float p_duration, TweenParms p_parms)
		{
			Init(p_target, p_type, p_duration, p_parms);
		}

		public float duration
		{
			get { return _duration; }
		}

		public float fullDuration
		{
			get { return _loops < 0 ? float.PositiveInfinity : _duration * _loops; }
		}

		public int loops
		{
			get { return _loops; }
			set { _loops = value == 0 ? 1 : value; }
		}

		// Time within the current loop, delay excluded.
		public float elapsed
		{
			get { return _elapsed; }
		}

		public float position
		{
			get { return _elapsed; }
		}

		public void Play()
		{
			isPaused = false;
		}

		public void Pause()
		{
			isPaused = true;
		}

		public void Kill()
		{
			destroyed = true;
			HOTween.tweens.Remove(this);
		}

		public void Restart()
		{
			if (destroyed)
				return;
			delayLeft = delay;
			Apply(0f);
			isPaused = false;
		}

		public bool GoTo(float p_time)
		{
			if (destroyed)
				return false;
			delayLeft = 0f;
			Apply(p_time);
			return isComplete;
		}

		public bool GoToAndPlay(float p_time)
		{
			GoTo(p_time);
			Play();
			return isComplete;
		}

		public void ResetAndChangeParms(TweenType p_tweenType, float p_newDuration, TweenParms p_newParms)
		{
			if (destroyed)
				return;
			Init(target, p_tweenType, p_newDuration, p_newParms);
		}

		void Init(object p_target, TweenType p_type, float p_duration, TweenParms p)
		{
			target = p_target;
			tweenType = p_type;
			_duration = p_duration;
			loops = p.loops;
			loopType = p.loopType;
			easeType = p.easeType;
			amplitude = p.amplitude;
			period = p.period;
			delay = delayLeft = p.delay;
			timeScale = p.timeScale;
			updateType = p.updateType;
			autoKillOnComplete = p.autoKill;
			isPaused = p.paused;
			isComplete = false;
			startedUp = false;
			_fullElapsed = _elapsed = 0f;
			props.Clear();
			foreach (TweenParms.PropParm pp in p.props)
			{
				PropTween t = new PropTween { endVal = pp.value, isRelative = pp.isRelative };
				t.property = target.GetType().GetProperty(pp.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (t.property == null)
					t.field = target.GetType().GetField(pp.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				t.type = t.property != null ? t.property.PropertyType : t.field != null ? t.field.FieldType : null;
				if (t.type == null)
				{
					Debug.LogWarning("HOTween: " + target.GetType().Name + " has no member " + pp.name);
					continue;
				}
				props.Add(t);
			}
			// A From tween shows its start value at once.
			if (tweenType == TweenType.From)
				Apply(0f);
		}

		internal static Type MemberType(object p_target, string p_name)
		{
			PropertyInfo p = p_target.GetType().GetProperty(p_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (p != null)
				return p.PropertyType;
			FieldInfo f = p_target.GetType().GetField(p_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return f != null ? f.FieldType : null;
		}

		// Reads the start values once; end values may be relative to them. Rotations go through euler angles.
		void Startup()
		{
			startedUp = true;
			foreach (PropTween t in props)
			{
				object cur = t.property != null ? t.property.GetValue(target, null) : t.field.GetValue(target);
				object start = cur;
				object end;
				if (t.type == typeof(Quaternion))
				{
					start = ((Quaternion)cur).eulerAngles;
					PlugQuaternion plug = t.endVal as PlugQuaternion;
					Vector3 e = plug != null ? plug.endEuler : t.endVal is Quaternion ? ((Quaternion)t.endVal).eulerAngles : (Vector3)t.endVal;
					bool relative = plug != null ? plug.isRelative : t.isRelative;
					end = relative ? Lerp(start, e, 1f, true) : e;
				}
				else
					end = t.isRelative ? Lerp(start, t.endVal, 1f, true) : t.endVal;
				t.from = tweenType == TweenType.From ? end : start;
				t.to = tweenType == TweenType.From ? start : end;
			}
		}

		void Apply(float p_time)
		{
			if (!startedUp)
				Startup();
			int count = _loops < 0 ? int.MaxValue : _loops;
			isComplete = _loops >= 0 && p_time >= fullDuration;
			_fullElapsed = Math.Max(0f, isComplete ? fullDuration : p_time);
			int loop;
			float f;
			if (isComplete || _duration <= 0f)
			{
				loop = _loops < 0 ? 0 : count - 1;
				_elapsed = _duration;
			}
			else
			{
				loop = (int)(_fullElapsed / _duration);
				_elapsed = _fullElapsed - loop * _duration;
			}
			float t = (loopType == LoopType.Yoyo && loop % 2 == 1) ? _duration - _elapsed : _elapsed;
			f = _duration <= 0f ? 1f : Ease(t / _duration);
			foreach (PropTween p in props)
			{
				object v = Lerp(p.from, p.to, f, false);
				if (p.type == typeof(Quaternion))
					v = Quaternion.Euler((Vector3)v);
				if (p.property != null)
					p.property.SetValue(target, v, null);
				else
					p.field.SetValue(target, v);
			}
		}

		// a + (b - a) * f, or a + b when add is set.
		static object Lerp(object a, object b, float f, bool add)
		{
			if (a is float)
			{
				float x = (float)a, y = (float)b;
				return add ? x + y : x + (y - x) * f;
			}
			if (a is Vector2)
			{
				Vector2 x = (Vector2)a, y = (Vector2)b;
				return add ? new Vector2(x.x + y.x, x.y + y.y) : new Vector2(x.x + (y.x - x.x) * f, x.y + (y.y - x.y) * f);
			}
			if (a is Color)
			{
				Color x = (Color)a, y = (Color)b;
				return add ? new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a)
					: new Color(x.r + (y.r - x.r) * f, x.g + (y.g - x.g) * f, x.b + (y.b - x.b) * f, x.a + (y.a - x.a) * f);
			}
			// Every type besides float, Vector2 and Color is cast to Vector3 here, so an int or
			// Rect member throws in this stub, while the library tweens such members through its
			// plugins.
			Vector3 u = (Vector3)a, w = (Vector3)b;
			return add ? new Vector3(u.x + w.x, u.y + w.y, u.z + w.z)
				: new Vector3(u.x + (w.x - u.x) * f, u.y + (w.y - u.y) * f, u.z + (w.z - u.z) * f);
		}

		float Ease(float t)
		{
			switch (easeType)
			{
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI / 2);
				case EaseType.EaseInOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return 1f - (1f - t) * (1f - t);
				case EaseType.EaseInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
				case EaseType.EaseInCubic: return t * t * t;
				case EaseType.EaseOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
				case EaseType.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
				case EaseType.EaseOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseOutElastic:
					{
						if (t <= 0f || t >= 1f)
							return t <= 0f ? 0f : 1f;
						// Period and amplitude are in the tween's time, as the library takes them.
						float p = period > 0f ? period / _duration : 0.3f;
						float a = amplitude;
						float s;
						if (a < 1f)
						{
							a = 1f;
							s = p / 4f;
						}
						else
							s = p / (2f * (float)Math.PI) * (float)Math.Asin(1f / a);
						return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p) + 1f;
					}
			}
			return t;
		}

		internal void Step(float p_deltaTime)
		{
			if (destroyed || !enabled || isPaused || isComplete)
				return;
			float dt = p_deltaTime * timeScale;
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f)
					return;
				dt = -delayLeft;
				delayLeft = 0f;
			}
			Apply(_fullElapsed + dt);
			if (isComplete && autoKillOnComplete)
				Kill();
		}

		internal bool TargetGone()
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return o is UnityEngine.Object && o == null;
		}
	}
}
