/*
 * Drives the "HiglightedBool" animator flag of a non-interactable Selectable so that it still
 * shows a highlight while the EventSystem has it selected.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;


public class SkipNonInteractable : MonoBehaviour
{
	private Selectable m_Selectable;
    private Animator anim;
	
	private void Awake()
	{
		m_Selectable = GetComponent<Selectable>();
        anim = GetComponent<Animator>();
	}
	
    // Update is called once per frame
    void Update()
    {

        // While interactable, this script leaves the animator alone.
        if(m_Selectable.interactable == true)
            return;

        // The flag is only written when it differs from the selection state, so it is not set
        // again on every frame.
        if(HUD.Instance.eventSystem.currentSelectedGameObject == this.gameObject && !anim.GetBool("HiglightedBool"))
        {
            anim.SetBool("HiglightedBool", true);
        }
        else if(HUD.Instance.eventSystem.currentSelectedGameObject != this.gameObject && anim.GetBool("HiglightedBool"))
        {
            anim.SetBool("HiglightedBool", false);
        }
    }
}
