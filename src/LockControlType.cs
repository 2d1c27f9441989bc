/// <summary>
/// Levels of locking player control, from none up to freezing everything or disabling physics.
/// </summary>
public enum LockControlType
{
	None,
	NoInputs,
	NoInputsNoCamOffset,
	FreezeAll,
	NoInputNoPhysics
}
