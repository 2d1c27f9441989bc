// Stand-in for the polygon triangulation library's types named by src/Poly2Tri: declarations only.
namespace Poly2Tri.Triangulation
{
	public class TriangulationPoint
	{
	}

	public abstract class TriangulationContext
	{
	}
}

namespace Poly2Tri.Triangulation.Delaunay
{
	public class DelaunayTriangle
	{
	}
}
