/*
 * P/Invoke bindings to the NintendoSDKPlugin directory functions, all using the cdecl calling
 * convention. A directory is opened by path with Open, which fills a DirectoryHandle; that handle
 * is then passed to GetEntryCount and Read, and finally to Close. Create, Delete,
 * DeleteRecursively and Rename act on paths and need no handle.
 */
using System.Runtime.InteropServices;
namespace nn.fs
{
	public static class Directory
	{
		public const int EntryNameLengthMax = 768;

		/// <summary>
		/// Native code fills the caller's array and sets outValue; [Out] makes the marshaller copy
		/// the filled entries back, and entryBufferCount tells native code how many slots the array
		/// has.
		/// </summary>
		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_ReadDirectory", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result Read(ref long outValue, [Out] DirectoryEntry[] entryBuffer, DirectoryHandle handle, long entryBufferCount);

		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_GetDirectoryEntryCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result GetEntryCount(ref long outValue, DirectoryHandle handle);

		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_CloseDirectory", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Close(DirectoryHandle handle);

		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_CreateDirectory", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result Create(string path);

		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_DeleteDirectory", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result Delete(string path);

		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_DeleteDirectoryRecursively", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result DeleteRecursively(string path);

		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_RenameDirectory", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result Rename(string currentPath, string newPath);

		/// <summary>
		/// The handle is written into outValue on return; keep it for GetEntryCount, Read and
		/// Close.
		/// </summary>
		[DllImport("NintendoSDKPlugin", EntryPoint = "nn_fs_OpenDirectory", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result Open(ref DirectoryHandle outValue, string path, OpenDirectoryMode mode);
	}
}
