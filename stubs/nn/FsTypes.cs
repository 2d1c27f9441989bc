// Stand-in for the console SDK's file-system types named by src/nn/fs: declarations only.
namespace nn.fs
{
	public struct Result
	{
	}

	public struct DirectoryEntry
	{
	}

	public enum OpenDirectoryMode
	{
	}
}
