/*
 * Tracks the star score shown on the HUD, with levelScore as the value restored on reset. Reaching
 * a checkpoint sets levelScore to the current score plus that checkpoint's collectable count.
 * ResetActor rolls the score back to levelScore unless the checkpoint keeps collectables.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class StarManager : GameActor, CheckpointListener
{
    public int CurrentScore { get; private set; }

	int levelScore;
	
    public override void ResetActor()
    {
        if (!Checkpoint.DontResetCollectables)
            CurrentScore = levelScore;
        HUD.Instance.SetScore(CurrentScore, true);
    }

    protected override void Start()
    {
        base.Start();

        Checkpoint.Register(this);

        HUD.Instance.SetScore(CurrentScore, false);
    }
	
    public int Add(int count)
    {
        // The score is clamped at zero, and the method returns the amount actually applied. For
        // example, with a score of 3, Add(-5) leaves the score at 0 and returns -3.
        CurrentScore += count;
        if (CurrentScore < 0)
        {
            count -= CurrentScore;
            CurrentScore = 0;
        }
        HUD.Instance.SetScore(CurrentScore, true);
        return count;
    }

    public void AddToLevelScore(int count)
    {
        levelScore += count;
    }

    public void OnCheckpoint(Checkpoint checkpoint)
    {
        if (GameManager.HasCollectables)
            levelScore = CurrentScore + checkpoint.GetCollectableCount();
    }
}
