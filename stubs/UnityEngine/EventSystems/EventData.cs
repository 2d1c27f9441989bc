// Stand-in for the engine's UI event data: plain holders passed to the event handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None
	}

	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		bool m_Used;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

		public bool used => m_Used;
		public void Use() { m_Used = true; }
		public virtual void Reset() { m_Used = false; }

		public GameObject selectedObject
		{
			get { return m_EventSystem.currentSelectedGameObject; }
			set { m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class AxisEventData : BaseEventData
	{
		public Vector2 moveVector;
		public MoveDirection moveDir;

		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }
	}

	/// <summary>
	/// Holds only the hit object. Unity's RaycastResult also carries the module, distance, depth
	/// and world position of the hit.
	/// </summary>
	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public enum FramePressState
		{
			Pressed,
			Released,
			PressedAndReleased,
			NotChanged
		}

		public GameObject pointerEnter;
		public GameObject lastPress;
		public GameObject rawPointerPress;
		public GameObject pointerDrag;
		public RaycastResult pointerCurrentRaycast;
		public RaycastResult pointerPressRaycast;
		public List<GameObject> hovered = new List<GameObject>();
		public bool eligibleForClick;
		public int pointerId;
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public float clickTime;
		public int clickCount;
		public Vector2 scrollDelta;
		public bool useDragThreshold;
		public bool dragging;
		public InputButton button;

		GameObject m_PointerPress;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerPress
		{
			get { return m_PointerPress; }
			set
			{
				if (m_PointerPress == value)
					return;
				lastPress = m_PointerPress;
				m_PointerPress = value;
			}
		}
	}
}
