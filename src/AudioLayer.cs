using System;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;

/// <summary>
/// class representing each level of music. A "level" corresponds to one layer of the whole music.
/// A basic music project would generally be composed of 2 of these levels : one level corresponding to the main music, and another corresponding to a fighting one.
/// </summary>
[Serializable]
public class AudioLayer
{
    /// <summary>
    /// This music's level mixer group.
    /// </summary>
    public AudioMixerGroup mixer;
    /// <summary>
    /// This clip plays only one time. The music will transition to the loop clip at the end of its duration.
    /// </summary>
    public AudioClip introClip;
    /// <summary>
    /// the music itself, as it is going to be played most of the time.
    /// A music clip should generally be set up to loop for perpetuity, in which case this variable contains the looping element.
    /// </summary>
    public AudioClip clip;
    /// <summary>
    /// Describes if this music should be unaffected by game pause.
    /// </summary>
    public bool neverPause;
    /// <summary>
    /// determines the volume at which the music should be played.
    /// </summary>
    public float volume = 1;
}
