/*
 * Fires the base trigger when the position of toCheck enters this collider's bounds. The check is
 * polled every frame instead of relying on physics trigger events.
 */
using UnityEngine;


public class GenericTrigger : Trigger
{
	#region fields 
	public GameObject toCheck;
	#endregion

	#region properties
	public bool ObjectInside{get; protected set;}
	#endregion

	#region methods
	public override void ResetActor()
	{
		base.ResetActor();
		ObjectInside = false;
	}
	#endregion

	#region overrides
	/// <summary>
	/// Left empty so physics contacts never fire this trigger.
	/// </summary>
	protected override void OnTriggerEnter (Collider col)
	{
	}
	protected override bool IsColliderValid (Collider col)
	{
		return true;
	}
	#endregion

	#region monobehaviour methods
	protected virtual void Update()	
	{
		if(!colliderComponent)
			return;
		
		// Bounds is the axis-aligned box, so a point outside the collider's shape but inside its
		// box still counts.
		if(colliderComponent.bounds.Contains(toCheck.transform.position))
		{
			// Fires once per entry, and leaving clears ObjectInside so that a later entry fires
			// again.
			if(!ObjectInside)
			{
				base.OnTriggerEnter(null);
				ObjectInside = true;
			}
		}
		else if(ObjectInside)
			ObjectInside = false;
	}
	#endregion	

	#region editor
	protected override void DrawIcon()
	{
		Gizmos.DrawIcon(transform.position, "TriggerIcon.png");
	}
	#endregion
}
