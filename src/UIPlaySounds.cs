/*
 * Plays UI sounds for the Selectable on the same object: a select sound when it gains focus and,
 * on submit, one of two click sounds chosen by isBack.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

	public class UIPlaySounds : MonoBehaviour, ISelectHandler, ISubmitHandler
	{
        public bool isBack;

		Selectable m_Selectable;


		void Awake()
		{
			m_Selectable = GetComponent<Selectable>();
		}

		public void OnSubmit(BaseEventData eventData)
		{
			// A non-interactable control makes no sound on submit.
			if (!m_Selectable.interactable)
			{
				return;
			}

            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayFX(isBack ? GameData.Instance.HUDData.sound_itemClick : GameData.Instance.HUDData.sound_itemClickBack);
		}

        public void OnSelect(BaseEventData evData)
        {
            // The sound is skipped if either singleton or HUDData is missing.
            if (GameData.Instance != null && AudioManager.Instance != null && GameData.Instance.HUDData != null)
                AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemSelect);
        }
	}
