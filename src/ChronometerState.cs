/// <summary>
/// Chronometer states: off, running or finished, with Off at 0.
/// </summary>
public enum ChronometerState
{
	Off,
	Running,
	Finished
}
