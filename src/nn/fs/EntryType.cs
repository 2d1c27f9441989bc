/*
 * Directory entry kinds: Directory is 0, File is 1.
 */
namespace nn.fs
{
	public enum EntryType
	{
		Directory,
		File
	}
}
