// Stand-in device for the gamepad library: the one gamepad the host or tests plug in, unplug and
// press. Buttons and axes are set by action id or by action name (the InputManager's actions).
// Plug / unplug raise the library's events on the next frame (InputManager update) or immediately,
// and show the pad in the engine's joystick names while it is connected.
using System;
using System.Collections.Generic;

namespace Rewired
{
	public static class Pad
	{
		static readonly Dictionary<int, float> state = new Dictionary<int, float>();
		static readonly List<Action> pending = new List<Action>();
		internal static Joystick joystick;

		public static bool plugged
		{
			get { return joystick != null; }
		}

		public static Joystick Plug(string name = "XInput Gamepad 1", bool immediately = false)
		{
			if (joystick != null)
				return joystick;
			int id = 0;
			while (ReInput.controllers.GetController(ControllerType.Joystick, id) != null)
				id++;
			Joystick j = new Joystick(id, name);
			j.state = state;
			joystick = j;
			pending.Add(() => ReInput.Connect(j, true));
			if (immediately)
				Flush();
			return j;
		}

		public static void Unplug(bool immediately = false)
		{
			if (joystick == null)
				return;
			Joystick j = joystick;
			joystick = null;
			pending.Add(() => ReInput.Disconnect(j));
			if (immediately)
				Flush();
		}

		public static void SetButton(int actionId, bool down)
		{
			state[actionId] = down ? 1f : 0f;
		}

		public static void SetButton(string action, bool down)
		{
			SetButton(ActionId(action), down);
		}

		public static void SetAxis(int actionId, float value)
		{
			state[actionId] = value;
		}

		public static void SetAxis(string action, float value)
		{
			SetAxis(ActionId(action), value);
		}

		public static void ReleaseAll()
		{
			state.Clear();
		}

		public static int ActionId(string action)
		{
			if (InputManager.instance != null)
				foreach (InputAction a in InputManager.instance.actions)
					if (a.name == action)
						return a.id;
			throw new ArgumentException("No action named " + action);
		}

		internal static void Step()
		{
			Flush();
			foreach (Controller c in ReInput.controllers.Controllers)
				c.Sample();
		}

		static void Flush()
		{
			Action[] todo = pending.ToArray();
			pending.Clear();
			foreach (Action a in todo)
				a();
		}
	}
}
