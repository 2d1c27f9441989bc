/*
 * Tessellator option enums, plus the input vertex type and the callback used when vertices are
 * merged.
 */
namespace LibTessDotNet
{
	public enum WindingRule
	{
		EvenOdd,
		NonZero,
		Positive,
		Negative,
		AbsGeqTwo
	}
}
namespace LibTessDotNet
{
	public enum ElementType
	{
		Polygons,
		ConnectedPolygons,
		BoundaryContours
	}
}
namespace LibTessDotNet
{
	public enum ContourOrientation
	{
		Original,
		Clockwise,
		CounterClockwise
	}
}
namespace LibTessDotNet
{
	public struct ContourVertex
	{
		public Vec3 Position;
		/// <summary>
		/// Data is an untyped object, so callers must cast it back themselves.
		/// </summary>
		public object Data;
	}
}
namespace LibTessDotNet
{
	/// <summary>
	/// Gets the new position plus the data and weights of the blended vertices, and returns the new
	/// vertex's data.
	/// </summary>
	public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);
}
