/// <summary>
/// Five JSON value kinds: string, number, object, array and boolean.
/// </summary>
public enum Ferr_JSONType
{
	String,
	Number,
	Object,
	Array,
	Bool
}
