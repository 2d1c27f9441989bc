using System;

/// <summary>
/// A text set in the editor by its language id ("Category.Entry"), read in the current language.
/// </summary>
[Serializable]
public class LocalizedString
{
	public string id;

	/// <summary>
	/// An unset id gives an empty string.
	/// </summary>
	public string GetString()
	{
		if (string.IsNullOrEmpty(id))
			return string.Empty;
		return LanguageMgr.GetStringById(id);
	}
}
