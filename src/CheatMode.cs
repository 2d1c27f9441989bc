/// <summary>
/// Cheat levels, from none through keyboard-only and full to full with camera.
/// </summary>
public enum CheatMode
{
	None,
	KeyboardOnly,
	Full,
	FullAndCamera
}
