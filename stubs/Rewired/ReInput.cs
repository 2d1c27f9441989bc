// Stand-in for the gamepad library's entry point (Rewired.ReInput): players, connected controllers
// and the connection events. It is ready while an InputManager lives; the devices are the Pad's.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		static readonly PlayerHelper playerHelper = new PlayerHelper();
		static readonly ControllerHelper controllerHelper = new ControllerHelper();

		public static PlayerHelper players
		{
			get { return playerHelper; }
		}

		public static ControllerHelper controllers
		{
			get { return controllerHelper; }
		}

		internal static bool ready
		{
			get { return InputManager.instance != null && Engine.IsLive(InputManager.instance.gameObject); }
		}

		// Forgets the controllers of an earlier run and finds the plugged pad again.
		internal static void Start()
		{
			foreach (Player p in playerHelper.allPlayers)
				p.controllers.ClearAllControllers();
			controllerHelper.list.Clear();
			if (Pad.joystick != null)
				Connect(Pad.joystick, false);
		}

		// A connected joystick goes to the first player without one, then the event is raised
		// (not for the pad found at start).
		internal static void Connect(Controller c, bool raise)
		{
			if (controllerHelper.list.Contains(c))
				return;
			c.Restart();
			Input.SetJoystickNames(c.name);
			controllerHelper.list.Add(c);
			foreach (Player p in playerHelper.allPlayers)
			{
				if (p.id != PlayerHelper.SystemId && p.controllers.list.Find(x => x.type == ControllerType.Joystick) == null)
				{
					p.controllers.AddController(c, true);
					break;
				}
			}
			if (raise && ControllerConnectedEvent != null)
				ControllerConnectedEvent(new ControllerStatusChangedEventArgs(c));
		}

		internal static void Disconnect(Controller c)
		{
			if (!controllerHelper.list.Contains(c))
				return;
			ControllerStatusChangedEventArgs args = new ControllerStatusChangedEventArgs(c);
			if (ControllerPreDisconnectEvent != null)
				ControllerPreDisconnectEvent(args);
			foreach (Player p in playerHelper.allPlayers)
				p.controllers.RemoveController(c);
			controllerHelper.list.Remove(c);
			Input.SetJoystickNames();
			if (ControllerDisconnectedEvent != null)
				ControllerDisconnectedEvent(args);
		}

		public class PlayerHelper
		{
			internal const int SystemId = 9999999;
			internal readonly List<Player> allPlayers = new List<Player> { new Player(0), new Player(SystemId) };

			public int allPlayerCount
			{
				get { return ready ? allPlayers.Count : 0; }
			}

			// Null while no InputManager runs, as the library answers before it is initialised.
			public Player GetPlayer(int playerId)
			{
				if (!ready)
					return null;
				return allPlayers.Find(p => p.id == playerId);
			}
		}

		public class ControllerHelper
		{
			internal readonly List<Controller> list = new List<Controller>();

			public IEnumerable<Controller> Controllers
			{
				get { return list.ToArray(); }
			}

			public int joystickCount
			{
				get { return list.FindAll(c => c.type == ControllerType.Joystick).Count; }
			}

			public Controller GetController(ControllerType type, int controllerId)
			{
				return list.Find(c => c.type == type && c.id == controllerId);
			}
		}
	}
}
