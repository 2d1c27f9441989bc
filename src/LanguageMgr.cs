using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Text;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif


using CysaTra.PlatformSpecific.Steam;

public static class LanguageMgr
{
    /// <summary>
    /// Maximum language.
    /// </summary>
    public const int MaxLanguage = 9; // Increase this number each time a language is added/removed

    public static string GetCurrentLanguage()
    {
        return GetLangEnum().ToString();
    }

    static bool lang_overriden = false;
    static GameLanguages override_lang = GameLanguages.English;

    public static GameLanguages GetLangEnum()
    {
        if (lang_overriden)
        {
            return override_lang;
        }

        if(SteamCore.instance != null && SteamCore.instance.IsSteamAvailable())
        {
            string lang = SteamCore.instance.GetSteamLang();
            return lang == "english" ? GameLanguages.English : lang == "french" ? GameLanguages.French : lang == "italian" ? GameLanguages.Italian : lang == "german" ? GameLanguages.German : lang == "spanish" ? GameLanguages.Spanish : lang == "brazilian" ? GameLanguages.Brazilian : lang == "russian" ? GameLanguages.Russian : lang == "schinese" ? GameLanguages.Chinese : lang == "japanese" ? GameLanguages.Japanese : GameLanguages.English;
        }
        else
        {
            switch (Application.systemLanguage)//Get the player's language.
            {
                case SystemLanguage.English: //English
                    return GameLanguages.English;
                case SystemLanguage.French://French
                    return GameLanguages.French;
                case SystemLanguage.Italian: //Italian
                    return GameLanguages.Italian;
                case SystemLanguage.German://German
                    return GameLanguages.German;
                case SystemLanguage.Spanish://Spanish
                    return GameLanguages.Spanish;
                case SystemLanguage.Portuguese: //Brazilian
                    return GameLanguages.Brazilian;
                case SystemLanguage.Russian: //Russian
                    return GameLanguages.Russian;
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.Chinese: //Chinese    
                    return GameLanguages.Chinese;
                case SystemLanguage.Japanese: //Japanese
                    return GameLanguages.Japanese;
            }
        }

        return  GameLanguages.English; //English by default
    }

    public static void SetOverrideLanguage(GameLanguages lang)
    { 
        lang_overriden = true;
        override_lang = lang;
    }

    public static void ClearLanguageCache()
    {
        LanguageMgr.Categories = new Dictionary<string, LanguageCategoryContainer>();
    }

    public static LanguageCategoryContainer LoadCategoryAndGetRef(string Category, bool byLocEditor = false)
    {
        if(!byLocEditor)
            if (LanguageMgr.Categories.ContainsKey(Category))
                LanguageMgr.Categories.Remove(Category); //Get rid of the current category, and reload it entirely, this way we minimize losses when not using the static accessor on the right language.

		for (int i = 0; i <= 9; i++)
        {
            LanguageMgr.LoadCategory(Category, (GameLanguages)i);//Load up directly the categories
        }

        return LanguageMgr.Categories[Category];
    }

    /// <summary>
    /// Loads the Specified Category for the selected language, and create it by default in /StreamingAssets/Languages/Categoryname.LANGUAGE.txt
    /// </summary>
    /// <param name="Category"></param>
    /// <param name="Lang"></param>
    public static void LoadCategory(string Category, GameLanguages Lang, bool firstchance = true)
    {
        if ((Application.isPlaying) && LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang.ToString()) && firstchance) //If already loaded and playing, just don't bother reloading
        { //But if not playing, there might be changes since last build.
            return;
        }

        
        MemoryStream file_stream_mem = null;
        FileStream fileStream = null;
        try
        {
            fileStream = new FileStream((Application.streamingAssetsPath + LanguageMgr.language_path + Category + "." + Lang.ToString() + ".txt"), FileMode.Open, FileAccess.Read);
            
            if (!LanguageMgr.Categories.ContainsKey(Category))
            {
                LanguageMgr.Categories.Add(Category, new LanguageCategoryContainer());
            }

            byte[] buffer = new byte[fileStream.Length];
            fileStream.Read(buffer, 0, (int)fileStream.Length);
            file_stream_mem = new MemoryStream(buffer);
            fileStream.Close();
            fileStream = null;
        }
        catch (Exception)
        {
            //Creating a new category
            if (firstchance)
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                fileStream = new FileStream((Application.streamingAssetsPath + LanguageMgr.language_path + Category + "." + Lang.ToString() + ".txt"), FileMode.OpenOrCreate);

                LanguageCategoryEntry testentry = new LanguageCategoryEntry();
                testentry.ContainerFile = Category;
                XmlWriter writer = XmlWriter.Create(fileStream, new System.Xml.XmlWriterSettings() { Indent = true, OmitXmlDeclaration = false, Encoding = Encoding.UTF8 });
                XmlSerializer serializer = new XmlSerializer(typeof(LanguageCategoryEntry));
                serializer.Serialize(writer, testentry);

                fileStream.Close();

                if (file_stream_mem != null)
                {
                    file_stream_mem.Close();
                }
                LoadCategory(Category, Lang, false);
            }
            return;
        }
        
        if (file_stream_mem != null)
        {
            XmlReader reader = XmlReader.Create(file_stream_mem, new System.Xml.XmlReaderSettings() { });
            XmlSerializer serializer = new XmlSerializer(typeof(LanguageCategoryEntry));
            LanguageCategoryEntry entry = serializer.Deserialize(reader) as LanguageCategoryEntry;
            entry.ContainerFile = Category;
            file_stream_mem.Close();

            if (!LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang.ToString()))
            {
                LanguageMgr.Categories[Category].Sub_Entries.Add(Lang.ToString(), entry);
            }
        }
        else
        {
            return;
        }
    }
    
    /// <summary>
    /// Sets a string to the current language
    /// </summary>
    /// <returns>The string by identifier.</returns>
    /// <param name="Category">Category[.ID] (dots dont appear in file)</param>
    public static bool SetStringById(String Id, String Value, string Lang = null)
    {
        Lang = Lang == null ? LanguageMgr.GetCurrentLanguage() : Lang;
        String[] Entry_split = Id.Split(new Char[] { '.' }, 2);
        if (Entry_split.Length <= 1) //Invalid code
            return false;
        bool differs = false;

        string Category = Entry_split[0];
        string EntryId = Entry_split[1];

        if ((LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang) && LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.ContainsKey(EntryId)
            && LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries[EntryId] == Value))
        {
            differs = true;
        }

        if (LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))
        {
            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.ContainsKey(EntryId))
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries[EntryId] = Value;
            }
            else
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.Add(EntryId, Value);
            }

            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified == null)
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified = new SerializableDictionary<string, DateTime>();
            }

            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified.ContainsKey(EntryId))
            {
                if (!differs)
                {
                    LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified[EntryId] = DateTime.Now; //We havent found modified files, we can add new modifs.
                }
            }
            else
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified.Add(EntryId, DateTime.Now);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Create if the ID doesnt exist
    /// </summary>
    /// <returns>The string by identifier.</returns>
    /// <param name="Category">Category[.ID] (dots dont appear in file)</param>
    public static bool InsertStringById(String Id, String Value, string Lang = null)
    {
        Lang = Lang == null ? LanguageMgr.GetCurrentLanguage() : Lang;
        String[] Entry_split = Id.Split(new Char[] { '.' }, 2);
        if (Entry_split.Length <= 1) //Invalid code
            return false;
        bool differs = false;

        string Category = Entry_split[0];
        string EntryId = Entry_split[1];

        if ((LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang) && LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.ContainsKey(EntryId)
            && LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries[EntryId] == Value))
        {
            differs = true;
        }

        if (!LanguageMgr.Categories.ContainsKey(Category))
        {
            LanguageMgr.Categories.Add(Category, new LanguageCategoryContainer());
        }
        LoadIfKnown(Category, Lang);
        if (!LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))
        {
            LanguageMgr.Categories[Category].Sub_Entries.Add(Lang, new LanguageCategoryEntry());
        }

        if (LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))
        {
            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.ContainsKey(EntryId))
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries[EntryId] = Value;
            }
            else
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.Add(EntryId, Value);
            }

            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified == null)
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified = new SerializableDictionary<string, DateTime>();
            }

            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified.ContainsKey(EntryId))
            {
                if (!differs)
                {
                    LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified[EntryId] = DateTime.Now; //We havent found modified files, we can add new modifs.
                }
            }
            else
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified.Add(EntryId, DateTime.Now);
            }

            FileStream fileStream = new FileStream((Application.streamingAssetsPath + LanguageMgr.language_path + Category + "." + Lang + ".txt"), FileMode.Create);

            XmlSerializer serializer = new XmlSerializer(typeof(LanguageCategoryEntry));
            MemoryStream memory_stream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(memory_stream, new System.Xml.XmlWriterSettings() { Indent = true, OmitXmlDeclaration = false, Encoding = Encoding.UTF8 });
            serializer.Serialize(writer, LanguageMgr.Categories[Category].Sub_Entries[Lang]); //Serialize category

            byte[] buffer = memory_stream.ToArray();
            fileStream.Write(buffer, 0, buffer.Length);

            fileStream.Close();

            return true;
        }
        return false;
    }

    /// <summary>
    /// Saves the specified category.
    /// </summary>
    /// <returns><c>true</c>, if category was saved, <c>false</c> otherwise.</returns>
    /// <param name="Category">Category.</param>
    public static bool SaveCategory(string Category, string Lang = null)
    {
        Lang = Lang == null ? LanguageMgr.GetCurrentLanguage() : Lang;
        
        if (!LanguageMgr.Categories.ContainsKey(Category))
        {
            LanguageMgr.Categories.Add(Category, new LanguageCategoryContainer());
        }
        LoadIfKnown(Category, Lang);
        if (!LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))
        {
            LanguageMgr.Categories[Category].Sub_Entries.Add(Lang, new LanguageCategoryEntry());
        }

        if (LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))
        {            
            FileStream fileStream = new FileStream((Application.streamingAssetsPath + LanguageMgr.language_path + Category + "." + Lang + ".txt"), FileMode.Create);

            XmlSerializer serializer = new XmlSerializer(typeof(LanguageCategoryEntry));
            MemoryStream memory_stream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(memory_stream, new System.Xml.XmlWriterSettings() { Indent = true, OmitXmlDeclaration = false, Encoding = Encoding.UTF8 });
            serializer.Serialize(writer, LanguageMgr.Categories[Category].Sub_Entries[Lang]); //Serialize category

            byte[] buffer = memory_stream.ToArray();
            fileStream.Write(buffer, 0, buffer.Length);

            fileStream.Close();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes a string by its unique ID from a category.
    /// (Ex: RemoveStringById("PUPPET.hourglass") )
    /// </summary>
    /// <returns><c>true</c>, if string by identifier was removed, <c>false</c> otherwise.</returns>
    /// <param name="Id">Identifier.</param>
    public static bool RemoveStringById(String Id)
    {
        return true;
    }

    private static void LoadIfKnown(string Category, string Lang)
    {
        if (!LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang) && Enum.IsDefined(typeof(GameLanguages), Lang))
            LanguageMgr.LoadCategory(Category, (GameLanguages)Enum.Parse(typeof(GameLanguages), Lang));
    }

    public static bool DeleteStringById(String Id, string Lang = null)
    {
        Lang = Lang == null ? LanguageMgr.GetCurrentLanguage() : Lang;
        String[] Entry_split = Id.Split(new Char[] { '.' }, 2);
        if (Entry_split.Length <= 1) //Invalid code
            return false;

        string Category = Entry_split[0];
        string EntryId = Entry_split[1];

        if (!LanguageMgr.Categories.ContainsKey(Category))
        {
            LanguageMgr.Categories.Add(Category, new LanguageCategoryContainer());
        }
        LoadIfKnown(Category, Lang);
        if (!LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))
        {
            LanguageMgr.Categories[Category].Sub_Entries.Add(Lang, new LanguageCategoryEntry());
        }
        if (LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))
        {
            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.ContainsKey(EntryId))
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].Entries.Remove(EntryId);
            }

            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified == null)
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified = new SerializableDictionary<string, DateTime>();
            }

            if (LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified.ContainsKey(EntryId))
            {
                LanguageMgr.Categories[Category].Sub_Entries[Lang].LastModified.Remove(EntryId);
            }

            FileStream fileStream = new FileStream((Application.streamingAssetsPath + LanguageMgr.language_path + Category + "." + Lang + ".txt"), FileMode.Create);

            XmlSerializer serializer = new XmlSerializer(typeof(LanguageCategoryEntry));
            MemoryStream memory_stream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(memory_stream, new System.Xml.XmlWriterSettings() { Indent = true, OmitXmlDeclaration = false, Encoding = Encoding.UTF8 });
            serializer.Serialize(writer, LanguageMgr.Categories[Category].Sub_Entries[Lang]); //Serialize category

            byte[] buffer = memory_stream.ToArray();
            fileStream.Write(buffer, 0, buffer.Length);

            fileStream.Close();

            return true;
        }

        return false;
    }

    public static Dictionary<String, LanguageCategoryContainer> Categories = new Dictionary<string, LanguageCategoryContainer>();

    public static string language_path = "/Languages/";
    public static string language_directory = "/Languages";


    /// <summary>
    /// Returns a String by its unique id or the Id itself in case of failure.
    /// (For instance : GetStringById("PUPPET.hourglass") will return the text contained in the Language file "PUPPET.[Language].txt".
    /// 
    /// </summary>
    /// <returns>The corresponding string, which is valid in the current language enforced.</returns>
    /// <param name="Id">Identifier.</param>
    public static string GetStringById(String Id, bool OverrideGameLang = false, GameLanguages OverrideLang = GameLanguages.English)
    {
        if (Id == null)
            return "NULL";
        string Lang = OverrideGameLang ? OverrideLang.ToString() : LanguageMgr.GetCurrentLanguage(); //We shouldnt use this in many locations because of the expensive loops.
        String[] Entry_split = Id.Split(new Char[] { '.' }, 2);
        if (Entry_split.Length <= 1) //Invalid code
            return Id;

        string Category = Entry_split[0];
        string EntryId = Entry_split[1];

		MemoryStream file_stream_mem = null;
		FileStream fileStream = null;

        
        if (Application.isPlaying) //in edit mode, just don't try to load languages, they might not be updated. (Causing a huge slowdown when opening files.)
        {

            foreach (GameLanguages l in Enum.GetValues(typeof(GameLanguages)))
            {
                LanguageMgr.LoadCategory(Category, l, true); //Preload all of the languages, so we can access the languages without reload (avoid problems in-game where a language is not loaded on category change)
            }
        }

        try { 
            if ((LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))) //It's already pre-loaded, just return the string.
            {
                if ((LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang) && LanguageMgr.Categories[Category].Sub_Entries[Lang].GetStringById(EntryId) != String.Empty)) //Empty string is considered the same as null
                return LanguageMgr.Categories[Category].Sub_Entries[Lang].GetStringById(EntryId);
                else
                {
                    return LanguageMgr.Categories[Category].Sub_Entries[GameLanguages.English.ToString()].GetStringById(EntryId);
                }
            }

            fileStream = new FileStream((Application.streamingAssetsPath + LanguageMgr.language_path + Category + "." + Lang + ".txt"), FileMode.Open, FileAccess.Read);

            
            if (!LanguageMgr.Categories.ContainsKey(Category))
            {
                LanguageMgr.Categories.Add(Category, new LanguageCategoryContainer());
            }

            byte[] buffer = new byte[fileStream.Length];
            fileStream.Read(buffer, 0, (int)fileStream.Length);
            file_stream_mem = new MemoryStream(buffer);

            fileStream.Close();
            fileStream = null;
        }
        catch (Exception) //Most probably a file not found to open.
        {
            if (fileStream != null)
            {
                fileStream.Close();
            }


            foreach (GameLanguages l in Enum.GetValues(typeof(GameLanguages)))
            {
                LanguageMgr.LoadCategory(Category, l, true); //Preload all of the languages, so we can access the languages without reload (avoid problems in-game where a language is not loaded on category change)
            }


            try
            {
                if ((LanguageMgr.Categories.ContainsKey(Category) && LanguageMgr.Categories[Category].Sub_Entries.ContainsKey(Lang))) //It's already pre-loaded, just return the string.
                {
                    if (LanguageMgr.Categories[Category].Sub_Entries[Lang].GetStringById(EntryId) != String.Empty) //Empty string is considered the same as null
                        return LanguageMgr.Categories[Category].Sub_Entries[Lang].GetStringById(EntryId);
                    else
                    {
                        return LanguageMgr.Categories[Category].Sub_Entries[GameLanguages.English.ToString()].GetStringById(EntryId);
                    }
                }
            }
            catch(Exception)
            {

            }

            return Id;
        }
        
        if (file_stream_mem != null)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LanguageCategoryEntry));
            XmlReader reader = XmlReader.Create(file_stream_mem, new System.Xml.XmlReaderSettings() { });
            LanguageCategoryEntry entry = serializer.Deserialize(reader) as LanguageCategoryEntry;

            LanguageMgr.Categories[Category].Sub_Entries.Add(Lang, entry); 

            file_stream_mem.Close();
            return entry.GetStringById(EntryId);
        }
        else
        {
            return Id;
        }
    }
}

/// <summary>
/// The file correspondant to a Category. for instance, PUPPET will become PUPPET.English.txt, PUPPET.French.txt..., one entry for each language.
/// </summary>
public class LanguageCategoryContainer
{
    public LanguageCategoryContainer()
    {
        Sub_Entries = new Dictionary<string, LanguageCategoryEntry>();
    }

    public Dictionary<string, LanguageCategoryEntry> Sub_Entries;
}
