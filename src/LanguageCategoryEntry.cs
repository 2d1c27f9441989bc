using System;
using System.Xml.Serialization;

/// <summary>
/// One language file of a category, e.g. PUPPET.French.txt, as written and read by XmlSerializer.
/// </summary>
[Serializable]
public class LanguageCategoryEntry
{
	public string ContainerFile;
	public SerializableDictionary<string, string> Entries;
	public SerializableDictionary<string, DateTime> LastModified;

	public LanguageCategoryEntry()
	{
		Entries = new SerializableDictionary<string, string>();
		LastModified = new SerializableDictionary<string, DateTime>();
	}

	/// <summary>
	/// Gives an empty string when the entry is missing, so the caller falls back to English.
	/// </summary>
	public string GetStringById(string Id)
	{
		string value;
		if (Entries.TryGetValue(Id, out value) && value != null)
			return value;
		return String.Empty;
	}
}
