/// <summary>
/// Music layer slots; note that AMBIANCE0 is 1 but AMBIANCE1 is 7, after MUSIC4 at 6.
/// </summary>
public enum MusicLayerID
{
	ARENA,
	AMBIANCE0,
	MUSIC0,
	MUSIC1,
	MUSIC2,
	MUSIC3,
	MUSIC4,
	AMBIANCE1,
	AMBIANCE2,
	AMBIANCE3,
	AMBIANCE4
}
