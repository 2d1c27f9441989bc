// Stand-in for the mesh viewer's render data named by src/TMeshRenderer: declaration only.
namespace TMeshRenderer.Core
{
	public class RenderData
	{
	}
}
