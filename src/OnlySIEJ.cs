/*
 * Deactivates its own GameObject on Awake; Update does nothing.
 */
using UnityEngine;

public class OnlySIEJ : MonoBehaviour {

	private void Awake () {
		gameObject.SetActive(false);
	}
	
	void Update () {
	
	}
}
