/*
 * Log severities numbered Info 0, Warning 1, Error 2.
 */
namespace TriangleNet.Log
{
	public enum LogLevel
	{
		Info,
		Warning,
		Error
	}
}
