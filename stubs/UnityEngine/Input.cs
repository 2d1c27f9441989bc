// Stand-in for the engine's input: answers from the key states, axes, joystick names and mouse position the
// host (or a test) sets; GetKeyDown/Up compare this frame's keys with the last frame's.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> now = new HashSet<KeyCode>();
		static HashSet<KeyCode> before = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static string[] joysticks = new string[0];
		static readonly Dictionary<string, KeyCode[][]> keyAxes = new Dictionary<string, KeyCode[][]>();

		/// <summary>Host/test API: holds or releases a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				held.Add(key);
			else
				held.Remove(key);
		}

		/// <summary>Host/test API: sets an input axis value (0 when never set).</summary>
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		/// <summary>Host API: an axis of the project's input settings, 1 while a positive key is held, -1 while a negative one is.</summary>
		public static void DefineAxis(string axisName, KeyCode[] positive, KeyCode[] negative) { keyAxes[axisName] = new[] { positive, negative }; }

		/// <summary>Host/test API: the names of the joysticks plugged in.</summary>
		public static void SetJoystickNames(params string[] names) { joysticks = names ?? new string[0]; }

		public static Vector3 mousePosition { get; set; }

		internal static void Step()
		{
			before = now;
			now = new HashSet<KeyCode>(held);
		}

		internal static void Reset()
		{
			held.Clear();
			now.Clear();
			before.Clear();
			axes.Clear();
			keyAxes.Clear();
			joysticks = new string[0];
			mousePosition = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) => now.Contains(key);
		public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => !now.Contains(KeyCode.Mouse0 + button) && before.Contains(KeyCode.Mouse0 + button);

		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in now)
					if (!before.Contains(k))
						return true;
				return false;
			}
		}

		public static float GetAxis(string axisName) => GetAxisRaw(axisName);

		public static float GetAxisRaw(string axisName)
		{
			if (keyAxes.TryGetValue(axisName, out KeyCode[][] keys))
			{
				foreach (KeyCode k in keys[0])
					if (now.Contains(k))
						return 1f;
				foreach (KeyCode k in keys[1])
					if (now.Contains(k))
						return -1f;
			}
			return axes.TryGetValue(axisName, out float v) ? v : 0f;
		}
		public static string[] GetJoystickNames() => (string[])joysticks.Clone();
	}
}
