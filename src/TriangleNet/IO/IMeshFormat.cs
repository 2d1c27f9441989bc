/*
 * Mesh formats that import a Mesh from a file or write one to a file.
 */
namespace TriangleNet.IO
{
	public interface IMeshFormat
	{
		Mesh Import(string filename);

		void Write(Mesh mesh, string filename);
	}
}
