using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// class that describes sound effects properties.
/// </summary>
public class SoundEffect : ScriptableObject
{
    /// <summary>
    /// The clips this sound effect chooses from, according to the selection mode.
    /// </summary>
    public AudioClip[] clips;

    /// <summary>
    /// Sequential cycles through the clips in order. Randomize may pick the same clip twice in a
    /// row. RandNoImmediateRepeat uses every clip once before refilling the pool.
    /// </summary>
    public enum SelectionMode
    {
        Sequential,
        Randomize,
        RandNoImmediateRepeat
    };

    /// <summary>
    /// Determines if we want to select an audio randomly, or sequentially.
    /// </summary>
    public SelectionMode clipSelectionMode;
    public AudioMixerGroup mixer;
    [Range(0.0f, 1.0f)]
    public float volume = 1f;
    
    /// <summary>
    /// If true, the audio effect will play forever until forced to stop.
    /// </summary>
    public bool loop;
    /// <summary>
    /// defines at which minimum distance the sound will start to decrease.
    /// </summary>
    public float minDistance = 10f;
    /// <summary>
    /// determines at which distance the sound will reach its maximum falloff point.
    /// </summary>
    public float maxDistance = 30f;
    [Range(0.0f, 360.0f)]
    public int spread = 0;

    [Range(-3.0f, 3.0f)]
    public float minPitch = 1f;
    [Range(-3.0f, 3.0f)]
    public float maxPitch = 1f;

    /// <summary>
    /// Time in seconds that must pass on a channel before this effect may play there again; zero
    /// turns the check off.
    /// </summary>
    public float minimumPlayDelay = 0;

    public bool interfaceSound = false;
    public bool desynchronize = false;

    /// <summary>
    /// When false, CullTest rejects plays whose position is not on screen.
    /// </summary>
    public bool allowPlayOffScreen = true;

    /// <summary>
    /// When this AudioSource is assigned, its 3D settings and curves are copied in place of the
    /// fields above.
    /// </summary>
    [Header("Or use this, and fuck the 3D parameters above")]
    public AudioSource caviar3DSettings;


    /// <summary>
    /// The default curves are read once from the first non-interface source and shared by every
    /// SoundEffect.
    /// </summary>
    private static bool defaultIsInitialized = false;
    private static AnimationCurve default_rollOff;
    private static AnimationCurve default_reverbZoneMix;
    private static AnimationCurve default_spread;


    #region Runtime
    private int currentIndex;
    private List<int> availableIndices;
    /// <summary>
    /// One table per channel holding the last play time of each effect. The channel argument can
    /// only be 0 or 1, or indexing fails.
    /// </summary>
    public static Dictionary<SoundEffect, float>[] Channels = { new Dictionary<SoundEffect, float>(), new Dictionary<SoundEffect, float>() };

    [Range(0.0f, 1.0f)]
    public float spatialBlend = 1;

    /// <summary>
    /// Stereo setting to the left or right speaker.
    /// </summary>
    [Range(-1.0f, 1.0f)]
    public float stereoPan = 0.0f;
 

    /// <summary>
    /// Changes the influence of Doppler effect for this SoundEffect.
    /// </summary>
    [Range(0.0f, 5.0f)]
    public float dopplerLevel = 0;
    #endregion

    /// <summary>
    /// Returns true if the sound should not be played: it played too recently on the given channel, or it is off screen and not allowed to play there.
    /// </summary>
    public bool CullTest(Vector3 position, short channel)
    {
        // The first query registers the effect with time 0, which counts as never played and so
        // skips the delay check.
        if (!Channels[channel].ContainsKey(this)) Channels[channel].Add(this, 0);
        // Example: delay 0.5, last play at 3.2 and now 3.5 gives a gap of 0.3, which is under 0.5,
        // so the play is culled.
        return ((Channels[channel][this] != 0) && minimumPlayDelay > 0 && Time.time - Channels[channel][this] < minimumPlayDelay) || (!allowPlayOffScreen && !GameManager.Instance.IsOnScreen(position));
    }

    public bool Setup(AudioSource source, short channel = 0, bool cullTest = true)
    {
        // The play time is recorded even when culling is skipped, so forced plays still start the
        // delay.
        if (cullTest && CullTest(source.transform.position, channel)) return false;
        Channels[channel][this] = Time.time;
        return ForceSetup(source);
    }

    /// <summary>
    /// A pitchRatio from 0 to 1 sets the pitch by interpolation: 0.5 with pitches 0.8 and 1.2 gives
    /// 1.0. A negative value picks a random pitch. An empty clips array throws in every mode.
    /// </summary>
    public AudioSource ForceSetup(AudioSource source, float pitchRatio = -1f)
    {
        switch (clipSelectionMode)
        {
            case SelectionMode.RandNoImmediateRepeat:
                if (availableIndices == null) availableIndices = new List<int>();
                if (availableIndices.Count == 0)
                    for (int i = 0; i < clips.Length; i++)
                        availableIndices.Add(i);

                int indexIndex = Random.Range(0, availableIndices.Count);
                // The pool stores indices, so the clips array must not shrink while the pool still
                // holds entries.
                source.clip = clips[availableIndices[indexIndex]];
                availableIndices.RemoveAt(indexIndex);
                break;
            case SelectionMode.Randomize:
                source.clip = clips[Random.Range(0, clips.Length)];
                break;
            case SelectionMode.Sequential:
                source.clip = clips[currentIndex];
                currentIndex = (currentIndex < clips.Length - 1) ? currentIndex + 1 : 0;
                break;
        }
        source.loop = loop;
        // Interface sounds keep whatever priority the source already had.
        if (!interfaceSound) source.priority = AudioManager.MinimumAudioPriority + 1;
        source.pitch = (pitchRatio >= 0f) ? minPitch + (maxPitch - minPitch) * pitchRatio : Random.Range(minPitch, maxPitch);
        source.outputAudioMixerGroup = mixer;
        // Starts at a random point within the clip so that copies playing together are out of
        // step.
        source.time = desynchronize ? Random.Range(0f, source.clip.length) : 0f;
        source.volume = volume;
        source.panStereo = stereoPan;

        if (interfaceSound) source.spatialBlend = 0;
        else
        {
            source.spatialBlend = spatialBlend;
            if (!defaultIsInitialized)
            {
                default_rollOff = source.GetCustomCurve(AudioSourceCurveType.CustomRolloff);
                default_reverbZoneMix = source.GetCustomCurve(AudioSourceCurveType.ReverbZoneMix);
                default_spread = source.GetCustomCurve(AudioSourceCurveType.Spread);
                defaultIsInitialized = true;
            }
            if (caviar3DSettings)
            {
                source.spread = caviar3DSettings.spread;
                source.dopplerLevel = caviar3DSettings.dopplerLevel;
                source.minDistance = caviar3DSettings.minDistance;
                source.maxDistance = caviar3DSettings.maxDistance;
                source.rolloffMode = caviar3DSettings.rolloffMode;
                source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, caviar3DSettings.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
                source.SetCustomCurve(AudioSourceCurveType.ReverbZoneMix, caviar3DSettings.GetCustomCurve(AudioSourceCurveType.ReverbZoneMix));
                source.SetCustomCurve(AudioSourceCurveType.Spread, caviar3DSettings.GetCustomCurve(AudioSourceCurveType.Spread));
            }
            else
            {
                source.spread = spread;
                source.dopplerLevel = dopplerLevel;
                source.minDistance = minDistance;
                source.maxDistance = maxDistance;
                source.rolloffMode = AudioRolloffMode.Linear;
                // Restores the captured defaults, so a source last set up from caviar3DSettings
                // does not keep its curves.
                source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, default_rollOff);
                source.SetCustomCurve(AudioSourceCurveType.ReverbZoneMix, default_reverbZoneMix);
                source.SetCustomCurve(AudioSourceCurveType.Spread, default_spread);
            }
        }

        source.Play();
        return source;
    }
}
