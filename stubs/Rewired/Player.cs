// Stand-in for the gamepad library's player (Rewired.Player): answers actions by id from the
// controllers assigned to it. With no controller assigned, nothing is pressed.
using System.Collections.Generic;

namespace Rewired
{
	/// <summary>
	/// Each action reads as the largest-magnitude value among the assigned controllers' current
	/// frame samples, and button down or up comes from comparing that sample with the previous
	/// frame's.
	/// </summary>
	public class Player
	{
		internal readonly int id;
		public ControllerHelper controllers { get; private set; }

		internal Player(int id)
		{
			this.id = id;
			controllers = new ControllerHelper(this);
		}

		float Value(int actionId, bool previousFrame)
		{
			float best = 0f;
			foreach (Controller c in controllers.list)
			{
				float v = c.GetValue(actionId, previousFrame);
				if (System.Math.Abs(v) > System.Math.Abs(best))
					best = v;
			}
			return best;
		}

		public bool GetButton(int actionId)
		{
			return Value(actionId, false) != 0f;
		}

		public bool GetButtonDown(int actionId)
		{
			return Value(actionId, false) != 0f && Value(actionId, true) == 0f;
		}

		public bool GetButtonUp(int actionId)
		{
			return Value(actionId, false) == 0f && Value(actionId, true) != 0f;
		}

		public float GetAxis(int actionId)
		{
			return Value(actionId, false);
		}

		public float GetAxisRaw(int actionId)
		{
			return Value(actionId, false);
		}

		public IList<InputActionSourceData> GetCurrentInputSources(int actionId)
		{
			List<InputActionSourceData> sources = new List<InputActionSourceData>();
			foreach (Controller c in controllers.list)
				if (c.GetValue(actionId, false) != 0f)
					sources.Add(new InputActionSourceData(c));
			return sources;
		}

		public class ControllerHelper
		{
			readonly Player player;
			internal readonly List<Controller> list = new List<Controller>();

			internal ControllerHelper(Player player)
			{
				this.player = player;
			}

			public IEnumerable<Controller> Controllers
			{
				get { return list.ToArray(); }
			}

			public Controller GetController(ControllerType type, int controllerId)
			{
				return list.Find(c => c.type == type && c.id == controllerId);
			}

			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (controller == null || list.Contains(controller))
					return;
				if (removeFromOtherPlayers)
					foreach (Player p in ReInput.players.allPlayers)
						if (p != player)
							p.controllers.list.Remove(controller);
				list.Add(controller);
			}

			public void AddController(ControllerType type, int controllerId, bool removeFromOtherPlayers)
			{
				AddController(ReInput.controllers.GetController(type, controllerId), removeFromOtherPlayers);
			}

			public void RemoveController(Controller controller)
			{
				list.Remove(controller);
			}

			public void ClearAllControllers()
			{
				list.Clear();
			}
		}
	}
}
