// Stand-in for the online-services plugin's types named by src/NexPlugin and src/NexAssets: declarations
// only; a date keeps the values it was made with.
namespace NexPlugin
{
	public class AsyncResult
	{
	}

	public class NpDateTime
	{
		private readonly short year;
		private readonly byte month;
		private readonly byte day;
		private readonly byte hour;
		private readonly byte minute;
		private readonly byte second;

		public NpDateTime(short year, byte month, byte day, byte hour, byte minute, byte second)
		{
			this.year = year;
			this.month = month;
			this.day = day;
			this.hour = hour;
			this.minute = minute;
			this.second = second;
		}
	}
}
