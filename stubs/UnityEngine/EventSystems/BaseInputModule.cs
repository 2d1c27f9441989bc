// Stand-in for the engine's input module bases: event data for the module, selection helpers and the mouse pointer
// (no raycasting: the pointer is over nothing).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		EventSystem m_EventSystem;
		BaseEventData m_BaseEventData;
		AxisEventData m_AxisEventData;

		protected EventSystem eventSystem
		{
			get
			{
				if (m_EventSystem == null)
					m_EventSystem = GetComponent<EventSystem>();
				return m_EventSystem;
			}
		}

		public abstract void Process();

		public virtual bool IsModuleSupported() => true;
		public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
		public virtual void ActivateModule() { }
		public virtual void DeactivateModule() { }
		public virtual void UpdateModule() { }

		protected virtual BaseEventData GetBaseEventData()
		{
			if (m_BaseEventData == null)
				m_BaseEventData = new BaseEventData(eventSystem);
			m_BaseEventData.Reset();
			return m_BaseEventData;
		}

		protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
		{
			if (m_AxisEventData == null)
				m_AxisEventData = new AxisEventData(eventSystem);
			m_AxisEventData.Reset();
			m_AxisEventData.moveVector = new Vector2(x, y);
			m_AxisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
			return m_AxisEventData;
		}

		protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
		{
			if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone)
				return MoveDirection.None;
			if (Mathf.Abs(x) > Mathf.Abs(y))
				return x > 0 ? MoveDirection.Right : MoveDirection.Left;
			return y > 0 ? MoveDirection.Up : MoveDirection.Down;
		}

		protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
		{
			if (newEnterTarget != null && currentPointerData.pointerEnter == newEnterTarget)
				return;
			// Every hovered object gets an exit event and every ancestor of the new target gets an
			// enter event, even objects that the old and new targets share. Unity instead stops
			// both walks at the common ancestor.
			foreach (GameObject hovered in currentPointerData.hovered.ToArray())
				ExecuteEvents.Execute(hovered, currentPointerData, ExecuteEvents.pointerExitHandler);
			currentPointerData.hovered.Clear();
			currentPointerData.pointerEnter = newEnterTarget;
			for (Transform t = newEnterTarget != null ? newEnterTarget.transform : null; t != null; t = t.parent)
			{
				ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
				currentPointerData.hovered.Add(t.gameObject);
			}
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;

		public class MouseButtonEventData
		{
			public PointerEventData.FramePressState buttonState;
			public PointerEventData buttonData;

			public bool PressedThisFrame() => buttonState == PointerEventData.FramePressState.Pressed || buttonState == PointerEventData.FramePressState.PressedAndReleased;
			public bool ReleasedThisFrame() => buttonState == PointerEventData.FramePressState.Released || buttonState == PointerEventData.FramePressState.PressedAndReleased;
		}

		public class ButtonState
		{
			public PointerEventData.InputButton button;
			public MouseButtonEventData eventData = new MouseButtonEventData();
		}

		public class MouseState
		{
			readonly List<ButtonState> states = new List<ButtonState>();

			public ButtonState GetButtonState(PointerEventData.InputButton button)
			{
				foreach (ButtonState state in states)
					if (state.button == button)
						return state;
				ButtonState created = new ButtonState { button = button };
				states.Add(created);
				return created;
			}
		}

		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
		readonly MouseState m_MouseState = new MouseState();

		protected bool GetPointerData(int id, out PointerEventData data, bool create)
		{
			if (!m_PointerData.TryGetValue(id, out data) && create)
			{
				data = new PointerEventData(eventSystem) { pointerId = id };
				m_PointerData.Add(id, data);
				return true;
			}
			return false;
		}

		protected PointerEventData GetLastPointerEventData(int id)
		{
			PointerEventData data;
			GetPointerData(id, out data, false);
			return data;
		}

		protected virtual MouseState GetMousePointerEventData(int id)
		{
			PointerEventData leftData;
			bool created = GetPointerData(kMouseLeftId, out leftData, true);
			leftData.Reset();
			Vector2 pos = Input.mousePosition;
			if (created)
				leftData.position = pos;
			leftData.delta = pos - leftData.position;
			leftData.position = pos;
			// Scroll is always zero and the raycast always hits nothing, so ProcessMove never
			// hovers anything. Unity reads the scroll wheel, raycasts at the pointer and also
			// fills the right and middle buttons.
			leftData.scrollDelta = Vector2.zero;
			leftData.button = PointerEventData.InputButton.Left;
			leftData.pointerCurrentRaycast = new RaycastResult();

			bool pressed = Input.GetMouseButtonDown(0), released = Input.GetMouseButtonUp(0);
			MouseButtonEventData state = m_MouseState.GetButtonState(PointerEventData.InputButton.Left).eventData;
			state.buttonData = leftData;
			state.buttonState = pressed && released ? PointerEventData.FramePressState.PressedAndReleased
				: pressed ? PointerEventData.FramePressState.Pressed
				: released ? PointerEventData.FramePressState.Released
				: PointerEventData.FramePressState.NotChanged;
			return m_MouseState;
		}

		protected virtual void ProcessMove(PointerEventData pointerEvent)
		{
			HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
		}

		protected virtual void ProcessDrag(PointerEventData pointerEvent)
		{
			// Any nonzero movement with a drag target sends a drag event at once. Unity first
			// checks the drag threshold and sends a begin-drag event.
			if (pointerEvent.pointerDrag == null || pointerEvent.delta.sqrMagnitude == 0f)
				return;
			pointerEvent.dragging = true;
			ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
		}

		protected void ClearSelection()
		{
			BaseEventData baseEventData = GetBaseEventData();
			foreach (PointerEventData pointer in m_PointerData.Values)
				HandlePointerExitAndEnter(pointer, null);
			m_PointerData.Clear();
			eventSystem.SetSelectedGameObject(null, baseEventData);
		}

		protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
		{
			GameObject selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
			if (selectHandlerGO != eventSystem.currentSelectedGameObject)
				eventSystem.SetSelectedGameObject(null, pointerEvent);
		}
	}
}
