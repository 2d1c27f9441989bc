// Stand-in for the Steam wrapper's cloud (remote storage): the files are kept in Steam.CloudFolder on this
// machine; a name like "./Folder/File" is a path under that folder.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ManagedSteam
{
	public class SteamRemoteStorage
	{
		public bool Exists(string name)
		{
			return File.Exists(PathOf(name));
		}

		/// <summary>0 for a missing file.</summary>
		public int GetSize(string name)
		{
			string path = PathOf(name);
			return File.Exists(path) ? (int)new FileInfo(path).Length : 0;
		}

		/// <summary>Copies at most size bytes of the file to data; returns how many were copied.</summary>
		public int Read(string name, IntPtr data, int size)
		{
			string path = PathOf(name);
			if (!File.Exists(path))
				return 0;
			byte[] bytes = File.ReadAllBytes(path);
			int count = Math.Min(size, bytes.Length);
			Marshal.Copy(bytes, 0, data, count);
			return count;
		}

		public bool Write(string name, IntPtr data, int size)
		{
			byte[] bytes = new byte[size];
			Marshal.Copy(data, bytes, 0, size);
			string path = PathOf(name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
			return true;
		}

		public bool Delete(string name)
		{
			string path = PathOf(name);
			if (!File.Exists(path))
				return false;
			File.Delete(path);
			return true;
		}

		/// <summary>Nothing is synced elsewhere, so forgetting leaves the local file; true when it exists.</summary>
		public bool Forget(string name)
		{
			return File.Exists(PathOf(name));
		}

		public int GetFileCount()
		{
			return Files().Length;
		}

		/// <summary>Files are listed by name in ordinal order; an index past the last gives null and size 0.</summary>
		public string GetFileNameAndSize(int index, out int size)
		{
			string[] files = Files();
			if (index < 0 || index >= files.Length)
			{
				size = 0;
				return null;
			}
			size = GetSize(files[index]);
			return files[index];
		}

		static string PathOf(string name)
		{
			return Path.Combine(Steam.CloudFolder, name.StartsWith("./") ? name.Substring(2) : name);
		}

		static string[] Files()
		{
			string folder = Steam.CloudFolder;
			if (!Directory.Exists(folder))
				return new string[0];
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.Select(f => Path.GetRelativePath(folder, f).Replace(Path.DirectorySeparatorChar, '/'))
				.OrderBy(f => f, StringComparer.Ordinal).ToArray();
		}
	}
}
