// Stand-in for the tween library's component (HOTweenComponent) and its data (Holoville.HOTween.Core):
// in Awake it makes one tweener per tween data (on a component of its own object, its transform by
// default) from the property data, and lists them in generatedTweeners.
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	[Serializable]
	public class HOTweenData
	{
		public UnityEngine.Object target;
		public float duration = 1f;
		public float delay;
		public float timeScale = 1f;
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
		public UpdateType updateType = UpdateType.Update;
		public EaseType easeType = EaseType.EaseOutExpo;
		public bool autoPlay = true;
		public bool autoKill;
		public List<HOPropData> propDatas = new List<HOPropData>();
	}

	// One tweened member; the end value read is the one of the member's type (a rotation's is endValVector3, in euler angles).
	[Serializable]
	public class HOPropData
	{
		public string propName;
		public bool isRelative;
		public float endValFloat;
		public Vector2 endValVector2;
		public Vector3 endValVector3;
		public Color endValColor;
	}
}

public class HOTweenComponent : MonoBehaviour
{
	public List<HOTweenData> tweenDatas = new List<HOTweenData>();
	public List<Tweener> generatedTweeners;

	void Awake()
	{
		generatedTweeners = new List<Tweener>();
		foreach (HOTweenData d in tweenDatas)
		{
			// The target is a component of this object; a copy's data may still name the original's.
			Component c = d.target as Component;
			object target = c == null ? transform : c.gameObject == gameObject ? c : GetComponent(c.GetType());
			if (target == null)
				target = transform;
			TweenParms parms = new TweenParms().Delay(d.delay).TimeScale(d.timeScale).Loops(d.loops, d.loopType).UpdateType(d.updateType).Ease(d.easeType);
			parms.autoKill = d.autoKill;
			parms.paused = !d.autoPlay;
			foreach (HOPropData p in d.propDatas)
			{
				Type t = Tweener.MemberType(target, p.propName);
				object end = t == typeof(float) ? (object)p.endValFloat : t == typeof(Vector2) ? (object)p.endValVector2 : t == typeof(Color) ? (object)p.endValColor
					: t == typeof(Quaternion) ? (object)new PlugQuaternion(p.endValVector3, p.isRelative) : p.endValVector3;
				parms.Prop(p.propName, end, p.isRelative);
			}
			generatedTweeners.Add(HOTween.To(target, d.duration, parms));
		}
	}

	void OnDestroy()
	{
		if (generatedTweeners != null)
			foreach (Tweener t in generatedTweeners)
				t.Kill();
	}
}
