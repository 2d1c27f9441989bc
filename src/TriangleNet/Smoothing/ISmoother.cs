/*
 * Smoothing step, run by calling Smooth with no arguments.
 */
namespace TriangleNet.Smoothing
{
	public interface ISmoother
	{
		void Smooth();
	}
}
