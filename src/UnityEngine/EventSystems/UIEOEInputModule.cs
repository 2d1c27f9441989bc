using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using CysaTra.Inputs;

namespace UnityEngine.EventSystems
{
    [AddComponentMenu("Event/EOE Input Module")]
    public class UIEOEInputModule : PointerInputModule
    {
        private float m_PrevActionTime;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount = 0;
        private Vector2 m_LastMousePosition;
        private Vector2 m_MousePosition;
		public static UIEOEInputModule instance = null;

        protected UIEOEInputModule()
        {}

        [SerializeField]
        [FormerlySerializedAs("m_AllowActivationOnMobileDevice")]
        private bool m_ForceModuleActive;

        public bool forceModuleActive
        {
            get { return m_ForceModuleActive; }
            set { m_ForceModuleActive = value; }
        }

        [SerializeField]
        private float m_InputActionsPerSecond = 10;

        public float inputActionsPerSecond
        {
            get { return m_InputActionsPerSecond; }
            set { m_InputActionsPerSecond = value; }
        }

        [SerializeField]
        private float m_RepeatDelay = 0.5f;

        public float repeatDelay
        {
            get { return m_RepeatDelay; }
            set { m_RepeatDelay = value; }
        }

        public override void UpdateModule()
        {
            m_LastMousePosition = m_MousePosition;
            m_MousePosition = this.GetMousePosition();
        }
		
		public override bool IsModuleSupported()
		{
			return true;
		}

        public override bool ShouldActivateModule()
        {
            if (!base.ShouldActivateModule())
                return false;

            float press = InputGamePadMgr.GetAxis("Horizontal") != 0.0f ? InputGamePadMgr.GetAxis("Horizontal") : InputGamePadMgr.GetAxis("DPadX") != 0.0f ? InputGamePadMgr.GetAxis("DPadX") : InputGamePadMgr.GetAxis("LeftStickX");
            float mouseY = InputGamePadMgr.GetAxis("Vertical") != 0.0f ? InputGamePadMgr.GetAxis("Vertical") : InputGamePadMgr.GetAxis("DPadY") != 0.0f ? InputGamePadMgr.GetAxis("DPadY") : InputGamePadMgr.GetAxis("LeftStickY");

            var shouldActivate = m_ForceModuleActive;
            shouldActivate |= InputGamePadMgr.GetButtonDown(InputGamepadButton.Action) || Input.GetKeyDown(KeyCode.Return);
            shouldActivate |= InputGamePadMgr.GetButtonDown(InputGamepadButton.Back);
            shouldActivate |= !Mathf.Approximately(press, 0.0f);
            shouldActivate |= !Mathf.Approximately(mouseY, 0.0f);
            shouldActivate |= (m_MousePosition - m_LastMousePosition).sqrMagnitude > 0.0f;
			shouldActivate |= Input.GetMouseButtonDown(0);
            return shouldActivate;
        }

        private Vector3 GetMousePosition()
        {
#if !PS4
            return Input.mousePosition;
#else
            return Vector3.zero;
#endif
        }

		Vector3 m_prevMousePosition;
		
		
		public GameObject m_latestUIKBControllerFocus = null;
		public bool m_latestShouldActivateSourceIsKB = false;
		bool m_deselectOperationDone = false;
		
        private void Update()
        {
			if (m_prevMousePosition != GetMousePosition() || Input.GetKey(KeyCode.Mouse0) || Input.GetKey(KeyCode.Mouse1)
				|| Input.GetKey(KeyCode.Mouse2))
			{
				if (!m_deselectOperationDone && m_prevMousePosition != GetMousePosition() && m_latestUIKBControllerFocus != null)
				{
					if (m_latestUIKBControllerFocus.GetComponent<Selectable>())
					{
						eventSystem.SetSelectedGameObject(this.gameObject);
						m_latestUIKBControllerFocus.GetComponent<Selectable>().OnDeselect(new BaseEventData(eventSystem));
						m_deselectOperationDone = true;
					}
				}
				if (m_latestShouldActivateSourceIsKB)
				{
					this.ClearSelection();
				}
				m_latestShouldActivateSourceIsKB = false;
				m_prevMousePosition = GetMousePosition();
			}
			else if (InputGamePadMgr.AnyKeyDown()
				|| InputGamePadMgr.GetAxis("DPadX") != 0
				|| InputGamePadMgr.GetAxis("DPadY") != 0
				|| InputGamePadMgr.GetAxis("LeftStickX") != 0
				|| InputGamePadMgr.GetAxis("LeftStickY") != 0
				)
			{
				if (!m_latestShouldActivateSourceIsKB)
				{
					this.ClearSelection();
				}
				if (!m_latestShouldActivateSourceIsKB && m_latestUIKBControllerFocus != null)
				{
					eventSystem.SetSelectedGameObject(m_latestUIKBControllerFocus);
				}
				m_latestShouldActivateSourceIsKB = true;
				m_latestUIKBControllerFocus = eventSystem.currentSelectedGameObject;
				m_deselectOperationDone = false;
			}
        }
		
		public void ClickButton(GameObject go)
		{
			SetFocus(go);
			go.GetComponent<Button>().OnSubmit(new BaseEventData(eventSystem));
		}
		
		public void SetFocus(GameObject gobject)
		{
			if (!eventSystem.alreadySelecting)
			{
				eventSystem.SetSelectedGameObject(gobject);
				m_latestUIKBControllerFocus = gobject;
			}
		}
		public void SetKeyboardFocus(GameObject gobject)
		{
			m_latestUIKBControllerFocus = gobject;
		}
		public GameObject GetFocus()
		{
			return eventSystem.currentSelectedGameObject;
		}

        public override void ActivateModule()
        {
			if (m_latestShouldActivateSourceIsKB)
			{
            	m_latestUIKBControllerFocus = eventSystem.currentSelectedGameObject;
			}

            base.ActivateModule();
            m_MousePosition = this.GetMousePosition();
            m_LastMousePosition = this.GetMousePosition();

            var toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null)
                toSelect = eventSystem.firstSelectedGameObject;

            eventSystem.SetSelectedGameObject(toSelect, this.GetBaseEventData());
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            this.ClearSelection();
        }

        public override void Process()
        {
            bool usedEvent = SendUpdateEventToSelectedObject();

            if (eventSystem.sendNavigationEvents)
            {
                if (!usedEvent)
                    usedEvent |= SendMoveEventToSelectedObject();

                if (!usedEvent)
                    SendSubmitEventToSelectedObject();
            }
            ProcessMouseEvent();
        }

        /// <summary>
        /// Process submit keys.
        /// </summary>
        protected bool SendSubmitEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null || (GameManager.Instance != null && GameManager.LockControl == 0 && !GameManager.Instance.Paused && !GameData.IsTRCUILocked))
                return false;

            var data = GetBaseEventData();
            if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Action) || Input.GetKeyDown(KeyCode.Return))
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);

            if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Back))
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);

            return data.used;
        }

        /// <summary>
        /// Get the raw Move Vector
        /// </summary>
        private Vector2 GetRawMoveVector()
        {
            float horiz = InputGamePadMgr.GetAxisRaw("Horizontal") != 0.0f ? -InputGamePadMgr.GetAxisRaw("Horizontal") : InputGamePadMgr.GetAxisRaw("DPadX") != 0.0f ? InputGamePadMgr.GetAxisRaw("DPadX") : InputGamePadMgr.GetAxisRaw("LeftStickX");
            float vert = InputGamePadMgr.GetAxisRaw("Vertical") != 0.0f ? -InputGamePadMgr.GetAxisRaw("Vertical") : InputGamePadMgr.GetAxisRaw("DPadY") != 0.0f ? InputGamePadMgr.GetAxisRaw("DPadY") : InputGamePadMgr.GetAxisRaw("LeftStickY");
            Vector2 returnVector = Vector2.zero;
            returnVector.x = horiz;
            returnVector.y = vert;

            bool xActive = InputGamePadMgr.GetAxisDown("Horizontal") != 0 || InputGamePadMgr.GetAxisDown("DPadX") != 0 || InputGamePadMgr.GetAxisRaw("LeftStickX") != 0.0f;
            bool yActive = InputGamePadMgr.GetAxisDown("Vertical") != 0 || InputGamePadMgr.GetAxisDown("DPadY") != 0 || InputGamePadMgr.GetAxisRaw("LeftStickY") != 0.0f;


            if (xActive)
            {
                if (returnVector.x < 0)
                    returnVector.x = -1;
                if (returnVector.x > 0)
                    returnVector.x = 1;
            }
            if (yActive)
            {
                if (returnVector.y < 0)
                    returnVector.y = -1;
                if (returnVector.y > 0)
                    returnVector.y = 1;
            }

            return returnVector;
        }

		/// <summary>
		/// Process keyboard events.
		/// </summary>
		protected bool SendMoveEventToSelectedObject()
		{
			if (eventSystem.currentSelectedGameObject == null)
				return false;

			var time = Time.unscaledTime;
			var movement = GetRawMoveVector();
			if (Mathf.Approximately(movement.x, 0f) && Mathf.Approximately(movement.y, 0f))
			{
				m_ConsecutiveMoveCount = 0;
				return false;
			}
			
			bool xActive = InputGamePadMgr.GetAxisDown("Horizontal") != 0 || InputGamePadMgr.GetAxisDown("DPadX") != 0 || InputGamePadMgr.GetAxisDown("LeftStickX") != 0;
			bool yActive = InputGamePadMgr.GetAxisDown("Vertical") != 0|| InputGamePadMgr.GetAxisDown("DPadY") != 0 || InputGamePadMgr.GetAxisDown("LeftStickY") != 0;

			// Throttle repeat rate
			bool allow = xActive || yActive;
			
			var similarDir = Vector2.Dot(movement, m_LastMoveVector) > 0;
			if (!allow)
			{
				if (similarDir && m_ConsecutiveMoveCount == 1)
				{
					allow = time > m_PrevActionTime + m_RepeatDelay;
				}
				else
				{
					allow = time > m_PrevActionTime + 1f / m_InputActionsPerSecond;
				}
			}
			if (!allow)
				return false;

			var axisEventData = GetAxisEventData(movement.x, movement.y, 0.6f);
			
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
			if (!similarDir)
				m_ConsecutiveMoveCount = 0;
			m_ConsecutiveMoveCount++;
			m_PrevActionTime = time;
			m_LastMoveVector = movement;
			
			
			return axisEventData.used;
		}
		
        /// <summary>
        /// Process all mouse events.
        /// </summary>
        protected void ProcessMouseEvent()
        {
            ProcessMouseEvent(0);
        }
		
		
		protected override void Awake()
		{
			if(instance != null)
			{
				m_shouldAutoDestroy = true;
				return;
			}
			instance = this;
			m_prevMousePosition = GetMousePosition();
			m_latestShouldActivateSourceIsKB = true;
			base.Awake();
		}
		bool m_shouldAutoDestroy = false;
		protected override void Start()
		{
			if(m_shouldAutoDestroy)
			{
				Destroy(this.gameObject);
				return;
			}
			base.Start();
		}
		
		public PointerEventData FetchLastPointerEventData(int buttonId)
		{
			return base.GetLastPointerEventData(buttonId);
		}

		
		
        protected void ProcessMouseEvent(int id)
        {
			if(m_latestShouldActivateSourceIsKB)
				return;
			
            var mouseData = GetMousePointerEventData(id);
            var leftButtonData = mouseData.GetButtonState(PointerEventData.InputButton.Left).eventData;

            // Process the first mouse button fully
            ProcessMousePress(leftButtonData);
            ProcessMove(leftButtonData.buttonData);
            ProcessDrag(leftButtonData.buttonData);

            if (!Mathf.Approximately(leftButtonData.buttonData.scrollDelta.sqrMagnitude, 0.0f))
            {
                var scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(leftButtonData.buttonData.pointerCurrentRaycast.gameObject);
                ExecuteEvents.ExecuteHierarchy(scrollHandler, leftButtonData.buttonData, ExecuteEvents.scrollHandler);
            }
        }

        /// <summary>
        /// Process the current mouse press.
        /// </summary>
        protected void ProcessMousePress(MouseButtonEventData data)
        {
            var pointerEvent = data.buttonData;
            var currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;

            // PointerDown notification
            if (data.PressedThisFrame())
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
                pointerEvent.useDragThreshold = true;
                pointerEvent.pressPosition = pointerEvent.position;
                pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;

                DeselectIfSelectionChanged(currentOverGo, pointerEvent);

                // search for the control that will receive the press
                // if we can't find a press handler set the press
                // handler to be what would receive a click.
                var newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);

                // didnt find a press handler... search for a click handler
                if (newPressed == null)
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

                float time = Time.unscaledTime;

                if (newPressed == pointerEvent.lastPress)
                {
                    var diffTime = time - pointerEvent.clickTime;
                    if (diffTime < 0.3f)
                        ++pointerEvent.clickCount;
                    else
                        pointerEvent.clickCount = 1;

                    pointerEvent.clickTime = time;
                }
                else
                {
                    pointerEvent.clickCount = 1;
                }

                pointerEvent.pointerPress = newPressed;
                pointerEvent.rawPointerPress = currentOverGo;

                pointerEvent.clickTime = time;

                // Save the drag handler as well
                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);

                if (pointerEvent.pointerDrag != null)
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
            }

            // PointerUp notification
            if (data.ReleasedThisFrame())
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);

                var pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

                if (pointerEvent.pointerPress == pointerUpHandler && pointerEvent.eligibleForClick)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
                }
                else if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
                }

                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;

                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);

                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;

                if (currentOverGo != pointerEvent.pointerEnter)
                {
                    HandlePointerExitAndEnter(pointerEvent, null);
                    HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                }
				eventSystem.SetSelectedGameObject(this.gameObject);
            }
        }

        /// <summary>
        /// Send an update event to the currently selected object.
        /// </summary>
        protected bool SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
                return false;

            var data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }
    }
}
