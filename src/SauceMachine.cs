/*
 * Fires paint bullets for the gamepad buttons whose paint powers are unlocked by progression, then
 * blocks further shots for a delay. Fire maps the button to a paint type, takes a bullet from
 * PaintBullet's pool and launches it from the player's gun anchor. It then sets a countdown, which
 * a coroutine started on Start or ResetActor decrements every frame until CanShoot turns true
 * again. ForceFireDelay sets that countdown directly.
 */
using UnityEngine;
using System.Collections;
using CysaTra.Inputs;

public class SauceMachine : GameActor
{
    public ControllerData CD { get { return _cd; } set { _cd = value; } }
    public bool water { get; set; }
    public bool stickyPaint { get; set; }
    public bool bouncyPaint { get; set; }
    public bool CanShoot { get; private set; }

    ControllerData _cd;
    float fireElapsedTime;
    
    public override void ResetActor()
    {
        StopAllCoroutines();
        CanShoot = true;
        StartCoroutine(Coroutine_UpdateFireDelay());
    }

    protected override void Start()
    {
        base.Start();
        InitializePowers();
        StartCoroutine(Coroutine_UpdateFireDelay());
    }

    /// <summary>
    /// Skill are progression based, should only be manually calls in
    /// TestLevel scenario {this script} and Hub system.
    /// </summary>
    public void InitializePowers()
    {
        // Thresholds stack: a progression of 3 unlocks water and sticky paint but not bouncy
        // paint. The value comes from player data when the hub is loaded, otherwise from the
        // level's metadata.
        water = Hub.IsLoaded ? ((int)GD.CurrentPlayerData.Progression > 1) : ((int)GD.CurrentLevelMetaData.progression > 1);
        stickyPaint = Hub.IsLoaded ? ((int)GD.CurrentPlayerData.Progression > 2) : ((int)GD.CurrentLevelMetaData.progression > 2);
        bouncyPaint = Hub.IsLoaded ? ((int)GD.CurrentPlayerData.Progression > 3) : ((int)GD.CurrentLevelMetaData.progression > 3);
    }

    public PaintBullet Fire(Vector3 dir, InputGamepadButton button)
    {
        if (!CanShoot) return null;

        PaintType p;
        // A button whose power is locked returns null without starting the fire delay.
        if (button == InputGamepadButton.Back && stickyPaint)
            p = PaintType.StickyPaint;
        else if (button == InputGamepadButton.Menu && bouncyPaint)
            p = PaintType.BouncyPaint;
        else if(button == InputGamepadButton.AltAction && water)
            p = PaintType.Water;
        else return null;

		PaintBullet paint = PaintBullet.GetBullet(p);

		//Checks if paint bullet is valid
        if (!paint) return null;

        paint.transform.position = PlayerController.Instance.GunProjectileAnchor;
        paint.Sender = PlayerController.Instance.gameObject;
        paint.Launch(dir, CD.BulletVelocity);

        CanShoot = false;
        // For example, a FireDelayMin of 0.5 keeps CanShoot false for about 30 frames at 60 fps.
        fireElapsedTime = CD.FireDelayMin;
        return paint;
    }
    IEnumerator Coroutine_UpdateFireDelay()
    {
        fireElapsedTime = 0;
        CanShoot = true;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Zero means no countdown is running.
            if (fireElapsedTime != 0)
            {
                fireElapsedTime -= Time.deltaTime;
                if (fireElapsedTime <= 0)
                {
                    CanShoot = true;
                    fireElapsedTime = 0;
                }
            }
        }
    }
    /// <summary>
    /// Uses the same button-to-power mapping as Fire, but ignores CanShoot and bullet availability.
    /// </summary>
    public bool RequestedShootAvailable(InputGamepadButton button)
    {
        return ((button == InputGamepadButton.Back && stickyPaint) || (button == InputGamepadButton.Menu && bouncyPaint) || (button == InputGamepadButton.AltAction && water));
    }
    /// <summary>
    /// Only sets the countdown and leaves CanShoot as it is, so it delays the moment CanShoot turns
    /// true rather than blocking a shot by itself.
    /// </summary>
    public void ForceFireDelay(float delay)
    {
        fireElapsedTime = delay;
    }
}
