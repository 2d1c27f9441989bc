// Stand-in for the engine's selectable UI controls (Selectable, Button, Toggle, Slider) and their navigation:
// keeps their values and moves the selection between them; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct Navigation
	{
		[System.Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode;
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;

		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}

	public class Selectable : UIBehaviour, IMoveHandler, ISelectHandler, IDeselectHandler
	{
		static readonly List<Selectable> s_List = new List<Selectable>();

		[SerializeField]
		Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField]
		bool m_Interactable = true;

		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>
		/// Returns the flag alone, while Unity's version also turns false when an enclosing
		/// CanvasGroup disallows interaction.
		/// </summary>
		public virtual bool IsInteractable() => m_Interactable;

		protected override void OnEnable()
		{
			base.OnEnable();
			s_List.Add(this);
		}

		protected override void OnDisable()
		{
			s_List.Remove(this);
			base.OnDisable();
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }

		public virtual void OnMove(AxisEventData eventData)
		{
			switch (eventData.moveDir)
			{
				case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
				case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
				case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
				case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
			}
		}

		void Navigate(AxisEventData eventData, Selectable sel)
		{
			if (sel != null && sel.IsActive())
				eventData.selectedObject = sel.gameObject;
		}

		Selectable FindSelectableOn(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return explicitTarget;
			return (m_Navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
		}

		public virtual Selectable FindSelectableOnLeft() => FindSelectableOn(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);
		public virtual Selectable FindSelectableOnRight() => FindSelectableOn(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);
		public virtual Selectable FindSelectableOnUp() => FindSelectableOn(m_Navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);
		public virtual Selectable FindSelectableOnDown() => FindSelectableOn(m_Navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);

		// Automatic navigation: the nearest interactable selectable whose position lies in that direction.
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 pos = transform.position;
			float bestScore = float.NegativeInfinity;
			Selectable bestPick = null;
			foreach (Selectable sel in s_List)
			{
				if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
					continue;
				// Unity measures from the point on this control's rect edge in the given direction
				// to the centre of the other's rect; here both ends are transform positions, so
				// large or offset controls can rank differently.
				Vector3 toSel = sel.transform.position - pos;
				float dot = Vector3.Dot(dir, toSel);
				if (dot <= 0)
					continue;
				float score = dot / toSel.sqrMagnitude;
				if (score > bestScore)
				{
					bestScore = score;
					bestPick = sel;
				}
			}
			return bestPick;
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField]
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		void Press()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}

		/// <summary>
		/// There is no toggle group here, while in Unity a toggle in a group that does not allow
		/// switching off stays on when clicked.
		/// </summary>
		void InternalToggle()
		{
			if (IsActive() && IsInteractable())
				isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	// A horizontal slider: left and right change its value.
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField]
		float m_MinValue;
		[SerializeField]
		float m_MaxValue = 1f;
		[SerializeField]
		float m_Value;
		[SerializeField]
		SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; this.value = m_Value; }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; this.value = m_Value; }
		}

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_Value == v)
					return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}

		/// <summary>
		/// Always a tenth of the range, so 0 to 1 gives 0.1; Unity's slider also has wholeNumbers,
		/// which makes the step 1 and rounds the value, and this stub has neither.
		/// </summary>
		float stepSize => (m_MaxValue - m_MinValue) * 0.1f;

		public override Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();
		public override Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();

		public override void OnMove(AxisEventData eventData)
		{
			if (IsActive() && IsInteractable() && eventData.moveDir == MoveDirection.Left && FindSelectableOnLeft() == null)
				value -= stepSize;
			else if (IsActive() && IsInteractable() && eventData.moveDir == MoveDirection.Right && FindSelectableOnRight() == null)
				value += stepSize;
			else
				base.OnMove(eventData);
		}
	}
}
