/*
 * Holds the native directory pointer that Directory.Open writes and Directory.Close takes.
 */
using System;
namespace nn.fs
{
	public struct DirectoryHandle
	{
		public IntPtr handle;
	}
}
