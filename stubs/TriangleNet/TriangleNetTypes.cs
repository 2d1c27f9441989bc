// Stand-in for the triangulation library's types named by its interfaces in src/TriangleNet: declarations only.
namespace TriangleNet
{
	public class Mesh
	{
	}
}

namespace TriangleNet.Geometry
{
	public class Point
	{
	}

	public class InputGeometry
	{
	}
}

namespace TriangleNet.Data
{
	public class Vertex : TriangleNet.Geometry.Point
	{
	}
}

namespace TriangleNet.Tools
{
	public class VoronoiRegion
	{
	}
}
