/*
 * A Voronoi diagram view: its points array and its list of regions.
 */
using TriangleNet.Geometry;
using System.Collections.Generic;
namespace TriangleNet.Tools
{
	public interface IVoronoi
	{
		Point[] Points
		{
			get;
		}

		List<VoronoiRegion> Regions
		{
			get;
		}
	}
}
