/*
 * A ScriptableObject asset of tunables for the chicken actor: detect and attack sounds, gallop
 * feedbacks, delays, move speeds and a lerp coefficient, a jump impulse, life and collectable
 * counts, and void-detection offsets.
 */
using UnityEngine;

public class ChickenData : ScriptableObject
{
    #region Variables
    public SoundEffect SoundEffect_Detect;
    public SoundEffect SoundEffect_Attack;

    public Feedback Feedback_Gallop;
    public Feedback Feedback_GallopPaint;

    public float DelayBeforeBackup = 0.5f;
    public float BackToIdleDelay = -1f;

	public float MoveSpeed = 30f;
	public float MoveSpeed_Idle = 5f;
    public float SpeedLerpCoef = 0.1f;

    public float JumpImpulse = 35f;

	public int Life = 2;

    public int CollectableCount = 1;

    public float VoidDetectionOffset = 4f;
    public float VoidDetectionOffset_Idle = 4f;
    #endregion
}
