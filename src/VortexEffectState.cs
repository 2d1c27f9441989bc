/// <summary>
/// Vortex effect progress: none, half, or finished.
/// </summary>
public enum VortexEffectState
{
	None,
	Half,
	Finish
}
