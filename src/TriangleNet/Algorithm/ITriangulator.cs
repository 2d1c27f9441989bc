/*
 * Algorithms implement Triangulate on a given Mesh and return an integer.
 */
namespace TriangleNet.Algorithm
{
	public interface ITriangulator
	{
		int Triangulate(Mesh mesh);
	}
}
