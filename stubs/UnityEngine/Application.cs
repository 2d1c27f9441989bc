// Stand-in for the engine's application info: data folders next to the build output, platform and language
// (settable by the host), and Quit, which sets a flag the host reads.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		LinuxPlayer = 13,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		PS4 = 25
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42
	}

	public static class Application
	{
		static string persistent;

		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

		/// <summary>A writable folder; the host or tests may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = persistent ?? Path.Combine(AppContext.BaseDirectory, "Persistent");
				Directory.CreateDirectory(p);
				return p;
			}
			// Unity's persistentDataPath is read-only.
			set { persistent = value; }
		}

		/// <summary>
		/// Settable here, unlike Unity's read-only platform.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = FromCulture(CultureInfo.CurrentUICulture);
		/// <summary>
		/// Fixed true, where Unity's is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool runInBackground;

		/// <summary>
		/// Unity closes the player here; this only sets a flag, which Engine.Frames checks before
		/// each frame.
		/// </summary>
		public static void Quit() => Engine.QuitRequested = true;

		static SystemLanguage FromCulture(CultureInfo c)
		{
			switch (c.TwoLetterISOLanguageName)
			{
				case "en": return SystemLanguage.English;
				case "fr": return SystemLanguage.French;
				case "de": return SystemLanguage.German;
				case "it": return SystemLanguage.Italian;
				case "ja": return SystemLanguage.Japanese;
				case "pt": return SystemLanguage.Portuguese;
				case "ru": return SystemLanguage.Russian;
				case "es": return SystemLanguage.Spanish;
				case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				default: return SystemLanguage.Unknown;
			}
		}
	}
}
