using UnityEngine;

/// <summary>
/// class that describes the musics of each level. One MusicSet object will be associated with each level in game.
/// </summary>
public class MusicSet : ScriptableObject
{
    /// <summary>
    /// Each level gets several normal and ambiance layers but only one arena layer.
    /// </summary>
    public AudioLayer[] normal;
    public AudioLayer arena;
    public AudioLayer[] ambiance;
}
