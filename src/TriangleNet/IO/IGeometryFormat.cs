/*
 * Readers that load an InputGeometry from a named file.
 */
using TriangleNet.Geometry;
namespace TriangleNet.IO
{
	public interface IGeometryFormat
	{
		InputGeometry Read(string filename);
	}
}
