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
	/// A missing entry throws (KeyNotFoundException): LanguageMgr then gives the id itself. An empty
	/// text makes LanguageMgr fall back to English.
	/// </summary>
	public string GetStringById(string Id)
	{
		return Entries[Id];
	}
}
