/*
 * Public enums choose node numbering, vertex kind and triangulation algorithm; the internal ones
 * report results of point location, vertex insertion and direction search.
 */
namespace TriangleNet
{
	public enum NodeNumbering
	{
		None,
		Linear,
		CuthillMcKee
	}
}
namespace TriangleNet
{
	public enum VertexType
	{
		InputVertex,
		SegmentVertex,
		FreeVertex,
		DeadVertex,
		UndeadVertex
	}
}
namespace TriangleNet
{
	public enum TriangulationAlgorithm
	{
		Dwyer,
		Incremental,
		SweepLine
	}
}
namespace TriangleNet
{
	/// <summary>
	/// These are internal, so only code in the same assembly can use them.
	/// </summary>
	internal enum LocateResult
	{
		InTriangle,
		OnEdge,
		OnVertex,
		Outside
	}
	internal enum InsertVertexResult
	{
		Successful,
		Encroaching,
		Violating,
		Duplicate
	}
	internal enum FindDirectionResult
	{
		Within,
		Leftcollinear,
		Rightcollinear
	}
}
