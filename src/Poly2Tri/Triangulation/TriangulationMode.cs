/*
 * Triangulation kinds: unconstrained, constrained, or polygon.
 */
namespace Poly2Tri.Triangulation
{
	public enum TriangulationMode
	{
		Unconstrained,
		Constrained,
		Polygon
	}
}
