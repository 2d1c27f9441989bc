/*
 * Base class for resettable actors. Start subscribes ResetActor to GM.Reset and OnDestroy
 * unsubscribes, so overrides of Start must call base.Start. Setting NoReset always calls
 * OnSetNoReset, letting subclasses pass the flag on. It also offers GD/GM shortcuts and helpers
 * that snap the position to a 2-unit grid.
 */
using UnityEngine;

public abstract class GameActor : MonoBehaviour {

	bool _noReset = false;
	public bool NoReset
	{
		get { return _noReset; }
		set
		{
			_noReset = value;
			OnSetNoReset();
		}
	}
	
	// utility properties
	public static GameData GD { get { return GameData.Instance; } }
	public static GameManager GM { get { return GameManager.Instance; } }

	// utility
	#region AUTOSNAP
	protected void AutoSnap()
	{
		// (int) truncates toward zero. Example: x = 5.3 gives (int)2.65 = 2, so 2 × 2 + 1 = 5; x =
		// -3.2 gives (int)-1.6 = -1, so -1. Z is always forced to 0.
		transform.position =  new Vector3((int)(transform.position.x/2f)*2 + 1, 
		                                  (int)(transform.position.y/2f)*2 + 1, 0);
	}
	protected void AutoSnapX()
	{
		transform.position =  new Vector3((int)(transform.position.x/2f)*2, 
		                                  transform.position.y, 0);
	}
	protected void AutoSnapBottomEdge()
	{
		transform.position =  new Vector3((int)(transform.position.x/2f)*2 + 1, 
		                                  (int)(transform.position.y/2f)*2, 0);
	}
	#endregion
	
	// generic reset
	public abstract void ResetActor();
	protected virtual void OnDestroy()
	{
		GM.Reset -= ResetActor;
	}
	
	#region collectable
	public virtual int GetCollectableCount()
	{
		return 0;
	}
	#endregion
	
	protected virtual void Start()
	{
		GM.Reset += ResetActor;
	}
	
	
	#region generic enter trigger
	public virtual void OnGenericTriggerInit(Trigger source) {}
	public virtual void OnGenericTriggerEnter() {}
	#endregion
	
	protected virtual void OnSetNoReset()
	{
		
	}
}
