/// <summary>
/// Paint and liquid kinds; None comes last, at 8, not at 0.
/// </summary>
public enum PaintType
{
	StickyPaint,
	BouncyPaint,
	SpeedyPaint,
	Blood,
	BloodPlayer,
	Goldink,
	Water,
	AntiWater,
	None
}
