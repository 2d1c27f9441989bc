/*
 * Runs the scene's music and sound effects from one GameObject that carries eleven music layers
 * and fifteen effect sources, all built in Awake and reached through the static Instance. Music
 * layers are MusicLayer wrappers filled from levelMusic's arena, normal and ambiance sets, ticked
 * each frame by Update, and addressed by index or MusicLayerID. Mute, pause and warp-zone states
 * become snapshot transitions on GameData's sound data. Checkpoints save layer state, MuteLayers
 * soft-saves before silencing layers 2 to 6, and UnmuteLayers restores them.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour, CheckpointListener
{
    /// <summary>
    /// Set in Awake, so the static helpers below only work once an AudioManager has woken.
    /// </summary>
    public static AudioManager Instance = null;
    /// <summary>
    /// Computed in Awake as 11 music layers + 15 effect sources + 1 = 27, one past every priority
    /// this class assigns.
    /// </summary>
    public static int MinimumAudioPriority;
    public MusicSet levelMusic;
    public bool autoMusicStart;
    public bool autoAmbianceStart = true;
    private const float DefaultFadeDuration = 0.25f;
    /// <summary>
    /// The mute flags are static, so they outlive this instance; Awake reapplies MusicMute to newly
    /// built layers through RefreshMusicMute.
    /// </summary>
    private static bool IsMute;
    private static bool MusicMute;
    private GameObject _audioObject;
    private MusicLayer[] musicLayers;
    private AudioSource[] fxLayers;
    private const int musicLayerCount = 11;
    /// <summary>
    /// Remembered by SetInWarpzone so that Pause(false) resumes into the warp-zone snapshot rather
    /// than the normal one.
    /// </summary>
    private bool inWarpZone;
    
    [NonSerialized]
    public bool IgnoreLayerMuting;

    public static void ToggleMute()
    {
        // Mute toggles are ignored while the game is paused, so the flag cannot drift from the
        // snapshot chosen by Pause.
        if (GameManager.Instance.Paused)
        {
            return;
        }
        IsMute = !IsMute;
        SetSilence(IsMute, 0f);
    }

    public static void SetSilence(bool mute, float transitionDuration)
    {
        if (mute)
        {
            GameData.Instance.SoundData.SilenceSnapshot.TransitionTo(transitionDuration);
        }
        else
        {
            GameData.Instance.SoundData.UnpausedSnapshot.TransitionTo(transitionDuration);
        }
    }

    public static void ToggleMusicMute()
    {
        if (GameManager.Instance.Paused)
        {
            return;
        }
        MusicMute = !MusicMute;
        RefreshMusicMute();
    }

    public static void RefreshMusicMute()
    {
        // Starts at 1, so the arena layer at index 0 is never affected by the music mute. Null
        // entries are layers Awake skipped for lack of clips.
        for (int i = 1; i < Instance.musicLayers.Length; i++)
        {
            if (Instance.musicLayers[i] != null)
            {
                Instance.musicLayers[i].Enable(!MusicMute);
            }
        }
        
    }

    public GameObject AudioObject
    {
        get
        {
            return _audioObject;
        }
    }

    public AudioSource FXLayer(int layerIndex)
    {
        return fxLayers[layerIndex];
    }

    public void ResetAudio()
    {
        // Arena is stopped outright, while layers 1 to 10 are restored over half a second.
        StopLayer(MusicLayerID.ARENA);
        for (int i = 1; i < musicLayers.Length; i++)
        {
            if (musicLayers[i] != null)
            {
                musicLayers[i].Restore(0.5f);
            }
        }

        // Stops every effect source, including the low UI layers 0 to 6.
        for (int i = 0; i < fxLayers.Length; i++)
        {
            StopFX(i);
        }
        IgnoreLayerMuting = false;
    }

    private void Awake()
    {
        Instance = this;
        SetMusic.Ignore = false;

        // Volume parameters load before any layer is created and before Start fades the mix in.
        GameData.Instance.CurrentPlayerData.Options.LoadVolumeParameters();

        Checkpoint.Register(this);

        _audioObject = new GameObject("Music");
        _audioObject.transform.position = Vector3.left * 8;
        
        musicLayers = new MusicLayer[musicLayerCount];
        for (int i = 0; i < musicLayerCount; i++)
        {
            AudioSource source = _audioObject.AddComponent<AudioSource>();
            // Index layout: 0 is arena, 1 is ambiance[0], 2 to 6 are normal[0] to normal[4], 7 to
            // 10 are ambiance[1] to ambiance[4]. GetVolumeofSet relies on the same mapping.
            if (i == 0)
            {
                AudioLayer layerSet = levelMusic.arena;
                musicLayers[i] = new MusicLayer(source, layerSet.neverPause);
                musicLayers[i].SetMusic(layerSet.clip, levelMusic.arena.introClip, layerSet.volume, true, layerSet.mixer);
                // Unity treats lower priority numbers as more important, so ambiance (0) outranks
                // arena and normal layers (1).
                source.priority = 1;
            }
            else if (i == 1)
            {
                AudioLayer layerSet = levelMusic.ambiance[0];
                musicLayers[i] = new MusicLayer(source, layerSet.neverPause);
                musicLayers[i].SetMusic(layerSet.clip, layerSet.introClip, layerSet.volume, true, levelMusic.ambiance[0].mixer);
                if (autoAmbianceStart)
                {
                    musicLayers[i].Restart();
                }
                source.priority = 0;
            }
            else if (i > 6)
            {
                // Skips when ambiance[i - 6] would be out of range; with three ambiance entries,
                // indices 7 and 8 are built and 9 and 10 stay null.
                if (levelMusic.ambiance.Length < i - 5)
                {
                    continue;
                }
                AudioLayer layerSet = levelMusic.ambiance[i - 6];
                musicLayers[i] = new MusicLayer(source, layerSet.neverPause);
                musicLayers[i].SetMusic(layerSet.clip, layerSet.introClip, layerSet.volume, true, layerSet.mixer);
                source.priority = 0;
            }
            else
            {
                // Skips when normal[i - 2] does not exist; with two normal entries only indices 2
                // and 3 are built, leaving 4 to 6 null.
                if (levelMusic.normal.Length < i - 1)
                {
                    continue;
                }
                AudioLayer layerSet = levelMusic.normal[i - 2];
                musicLayers[i] = new MusicLayer(source, layerSet.neverPause);
                musicLayers[i].SetMusic(layerSet.clip, layerSet.introClip, layerSet.volume, true, layerSet.mixer);
                source.priority = 1;
            }
        }
        // Applies the persisted static MusicMute to the layers just created.
        RefreshMusicMute();

        fxLayers = new AudioSource[15];
        
        for (int i = 0; i < fxLayers.Length; i++)
        {
            fxLayers[i] = _audioObject.AddComponent<AudioSource>();
            // A spatial blend of 0 makes each effect source fully 2D, so the GameObject's position
            // does not affect effect volume.
            fxLayers[i].spatialBlend = 0;
            // Effect priorities run 1 to 15, so earlier layers are kept over later ones when
            // voices run short.
            fxLayers[i].priority = 1 + i;
        }
        
        MinimumAudioPriority = musicLayers.Length + fxLayers.Length + 1;

    }

    private void Start()
    {
        if (!IsMute)
        {
            // Fades from the starting snapshot into the normal mix unless the static mute is on.
            SetSilence(false, DefaultFadeDuration);
        }
        if (autoMusicStart)
        {
            // Layer 2 is normal[0]; this throws if no normal set was configured, since that entry
            // stays null.
            musicLayers[2].Restart();
        }
    }

    private void Update()
    {
        UpdateMusicLayers(true);
    }

    private void UpdateMusicLayers(bool updateFades)
    {
        foreach (MusicLayer layer in musicLayers)
        {
            if (layer == null)
            {
                continue;
            }
            // Passing true lets each layer advance its running fades this frame.
            layer.Update(updateFades);
        }
    }

    public void PlayFX(SoundEffect effect, int layer)
    {
        effect.Setup(FXLayer(layer));
    }

    public void PlayFX(SoundEffect effect)
    {
        //Avoiding UI fx layers to be used in the game.
        for (int i = 7; i < fxLayers.Length; i++)
        {
            if (!fxLayers[i].isPlaying)
            {
                effect.Setup(fxLayers[i]);
                return;
            }
        }
    }

    public void StopFX(int layer)
    {
        FXLayer(layer).Stop();
    }

    public void Pause(bool pause, bool longTransition = false)
    {
        if (pause)
        {
            // Only effect sources are paused here; music layers are left to the snapshot
            // transition.
            foreach (AudioSource source in fxLayers)
            {
                source.Pause();
            }
            // Pausing is instant unless longTransition asks for 0.3 seconds, while resuming below
            // always takes at least 0.1 seconds.
            GameData.Instance.SoundData.PausedSnapshot.TransitionTo(longTransition ? 0.3f : 0f);
        }
        else
        {
            foreach (AudioSource source in fxLayers)
            {
                source.UnPause();
            }
            if (inWarpZone)
            {
                GameData.Instance.SoundData.WarpzoneSnapshot.TransitionTo(longTransition ? 0.3f : 0.1f);
            }
            else
            {
                GameData.Instance.SoundData.UnpausedSnapshot.TransitionTo(longTransition ? 0.3f : 0.1f);
            }
        }
    }

    public void SetInWarpzone(bool inside)
    {
        if (inside)
        {
            GameData.Instance.SoundData.WarpzoneSnapshot.TransitionTo(0.3f);
        }
        else
        {
            GameData.Instance.SoundData.UnpausedSnapshot.TransitionTo(0.3f);
        }
        // Stored after the transition so a later Pause(false) can pick the matching snapshot.
        inWarpZone = inside;
    }

    public void SetFxLayerPitch(int layer, float pitch)
    {
        FXLayer(layer).pitch = pitch;
    }

    public void SetMusicPitch(float pitch)
    {
        // Unity's object bool check is false before Awake creates the GameObject and after it is
        // destroyed, so these calls do nothing then.
        if (!(_audioObject))
        {
            return;
        }

        foreach (MusicLayer layer in musicLayers)
        {
            if (layer != null)
            {
                layer.SetPitch(pitch);
            }
        }
    }

    public void SetMusicPitch(MusicLayerID layer, float value)
    {
        if (!_audioObject)
        {
            return;
        }

        // Unlike the loop overload, this indexes without a null check, so a layer Awake skipped
        // will throw.
        musicLayers[(int)layer].SetPitch(value);
    }

    public void MusicPitchFadeOut(float duration)
    {
        if (!_audioObject)
        {
            return;
        }

        foreach (MusicLayer layer in musicLayers)
        {
            if (layer != null)
            {
                layer.PitchFadeOut(duration);
            }
        }
    }

    public void MusicPitchFadeIn(float duration)
    {
        if (!_audioObject)
        {
            return;
        }

        foreach (MusicLayer layer in musicLayers)
        {
            if (layer != null)
            {
                layer.PitchFadeIn(duration);
            }
        }
    }

    public void VolumeFade(MusicLayerID layer, float targetVolume, float duration)
    {
        if (!_audioObject)
        {
            return;
        }

        musicLayers[(int)layer].VolumeFade(targetVolume, duration);
    }

    public void VolumeFade(MusicLayerID layer, float duration)
    {
        if (!_audioObject)
        {
            return;
        }

        musicLayers[(int)layer].VolumeFade(duration);
    }

    public void VolumeFade(int layer, float targetVolume, float duration)
    {
        if (!_audioObject)
        {
            return;
        }

        musicLayers[layer].VolumeFade(targetVolume, duration);
    }

    public void VolumeFade(int layer, float duration)
    {
        if (!_audioObject)
        {
            return;
        }

        musicLayers[layer].VolumeFade(duration);
    }

    public float GetVolumeofSet(MusicLayerID layer)
    {
        return GetVolumeofSet((int)layer);
    }

    public float GetVolumeofSet(int layer)
    {
        if (!_audioObject)
        {
            return 0;
        }

        // Returns the configured volume from levelMusic, not the layer's current faded volume.
        // Example: layer 8 reads ambiance[2], layer 4 reads normal[2].
        switch (layer)
        {
            case 0:
                return levelMusic.arena.volume;
            case 1:
                return levelMusic.ambiance[0].volume;
            default:
                return layer > 6 ? levelMusic.ambiance[layer - 6].volume : levelMusic.normal[layer - 2].volume;
        }
    }

    public void SetLayerConfig(MusicLayerID layer, float volume, bool loop)
    {
        if (!_audioObject)
        {
            return;
        }

        musicLayers[(int)layer].SetConfig(volume, loop);
    }

    public void SetLayerConfig(int layer, float volume, bool loop)
    {
        if (!_audioObject)
        {
            return;
        }

        musicLayers[layer].SetConfig(volume, loop);
    }

    public void RestartLayer(int layer)
    {
        musicLayers[layer].Restart();
    }

    public void RestartLayer(MusicLayerID layer)
    {
        musicLayers[(int)layer].Restart();
    }

    public void StopLayer(MusicLayerID layer)
    {
        musicLayers[(int)layer].Stop();
    }

    public void OnCheckpoint(Checkpoint checkpoint)
    {
        // Checkpoints take a full save, whereas MuteLayers takes a soft one.
        SaveLayers(false);
    }

    public void SaveLayers(bool soft = false)
    {
        if (!_audioObject)
        {
            return;
        }

        // Layer 0 (arena) is excluded from saving, matching RefreshMusicMute and ResetAudio.
        for (int i = 1; i < musicLayers.Length; i++)
        {
            if (musicLayers[i] != null)
            {
                musicLayers[i].Save(soft);
            }
        }
    }

    public void MuteLayers(float fadeDuration)
    {
        if (IgnoreLayerMuting)
        {
            return;
        }

        // Saves first so the volumes in place before the fade are what UnmuteLayers restores.
        SaveLayers(true);

        for (int i = 2; i < musicLayers.Length; i++)
        {
            // The loop runs to the array end but only indices 2 to 6, the normal layers, are
            // faded; ambiance layers keep playing.
            if (i < 7 && musicLayers[i] != null)
            {
                musicLayers[i].VolumeFade(0, fadeDuration);
            }
        }
    }

    public void UnmuteLayers(float fadeDuration)
    {
        if (IgnoreLayerMuting)
        {
            return;
        }

        for (int i = 2; i < musicLayers.Length; i++)
        {
            if (i < 7 && musicLayers[i] != null)
            {
                // Restores the same normal layers 2 to 6 that MuteLayers silenced, over the given
                // fade duration.
                musicLayers[i].Restore(fadeDuration, true);
            }
        }
    }
}
