// Stand-in for the engine's data-asset base: plain objects made with CreateInstance (the host makes the game's data assets this way).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) => Engine.MakeScriptable(type);

		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
