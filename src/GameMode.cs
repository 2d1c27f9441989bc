/// <summary>
/// Play modes: standard, time attack, and three speedrun variants.
/// </summary>
public enum GameMode
{
	Standard,
	TimeAttack,
	SpeedrunSelfish,
	SpeedrunFull,
	SpeedrunAny
}
