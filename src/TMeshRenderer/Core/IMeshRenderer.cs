/*
 * Mesh view contract: toggle Voronoi and region display, zoom, handle resizes, initialise, and
 * receive render data.
 */
namespace TMeshRenderer.Core
{
	public interface IMeshRenderer
	{
		bool ShowVoronoi
		{
			get;
			set;
		}

		bool ShowRegions
		{
			get;
			set;
		}

		void Zoom(float x, float y, int delta);

		void HandleResize();

		void Initialize();

		void SetData(RenderData data);
	}
}
