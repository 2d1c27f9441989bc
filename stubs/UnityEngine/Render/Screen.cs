// Stand-in for the engine's screen, displays, cursor and system information: keep what is set on them.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		static Resolution current = new Resolution { width = 1920, height = 1080 };

		// The modes the display offers; the host may replace them.
		public static Resolution[] resolutions { get; set; } = { current };

		public static int width => current.width;
		public static int height => current.height;
		public static bool fullScreen { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width <= 0 || height <= 0)
				return;
			current.width = width;
			current.height = height;
			fullScreen = fullscreen;
		}
	}

	public class Display
	{
		public static Display[] displays { get; set; } = { new Display() };
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
	}
}
