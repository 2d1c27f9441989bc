/// <summary>
/// Progression stages numbered from 1: None is 1, then Water 2, Stickink 3, Bouncink 4.
/// </summary>
public enum GameProgression
{
	None = 1,
	Water,
	Stickink,
	Bouncink
}
