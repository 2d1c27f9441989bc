/// <summary>
/// How a position freeze is applied: manually, automatically, or not at all.
/// </summary>
public enum PositionFreezeType
{
	Manual,
	Auto,
	None
}
