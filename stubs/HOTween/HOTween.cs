// Stand-in for the tween library's entry point (Holoville.HOTween.HOTween): makes tweens and
// advances them each frame from a hidden engine object kept across scene loads.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		internal static readonly List<Tweener> tweens = new List<Tweener>();
		static HOTweenRunner runner;

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			return Add(new Tweener(p_target, TweenType.To, p_duration, p_parms));
		}

		// A From tween of the given offset with an elastic ease out, as the library's shake.
		public static Tweener Shake(object p_target, float p_duration, TweenParms p_parms, float p_amplitude, float p_period)
		{
			p_parms.Ease(EaseType.EaseOutElastic);
			p_parms.amplitude = p_amplitude;
			p_parms.period = p_period;
			return Add(new Tweener(p_target, TweenType.From, p_duration, p_parms));
		}

		static Tweener Add(Tweener t)
		{
			// A runner gone with its world (engine reset) takes that world's tweens with it.
			if (runner == null || !Engine.IsLive(runner.gameObject))
			{
				tweens.Clear();
				GameObject go = new GameObject("HOTween");
				go.hideFlags = HideFlags.HideAndDontSave;
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<HOTweenRunner>();
			}
			tweens.Add(t);
			return t;
		}

		internal static void Step(bool p_late)
		{
			foreach (Tweener t in tweens.ToArray())
			{
				if (t.TargetGone())
				{
					t.Kill();
					continue;
				}
				if ((t.updateType == UpdateType.LateUpdate) != p_late)
					continue;
				t.Step(t.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
			}
		}
	}

	internal class HOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			HOTween.Step(false);
		}

		void LateUpdate()
		{
			HOTween.Step(true);
		}
	}
}
