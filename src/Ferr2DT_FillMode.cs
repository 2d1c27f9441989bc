/// <summary>
/// Ways to build terrain fill: closed, skirt, inverted closed, fill-only variants or none.
/// </summary>
public enum Ferr2DT_FillMode
{
	Closed,
	Skirt,
	None,
	InvertedClosed,
	FillOnlyClosed,
	FillOnlySkirt
}
