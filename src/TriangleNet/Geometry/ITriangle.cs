/*
 * Read-only triangle view: id, three vertex indices, neighbour indices and lookup with a flag
 * saying whether neighbours are supported, segment lookup, and region. Area is the only settable
 * member.
 */
using TriangleNet.Data;
namespace TriangleNet.Geometry
{
	public interface ITriangle
	{
		int ID
		{
			get;
		}

		int P0
		{
			get;
		}

		int P1
		{
			get;
		}

		int P2
		{
			get;
		}

		Vertex GetVertex(int index);

		bool SupportsNeighbors
		{
			get;
		}

		int N0
		{
			get;
		}

		int N1
		{
			get;
		}

		int N2
		{
			get;
		}

		ITriangle GetNeighbor(int index);

		ISegment GetSegment(int index);

		double Area
		{
			get;
			set;
		}

		int Region
		{
			get;
		}
	}
}
