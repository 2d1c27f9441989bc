/// <summary>
/// Player movement states, from Grounded at 0 to Dead at 9.
/// </summary>
public enum PlayerState
{
	Grounded,
	Jumping,
	Falling,
	StuckToWall,
	StuckToCeiling,
	WallBouncing,
	GroundBouncing,
	Swimming,
	OnGeyser,
	Dead
}
