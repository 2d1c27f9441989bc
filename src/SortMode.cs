/// <summary>
/// Sort keys: by game object, by id, or by creation time.
/// </summary>
public enum SortMode
{
	ByGameObject,
	ById,
	ByCreationTime
}
