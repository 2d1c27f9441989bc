/// <summary>
/// Implementers receive the reached Checkpoint object through OnCheckpoint.
/// </summary>
public interface CheckpointListener
{
	void OnCheckpoint(Checkpoint checkpoint);
}
