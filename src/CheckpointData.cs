/*
 * A ScriptableObject asset of checkpoint settings: visual prefabs, a count, two arrow sprites,
 * camera shake parameters and an activation feedback.
 */
using UnityEngine;

public class CheckpointData : ScriptableObject
{
    #region Variables
    public GameObject CheckpointVisual;
    public GameObject ChronoVisual;

    public int CheckpointCollectabeCount = 10;

    public Sprite goodArrow;
    public Sprite badArrow;

    /// <summary>
    /// Constructor arguments are, in order, Duration, Amplitude, Period and DistanceMultiplier.
    /// </summary>
    public ShakeCameraParams ShakeCamParameters = new ShakeCameraParams(0.5f, 0.2f, 0.25f, 0.02f);

    public Feedback ActivationFeedback;
    #endregion
}
