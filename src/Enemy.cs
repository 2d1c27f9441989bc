/// <summary>
/// The four enemy kinds: Shooter, Goombase, Fly and FlyShooter.
/// </summary>
public enum Enemy
{
	Shooter,
	Goombase,
	Fly,
	FlyShooter
}
