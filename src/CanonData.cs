/*
 * A ScriptableObject asset of editor-tuned values for the canon: bullet scale, projectile
 * velocities, an offset vector, trail and line renderers, shot feedbacks and a delay, each with a
 * default.
 */
using UnityEngine;

public class CanonData : ScriptableObject
{
    #region Variables
    public float BulletStartScale = 0.5f;
    public float ProjectileVelocity = 60;
    public float ProjectileVelocity_Antiwater = 30;

    public Vector3 ProjectileOffset = new Vector3(2.6f, -0.1f, 0);

    public TrailRenderer BulletTrail;
    public TrailRenderer BulletTrail_Antiwater;

    public Feedback PaintShot;
    public Feedback PaintShot_Antiwater;

    public LineRenderer Line;

    public float AniwaterAnounceDelay = 0.25f;
    #endregion
}
