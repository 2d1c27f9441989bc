// The language assets: the placeholder fonts that HUDData.GetFont loads from Resources for the languages that
// need their own (the texts themselves are the files in src/Data/StreamingAssets/Languages/).
using UnityEngine;

public static class LanguageAssets
{
	public static void Fill(GameData gd)
	{
		foreach (string language in new[] { "Japanese", "Chinese", "Korean", "Russian" })
		{
			Font font = new Font { name = language };
			font.material = new Material { name = language };
			Resources.Register("Fonts/" + language, font);
		}
	}
}
