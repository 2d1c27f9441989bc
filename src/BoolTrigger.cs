/*
 * Base for triggers that drive one boolean per linked object. The operation field chooses how a
 * notification changes that value. When clients are reinitialised, the trigger restores the value
 * recorded at first initialisation.
 */
using UnityEngine;


public abstract class BoolTrigger : Trigger
{
	public BoolOperation operation;

	protected bool[] initialValue;

	#region methods
	protected abstract void SetBool(int clientIndex, bool val, bool initOrReinit);
	protected abstract bool GetBool(int clientIndex);
	#endregion
	
	#region overrides
	protected override void InitClient (int clientIndex)
	{
		base.InitClient(clientIndex);
		// Restores the captured value, flagged as init so subclasses can clear state; skipped on
		// the first pass and for NoReset triggers.
		if(!firstInitialisation && !NoReset)
			SetBool(clientIndex, initialValue[clientIndex], true);
	}
	protected override void NotifyClient (int clientIndex)
	{
		// Notifications are ignored while this trigger's object is inactive in the hierarchy.
		if(!gameObject.activeInHierarchy)
		return;

		switch(operation)
		{
			case BoolOperation.Switch:
			SetBool(clientIndex, !GetBool(clientIndex), false);
			break;
			
			case BoolOperation.ForceTRUE:
			SetBool(clientIndex, true, false);
			break;
			
			case BoolOperation.ForceFALSE:
			SetBool(clientIndex, false, false);
			break;
		}
	}
	protected override void FirstInitialisation ()
	{
		// Indexed like toTrigger; each entry holds what GetBool reads before
		// base.FirstInitialisation runs.
		initialValue = new bool[toTrigger.Length];
		for(int i = 0; i < toTrigger.Length; i++)
			initialValue[i] = GetBool(i);
		base.FirstInitialisation();
	}
	protected override void DrawIcon ()
	{
		Gizmos.DrawIcon(transform.position, "ActivationIcon.png");
	}
	#endregion    
}
