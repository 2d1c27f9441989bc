using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// This class contains the audio data necessary to play the music and other audio effects in game.
/// It is basically a container for every parameters related to the audio.
/// </summary>
public class SoundData : ScriptableObject
{
    /// <summary>
    /// The master mixer of the game.
    /// </summary>
    public AudioMixer master;
    /// <summary>
    /// The mixer snapshot to use when the game is paused.
    /// </summary>
    public AudioMixerSnapshot PausedSnapshot;
    /// <summary>
    /// The mixer snapshot to use when the game is not paused.
    /// </summary>
    public AudioMixerSnapshot UnpausedSnapshot;
    /// <summary>
    /// The mixer snapshot to use when the player pauses inside of a warp portal.
    /// </summary>
    public AudioMixerSnapshot WarpzoneSnapshot;
    /// <summary>
    /// The mixer snapshot to use when the player pauses inside of a running timed level.
    /// </summary>
    public AudioMixerSnapshot SilenceSnapshot;
    /// <summary>
    /// if a clip hasn't been assigned to a variable, this placeholder will be used instead. A debug tool.
    /// </summary>
    public AudioClip PlaceholderClip;
    /// <summary>
    /// Text prefab used to display audio debugging information.
    /// </summary>
    public TextMesh DebugText;
    /// <summary>
    /// Prefab copied by AudioCirclesDrawer for the outer range circle, so it must carry a
    /// LineRenderer.
    /// </summary>
    public LineRenderer DebugLine;
    /// <summary>
    /// The bell that rings in a hub level.
    /// </summary>
    public SoundEffect HubBell;
    /// <summary>
    /// The buzzsaw loop sound effect.
    /// </summary>
    public SoundEffect BuzzsawLoop;
    /// <summary>
    /// The star animation bounce sound effect.
    /// </summary>
    public SoundEffect StarBounce;
    /// <summary>
    /// Part of the star animation played when a star is collected.
    /// </summary>
    public SoundEffect StarCollect;
    /// <summary>
    /// Star fill loop sound effect.
    /// </summary>
    public SoundEffect StarFillLoop;
    /// <summary>
    /// The power plug sound effect, played when a player touches a power plug.
    /// </summary>
    public SoundEffect PowerPlug;
    /// <summary>
    /// The effects from here to the end are plain references with no extra setup in this class;
    /// each one needs an asset assigned before use.
    /// </summary>
    public SoundEffect SoundEffect_UnlockComplete;
    public SoundEffect SoundEffect_Unlock_Short;
    public SoundEffect SoundEffect_DoorUnlock;
    public SoundEffect SoundEffect_StarFillComplete;
    public SoundEffect SoundEffect_Trap;
    public SoundEffect SoundEffect_Yeah;
    public SoundEffect SoundEffect_FightStarts;
    public SoundEffect SpawnerDoorOpen;
    public SoundEffect SpawnerDoorClose;
    public SoundEffect VortexOpen;
    public SoundEffect VortexClose;
    /// <summary>
    /// The Locomotive sound effect.
    /// </summary>
    public SoundEffect Locomotive;
    public SoundEffect Chaser;
    public SoundEffect TimeAttackLoop;
}
