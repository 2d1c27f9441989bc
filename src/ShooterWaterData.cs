/*
 * Holds the water shooter's reskin plus its own shot delay, projectile velocity and aim accuracy.
 * Their defaults equal the same-named fields in ShooterData.
 */
using UnityEngine;

public class ShooterWaterData : ScriptableObject
{
	public ReskinData WaterReskinData;

	public float ShootDelay = 0.25f;
	public float ProjectileVelocity = 45f;

	public float AimAccuracy = 0.15f;
}
