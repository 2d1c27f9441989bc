/// <summary>
/// Three loop modes: stop, loop, or go on to the next.
/// </summary>
public enum Ferr2D_LoopMode
{
	Stop,
	Loop,
	Next
}
