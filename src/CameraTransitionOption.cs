/// <summary>
/// Four camera transition options; the middle two tie duration to distance or to offset.
/// </summary>
public enum CameraTransitionOption
{
	Default,
	OffsetDurationFromDistance,
	DistanceDurationFromOffset,
	NoQuickContraint
}
