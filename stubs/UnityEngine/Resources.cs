// Stand-in for the engine's resource folder: Load returns what the host registered under that path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		/// <summary>Host/test API: makes <paramref name="obj"/> loadable under <paramref name="path"/>.</summary>
		public static void Register(string path, Object obj) { registered[path] = obj; }

		internal static void Reset() => registered.Clear();

		public static Object Load(string path) => registered.TryGetValue(path, out Object o) && o ? o : null;

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}
}
