/// <summary>
/// Medal tiers numbered from 0 for None up to 4 for Dev.
/// </summary>
public enum Medal
{
	None,
	Bronze,
	Silver,
	Gold,
	Dev
}
