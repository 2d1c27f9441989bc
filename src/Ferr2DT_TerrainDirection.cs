/// <summary>
/// Terrain edge directions; None is set to 100, apart from Top through Bottom at 0 to 3.
/// </summary>
public enum Ferr2DT_TerrainDirection
{
	Top,
	Left,
	Right,
	Bottom,
	None = 100
}
