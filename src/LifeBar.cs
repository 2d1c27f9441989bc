/*
 * Shrinks or grows a sprite bar along Y between the starting scale and position it records in
 * Start and the inspector-set end values, driven by a ratio from callers. Start must run before
 * Color, ResetActor, UpdateSize or GetExtremity, since all of them use the SpriteRenderer it
 * fetches.
 */
using UnityEngine;

public class LifeBar : GameActor
{
	public float endY;
	public float endScaleY;

	private SpriteRenderer barSprite;
    private float initY;
    private float initScaleY;

	#region Accessors
	public Color Color
	{
		set
		{
			barSprite.color = value;
		}
	}
	#endregion
	
	
	/// <summary>
	/// Puts the bar back to the scale and position captured in Start, leaving X and Z as they are.
	/// </summary>
	public override void ResetActor ()
	{
		barSprite.transform.localScale = new Vector3(barSprite.transform.localScale.x, initScaleY, barSprite.transform.localScale.z);
		barSprite.transform.localPosition = new Vector3(barSprite.transform.localPosition.x, initY, barSprite.transform.localPosition.z);
	}

	#region Unity Methods
	protected override void Start () 
	{
		base.Start();

        barSprite = GetComponent<SpriteRenderer>();

        initY = barSprite.transform.localPosition.y;
        initScaleY = barSprite.transform.localScale.y;	
	}
	#endregion
	
	/// <summary>
	/// Mathf.Lerp clamps ratio to 0..1, so 0 gives the start values and 1 gives the end ones; with
	/// a start scale of 1, an end scale of 0 and a ratio of 0.25, the Y scale is 0.75.
	/// </summary>
	public void UpdateSize(float ratio)
	{
		barSprite.transform.localScale = new Vector3(barSprite.transform.localScale.x, Mathf.Lerp(initScaleY, endScaleY, ratio), barSprite.transform.localScale.z);
		barSprite.transform.localPosition = new Vector3(barSprite.transform.localPosition.x, Mathf.Lerp(initY, endY, ratio), barSprite.transform.localPosition.z);
	}
	
	/// <summary>
	/// Gives the maximum corner of the sprite's world-space bounds.
	/// </summary>
	public Vector3 GetExtremity()
	{
		return barSprite.bounds.max;
	}
}
