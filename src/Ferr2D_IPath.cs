/// <summary>
/// Paths implement RecreatePath, and aFullRebuild chooses whether the rebuild is full.
/// </summary>
public interface Ferr2D_IPath
{
	void RecreatePath(bool aFullRebuild);
}
