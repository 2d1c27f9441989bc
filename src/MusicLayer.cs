/*
 * Wraps one AudioSource as a music layer with per-frame pitch and volume fades. It supports an
 * optional non-looping intro clip that hands over to a looping main clip, and keeps two
 * independent save/restore snapshots. Update must be called every frame to advance the intro
 * handover and, when requested, the fades. referenceVol is the target volume that fades move
 * toward, and IsPlaying treats a zero target as not playing. Unless the layer is built with
 * noPause, reaching zero volume pauses the source.
 */
using UnityEngine;

public class MusicLayer
{

    AudioSource audio = null;

    bool neverPause = false;

    // Fading in pitch
    float pitchFadeElapsedTime = 0.0f;
    float pitchFadeDuration = 0.0f;
    bool pitchFadeIn = false;
    bool pitchFadeOut = false;

    // Fading in volume
    float volFadeElapsedTime = 0.0f;
    float volFadeDuration = 0.0f;
    bool volFadeIn = false;
    bool volFadeOut = false;
    float previousVolume = 0.0f;
    float referenceVol = 0.0f;

    bool waitBeforeTestingIntro = true;
    AudioClip mainClip;
    AudioClip introClip;
    bool playingIntro = false;

    /// <summary>
    /// Records the source's configured volume as the reference and mutes the source, so the layer
    /// starts silent until a fade or SetConfig.
    /// </summary>
    public MusicLayer(AudioSource source, bool noPause)
    {
        this.audio = source;
        referenceVol = Audio.volume;
        Audio.volume = 0.0f;
        neverPause = noPause;
    }

    public AudioSource Audio { get { return audio; } }

    public bool FadingPitch { get { return pitchFadeIn || pitchFadeOut; } }
    public bool PitchFadingIn { get { return pitchFadeIn; } }
    public bool PitchFadingOut { get { return pitchFadeOut; } }

    public float Pitch { get { return Audio.pitch; } }

	public void Enable (bool yes)
	{
        Audio.enabled = yes;
	}

    public bool VolFading { get { return volFadeIn || volFadeOut; } }
    public bool VolFadingIn { get { return volFadeIn; } }
    public bool VolFadingOut { get { return volFadeOut; } }

    public float ReferenceVolume { get { return referenceVol; } }

    public void SetMusic(AudioClip main, AudioClip intro, float volume, bool loop, UnityEngine.Audio.AudioMixerGroup mixer)
    {
        mainClip = main;
        introClip = intro;
        // With an intro, the source starts non-looping so the intro can end and Update can switch
        // to the main clip. In that case the loop argument is not applied.
        SetConfig(volume, intro ? false : loop);
        Audio.clip = (intro) ? introClip : mainClip;
        Audio.outputAudioMixerGroup = mixer;
    }

    public void SetConfig(float volume, bool loop)
    {
        referenceVol = volume;
        Audio.volume = volume;
        volFadeOut = false;
        volFadeIn = false;
        Audio.loop = loop;
    }

    public void Update(bool updateFades)
    {
        // The intro's end is not tested until playback time has once passed 0.1 s. This flag is
        // never set back to true.
        if (waitBeforeTestingIntro)
        {
            if (Audio.time > 0.1f)
                waitBeforeTestingIntro = false;
        }
        else if (playingIntro)
        {
            // The intro counts as finished when the source has stopped while its volume is not
            // zero, or in any case when neverPause is set. This keeps a layer that was paused at
            // zero volume from being mistaken for an ended intro.
            if (!Audio.isPlaying && (Audio.volume != 0f || neverPause))
            {
                Audio.clip = mainClip;
                Audio.loop = true;
                // Both snapshots are switched to looping, so a later Restore keeps the main clip
                // looping.
                lastWasLooping_soft = true;
                lastWasLooping = true;
                Play();
            }
        }

        if (!updateFades)
            return;

        if (pitchFadeIn || pitchFadeOut)
        {
            // Elapsed time is clamped to the duration so the exact equality checks below can end
            // the fade.
            pitchFadeElapsedTime = Mathf.Min(pitchFadeElapsedTime + Time.deltaTime, pitchFadeDuration);
        }

        if (pitchFadeIn)
        {
            // Pitch ramps linearly from 0 to 1, so halfway through a 2 s fade it is 0.5. A
            // fade-out mirrors this, going from 1 down to 0.
            Audio.pitch = pitchFadeElapsedTime / pitchFadeDuration;
            if (pitchFadeElapsedTime == pitchFadeDuration)
                pitchFadeIn = false;
        }
        else if (pitchFadeOut)
        {
            Audio.pitch = 1.0f - pitchFadeElapsedTime / pitchFadeDuration;
            if (pitchFadeElapsedTime == pitchFadeDuration)
                pitchFadeOut = false;
        }


        if (volFadeIn || volFadeOut)
        {
            volFadeElapsedTime = Mathf.Min(volFadeElapsedTime + Time.deltaTime, volFadeDuration);
            // Both fade directions lerp from the volume at the fade's start to referenceVol. For
            // example, fading from 0.8 to 0.2 over 2 s gives 0.5 after 1 s.
            Audio.volume = Mathf.Lerp(previousVolume, referenceVol, volFadeElapsedTime / volFadeDuration);

            if (volFadeElapsedTime == volFadeDuration)
            {
                volFadeIn = false;
                volFadeOut = false;

                // A fade that ends at zero volume pauses the source unless neverPause is set.
                if (Audio.volume == 0.0f && !neverPause)
                    Audio.Pause();
            }
        }
    }

    public void PitchFadeOut(float duration)
    {
        if (!Audio.clip)
            return;

        pitchFadeDuration = duration;
        pitchFadeElapsedTime = 0.0f;

        pitchFadeIn = false;
        pitchFadeOut = true;
    }

    public void PitchFadeIn(float duration)
    {
        if (!Audio.clip)
            return;

        pitchFadeDuration = duration;
        pitchFadeElapsedTime = 0.0f;

        pitchFadeOut = false;
        pitchFadeIn = true;
    }

    /// <summary>
    /// Sets the new target first; the overload below then picks the direction by comparing the
    /// target with the current volume.
    /// </summary>
    public void VolumeFade(float targetVolume, float duration)
    {
        if (!Audio.clip)
            return;

        referenceVol = targetVolume;

        VolumeFade(duration);
    }

    public void VolumeFade(float duration)
    {
        if (!Audio.clip)
            return;

        if (referenceVol < Audio.volume)
        {
            VolFadeOut(duration);
        }
        else if (referenceVol > Audio.volume)
        {
            VolFadeIn(duration);
        }
        else
        {
            // When the volumes are already equal, there is no fade, but a nonzero target still
            // starts a stopped or paused source.
            SetVolume(referenceVol);
            if (referenceVol != 0.0f && !Audio.isPlaying)
                Play();
        }
    }

    void VolFadeOut(float duration)
    {
        // A source that is not playing is started before fading down. If the target is zero, the
        // method returns without changing any fade state.
        if (!Audio.isPlaying)
        {
            if (referenceVol == 0f)
                return;

            // Calls the source directly, so unlike Play() this skips the enabled check and does
            // not update playingIntro.
            Audio.Play();
        }

        // A zero duration jumps straight to the target through SetVolume, which may pause the
        // source at zero.
        if (duration == 0.0f)
        {
            SetVolume(referenceVol);
        }
        else
        {
            previousVolume = Audio.volume;
            volFadeDuration = duration;
            volFadeElapsedTime = 0.0f;
            volFadeOut = true;
        }

        volFadeIn = false;
    }

    void VolFadeIn(float duration)
    {
        if (!Audio.isPlaying)
        {
            Play();
        }

        if (duration == 0.0f)
        {
            SetVolume(referenceVol);
        }
        else
        {
            previousVolume = Audio.volume;
            volFadeDuration = duration;
            volFadeElapsedTime = 0.0f;
            volFadeIn = true;
        }

        volFadeOut = false;
    }

    public void SetVolume(float value)
    {
        if (!Audio.clip)
            return;

        Audio.volume = value;

        if (Audio.volume == 0.0f && !neverPause)
            Audio.Pause();
    }


    public void SetLoop(bool value)
    {
        if (!Audio.clip)
            return;

        Audio.loop = value;
    }

    public void SetPitch(float value)
    {
        if (!Audio.clip)
            return;

        Audio.pitch = value;
    }

	public bool IsPlaying()
	{
        // A layer whose target volume is zero counts as not playing, even while it is still
        // audible during a fade-out.
        return Audio.isPlaying && referenceVol != 0f;
	}
	

    bool lastWasPlaying = false;
    bool lastWasLooping = false;
    float lastVolume = 0f;

    // "Soft" version : allows to reset upon restart without really modifying the song
    bool lastWasPlaying_soft = false;
    bool lastWasLooping_soft = false;
    float lastVolume_soft = 0f;

    /// <summary>
    /// Each snapshot stores the target volume rather than the current one, so a layer saved
    /// mid-fade restores to where the fade was heading.
    /// </summary>
    public void Save(bool soft)
    {
        if (soft)
        {
            lastWasPlaying_soft = IsPlaying();
            lastVolume_soft = referenceVol;
            lastWasLooping_soft = Audio.loop;
        }
        else
        {
            lastWasPlaying = IsPlaying();
            lastVolume = referenceVol;
            lastWasLooping = Audio.loop;
        }
    }

    /// <summary>
    /// Cancels any running fade and reapplies the chosen snapshot's loop flag and target volume. If
    /// the layer was playing, it fades back to that target; otherwise it mutes the source
    /// (neverPause) or stops it.
    /// </summary>
    public void Restore (float fadeDuration, bool soft = false)
    {
        pitchFadeIn = false;
        pitchFadeOut = false;
        volFadeIn = false;
        volFadeOut = false;

        if (soft)
        {
            Audio.loop = lastWasLooping_soft;
            referenceVol = lastVolume_soft;

            // The loop flag and target are restored even without a clip; only the playback changes
            // need one.
            if (!Audio.clip)
                return;

            if (lastWasPlaying_soft)
            {
                VolumeFade(fadeDuration);

                // VolumeFade does not always start playback, so Play is forced here.
                if (!Audio.isPlaying)
                    Play();
            }
            else
            {
                if (neverPause)
                    Audio.volume = 0f;
                else
                    Stop();
            }
        }
        else
        {
            Audio.loop = lastWasLooping;
            referenceVol = lastVolume;

            if (!Audio.clip)
                return;

            if (lastWasPlaying)
            {                
                VolumeFade(fadeDuration);

                if (!Audio.isPlaying)
                    Play();
            }
            else
            {
                if (neverPause)
                    Audio.volume = 0f;
                else
                    Stop();
            }
        }
    }

    public void Play()
    {
        // A disabled source is not played, and playingIntro keeps its previous value.
        if (!Audio.enabled)
            return;

		// Records whether the intro is the clip now playing; the intro handover in Update depends
		// on this.
		playingIntro = Audio.clip == introClip;
        Audio.Play();
    }

    public void Stop()
    {
        playingIntro = false;
        Audio.Stop();
    }

    /// <summary>
    /// Rewinds and, when there is an intro, switches back to it without looping so the handover
    /// happens again.
    /// </summary>
    public void Restart()
    {
        Audio.time = 0f;
		if (introClip != null) {
			Audio.clip = introClip;
			Audio.loop = false;
		}
        Play();
    }
}
