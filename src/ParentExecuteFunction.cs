using UnityEngine;

/// <summary>
/// Sits on an animated or UI object that other code instantiates; the animation and button events
/// it receives name a function, which is run on parentObject (e.g. a vortex's UnfreezePlayer, a
/// pause menu's Action_Resume).
/// </summary>
public class ParentExecuteFunction : MonoBehaviour
{
	public GameObject parentObject;

	public void ExecuteFunction(string functionName)
	{
		parentObject.SendMessage(functionName);
	}
}
