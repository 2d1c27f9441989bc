/// <summary>
/// Anchor positions for a trail: top, stuck top, left, right, bottom and middle.
/// </summary>
public enum TrailAnchor
{
	Top,
	TopStuck,
	Left,
	Right,
	Bottom,
	Middle
}
