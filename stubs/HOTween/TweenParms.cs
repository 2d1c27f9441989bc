// Stand-in for the tween library's parameters (Holoville.HOTween.TweenParms): keeps what is set on
// it for the tween made from it.
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal class PropParm
		{
			public string name;
			public object value;
			public bool isRelative;
		}

		internal readonly List<PropParm> props = new List<PropParm>();
		internal EaseType easeType = EaseType.EaseOutExpo;
		internal float amplitude;
		internal float period;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal float delay;
		internal float timeScale = 1f;
		internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal bool autoKill = true;
		internal bool paused;

		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			props.Add(new PropParm { name = p_propName, value = p_endVal, isRelative = p_isRelative });
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		public TweenParms Loops(int p_loops)
		{
			loops = p_loops;
			return this;
		}

		public TweenParms Loops(int p_loops, LoopType p_loopType)
		{
			loops = p_loops;
			loopType = p_loopType;
			return this;
		}

		public TweenParms Delay(float p_delay)
		{
			delay = p_delay;
			return this;
		}

		public TweenParms TimeScale(float p_timeScale)
		{
			timeScale = p_timeScale;
			return this;
		}

		public TweenParms UpdateType(UpdateType p_updateType)
		{
			updateType = p_updateType;
			return this;
		}
	}
}
