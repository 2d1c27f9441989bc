// Stand-in for the engine's event system: keeps the selection and, each frame, lets its active input module process input.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		[SerializeField]
		GameObject m_FirstSelected;
		[SerializeField]
		bool m_sendNavigationEvents = true;

		GameObject m_CurrentSelected;
		BaseInputModule m_CurrentInputModule;
		bool m_SelectionGuard;

		/// <summary>
		/// This property is read-only here. In Unity it has a setter that moves the given system to
		/// the front of the list, so the first enabled system stays current here.
		/// </summary>
		public static EventSystem current => systems.Count > 0 ? systems[0] : null;

		public bool sendNavigationEvents
		{
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject => m_CurrentSelected;
		public bool alreadySelecting => m_SelectionGuard;

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected != m_CurrentSelected)
			{
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
				m_CurrentSelected = selected;
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			}
			m_SelectionGuard = false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = null;
			}
			systems.Remove(this);
			base.OnDisable();
		}

		void ChangeEventModule(BaseInputModule module)
		{
			if (m_CurrentInputModule != null)
				m_CurrentInputModule.DeactivateModule();
			if (module != null)
				module.ActivateModule();
			m_CurrentInputModule = module;
		}

		protected virtual void Update()
		{
			if (current != this)
				return;

			List<BaseInputModule> modules = new List<BaseInputModule>();
			foreach (BaseInputModule module in GetComponents<BaseInputModule>())
				if (module.IsActive())
				{
					module.UpdateModule();
					modules.Add(module);
				}
			if (m_CurrentInputModule != null && !modules.Contains(m_CurrentInputModule))
				ChangeEventModule(null);

			bool changedModule = false;
			foreach (BaseInputModule module in modules)
				if (module.IsModuleSupported() && module.ShouldActivateModule())
				{
					if (m_CurrentInputModule != module)
					{
						ChangeEventModule(module);
						changedModule = true;
					}
					break;
				}
			if (m_CurrentInputModule == null)
				foreach (BaseInputModule module in modules)
					if (module.IsModuleSupported())
					{
						ChangeEventModule(module);
						changedModule = true;
						break;
					}

			if (!changedModule && m_CurrentInputModule != null)
				m_CurrentInputModule.Process();
		}
	}
}
