// Stand-in for the engine's clock: advances by a fixed step (1/60 s) each frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		static double scaled, unscaled, levelStart;

		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time => (float)scaled;
		public static float unscaledTime => (float)unscaled;
		public static float timeSinceLevelLoad => (float)(scaled - levelStart);
		public static int frameCount { get; private set; }

		internal static void BeginFrame()
		{
			unscaledDeltaTime = Engine.Step;
			// Exactly step times timeScale, whereas Unity measures the real frame time and caps
			// deltaTime at maximumDeltaTime.
			deltaTime = Engine.Step * timeScale;
		}

		internal static void EndFrame()
		{
			scaled += deltaTime;
			unscaled += unscaledDeltaTime;
			frameCount++;
		}

		internal static void LevelLoaded() { levelStart = scaled; }

		internal static void Reset()
		{
			scaled = unscaled = levelStart = 0;
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
		}
	}
}
