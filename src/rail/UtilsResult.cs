/*
 * Data classes for crash info, dirty-word checks and image data; only RailGetImageDataResult
 * derives from EventBase, and its descriptor starts as a new instance.
 */
namespace rail
{
	public class RailCrashInfo
	{
		public RailUtilsCrashType exception_type;
	}
	public class RailDirtyWordsCheckResult
	{
		public EnumRailDirtyWordsType dirty_type;
		public string replace_string;
	}
	public class RailGetImageDataResult : EventBase
	{
		public RailImageDataDescriptor image_data_descriptor = new RailImageDataDescriptor();
		public string image_data;
	}
	/// <summary>
	/// Describes the pixel layout: width, height, bits per pixel, stride in bytes and pixel format,
	/// all uint except the format.
	/// </summary>
	public class RailImageDataDescriptor
	{
		public uint bits_per_pixel;
		public uint image_height;
		public uint image_width;
		public EnumRailImagePixelFormat pixel_format;
		public uint stride_in_bytes;
	}
}
