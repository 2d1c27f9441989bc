// Stand-in for the 2D terrain tool's path component: the path's points as set on it, and line intersection.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour
{
	public bool closed;
	public List<Vector2> pathVerts = new List<Vector2>();

	/// <summary>The path's own points, in order, as a new list.</summary>
	public List<Vector2> GetVertsRaw()
	{
		return new List<Vector2>(pathVerts);
	}

	/// <summary>
	/// Where the infinite line through aStart1 and aEnd1 crosses the one through aStart2 and aEnd2;
	/// parallel lines give Vector2.zero.
	/// </summary>
	public static Vector2 LineIntersectionPoint(Vector2 aStart1, Vector2 aEnd1, Vector2 aStart2, Vector2 aEnd2)
	{
		float a1 = aEnd1.y - aStart1.y;
		float b1 = aStart1.x - aEnd1.x;
		float c1 = a1 * aStart1.x + b1 * aStart1.y;
		float a2 = aEnd2.y - aStart2.y;
		float b2 = aStart2.x - aEnd2.x;
		float c2 = a2 * aStart2.x + b2 * aStart2.y;
		float delta = a1 * b2 - a2 * b1;
		if (delta == 0f)
			return Vector2.zero;
		return new Vector2((b2 * c1 - b1 * c2) / delta, (a1 * c2 - a2 * c1) / delta);
	}
}
