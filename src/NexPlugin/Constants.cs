/*
 * QRESULT_ERROR_BIT is 2^31, so it masks the top bit of a 32-bit result.
 */
namespace NexPlugin
{
	public static class Constants
	{
		public const int NP_VERSION = 100;

		public const uint QRESULT_ERROR_BIT = 2147483648u;
	}
}
