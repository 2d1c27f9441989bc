// Stand-in for the tween library's quaternion plugin (Holoville.HOTween.Plugins.PlugQuaternion):
// a rotation end value given as euler angles, tweened through the angles (so turns past 180 hold).
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugQuaternion
	{
		internal readonly Vector3 endEuler;
		internal readonly bool isRelative;

		public PlugQuaternion(Vector3 p_endVal, bool p_isRelative)
		{
			endEuler = p_endVal;
			isRelative = p_isRelative;
		}
	}
}
