/// <summary>
/// Ten selectable languages in a fixed order, so English is 0 and Japanese is 9.
/// </summary>
public enum GameLanguages
{
	English,
	French,
	Italian,
	German,
	Spanish,
	Brazilian,
	Russian,
	Chinese,
	Korean,
	Japanese
}
