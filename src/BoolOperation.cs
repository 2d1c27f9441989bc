/// <summary>
/// Three ways to change a boolean: switch it, force it true, or force it false.
/// </summary>
public enum BoolOperation
{
	Switch,
	ForceTRUE,
	ForceFALSE
}
