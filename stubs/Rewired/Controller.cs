// Stand-in for the gamepad library's controller types (Rewired.Controller, Joystick, calibration, event data).
// A controller answers from the element values the host set on it (see Pad); element k drives action k.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Mouse,
		Joystick,
		Custom
	}

	public class Controller
	{
		public int id { get; internal set; }
		public string name { get; internal set; }
		public ControllerType type { get; internal set; }

		// Values set by the host, and the two last frame samples the players read.
		internal Dictionary<int, float> state = new Dictionary<int, float>();
		Dictionary<int, float> current = new Dictionary<int, float>();
		Dictionary<int, float> previous = new Dictionary<int, float>();
		int sampledFrame = -1;

		internal Controller(ControllerType type, int id, string name)
		{
			this.type = type;
			this.id = id;
			this.name = name;
		}

		internal void Restart()
		{
			current = new Dictionary<int, float>();
			sampledFrame = -1;
		}

		// Takes this frame's sample once; the previous one is kept for down / up edges.
		internal void Sample()
		{
			if (sampledFrame == Time.frameCount)
				return;
			sampledFrame = Time.frameCount;
			previous = current;
			current = new Dictionary<int, float>(state);
		}

		internal float GetValue(int element, bool previousFrame)
		{
			Sample();
			float v;
			if (!(previousFrame ? previous : current).TryGetValue(element, out v))
				return 0f;
			return Calibrate(element, v);
		}

		internal virtual float Calibrate(int element, float value)
		{
			return value;
		}
	}

	public class ControllerWithAxes : Controller
	{
		public CalibrationMap calibrationMap { get; private set; }

		internal ControllerWithAxes(ControllerType type, int id, string name) : base(type, id, name)
		{
			calibrationMap = new CalibrationMap();
		}

		internal override float Calibrate(int element, float value)
		{
			AxisCalibration c;
			if (calibrationMap.axes.TryGetValue(element, out c) && Mathf.Abs(value) < c.deadZone)
				return 0f;
			return value;
		}
	}

	public class Joystick : ControllerWithAxes
	{
		internal Joystick(int id, string name) : base(ControllerType.Joystick, id, name)
		{
		}
	}

	public class CalibrationMap
	{
		internal readonly Dictionary<int, AxisCalibration> axes = new Dictionary<int, AxisCalibration>();

		public AxisCalibration GetAxis(int index)
		{
			AxisCalibration c;
			if (!axes.TryGetValue(index, out c))
			{
				c = new AxisCalibration();
				axes.Add(index, c);
			}
			return c;
		}
	}

	public class AxisCalibration
	{
		public float deadZone;
	}

	public class ControllerStatusChangedEventArgs
	{
		public int controllerId { get; private set; }
		public ControllerType controllerType { get; private set; }

		internal ControllerStatusChangedEventArgs(Controller c)
		{
			controllerId = c.id;
			controllerType = c.type;
		}
	}

	public struct InputActionSourceData
	{
		public Controller controller { get; private set; }

		internal InputActionSourceData(Controller c)
		{
			controller = c;
		}
	}
}
