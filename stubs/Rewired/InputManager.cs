// Stand-in for the gamepad library's scene component (Rewired.InputManager): while one lives the
// library is ready; it keeps the action table (id and name, set by the host as the library's data
// would). On Awake it finds the plugged pad; each frame it runs the Pad's pending plug / unplug.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	[Serializable]
	public class InputAction
	{
		public int id;
		public string name;
	}

	public class InputManager : MonoBehaviour
	{
		public List<InputAction> actions = new List<InputAction>();

		internal static InputManager instance;

		void Awake()
		{
			// Only one runs; a second one removes itself, as the library's does.
			if (ReInput.ready && instance != this)
			{
				Destroy(gameObject);
				return;
			}
			instance = this;
			DontDestroyOnLoad(gameObject);
			ReInput.Start();
		}

		void Update()
		{
			Pad.Step();
		}

		void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}
	}
}
