/*
 * Confirmation-free message panel reachable through the static Instance; it starts hidden, and
 * Show switches it on or off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEnoughMsg : MonoBehaviour
{
	public static UIEnoughMsg Instance;


	#region Unity methods
	void Awake()
	{
		Instance = this;
		gameObject.SetActive(false);
	}
	#endregion


	#region Actions
	public void Show(bool yes)
	{
		gameObject.SetActive(yes);
	}

	public bool IsActive
	{
		get
		{
			// activeInHierarchy is false while any parent is inactive, even after Show(true).
			return gameObject.activeInHierarchy; 
		}
	}
	#endregion
}
