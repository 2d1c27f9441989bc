/*
 * Holds Goombase tuning as a serialized asset: move speeds, lerp and wind values, aim delay, life,
 * collectable count, sounds and gallop feedback.
 */
using UnityEngine;

public class GoombaseData : ScriptableObject
{
	public float MoveSpeed = 25f;
	public float MoveSpeed_Idle = 10f;

	public float SpeedLerpCoef = 5f;

	public float WindAcceleration = 50f;

	/// <summary>
	/// The uppercase F suffix gives the same float literal as lowercase f.
	/// </summary>
	public float AimDelay = 0.1F;

	public int Life = 10;

	public int CollectableCount = 6;

	public SoundEffect SoundEffect_Detect;
	public SoundEffect SoundEffect_Attack;

	public Feedback Feedback_Gallop;

	public Feedback Feedback_GallopPaint;

	public float VoidDetectionOffset = 6;
	public float VoidDetectionOffset_Idle = 4;
}
