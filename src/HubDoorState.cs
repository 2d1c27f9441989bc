/// <summary>
/// A hub door's state: locked, unlocked or finished.
/// </summary>
public enum HubDoorState
{
	Locked,
	Unlocked,
	Finished
}
