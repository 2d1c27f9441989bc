// Stand-in for the tessellation library's vector type named by src/LibTessDotNet: declaration only.
namespace LibTessDotNet
{
	public struct Vec3
	{
	}
}
