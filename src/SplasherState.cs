/// <summary>
/// Splasher states: saved, not saved, already saved, or dead.
/// </summary>
public enum SplasherState
{
	Saved,
	NotSaved,
	AlreadySaved,
	Dead
}
