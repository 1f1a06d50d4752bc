/*
 * Keeps a fixed-size pool of AudioSource objects, created as children of a given transform, and
 * hands them out in turn to play clips. Two scriptable values supply the volume and mute settings.
 * The pool subscribes to their update events and pushes each change to every source. Before each
 * play and before each settings change, any source destroyed along with a foreign parent is
 * recreated. A per-frame list blocks the same clip from starting twice in one frame until the
 * owner clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using BraneZa.Scriptables;

public class AudioSourceList
{
    private List<AudioSource> _audioSources;
    private int _audioSourceCount;
    private int _audioSourceIndex;
    private readonly ScriptableValueFloat volume;
    private readonly ScriptableValueBool isMuted;
    private readonly Transform _parent;

    /// <summary>
    /// Holds clips started since the last ClearUnduplicatableSoundsList call; AudioController
    /// clears it in LateUpdate, so entries last one frame.
    /// </summary>
    private List<AudioClip> unduplicatableSoundsStartedThisFrame = new List<AudioClip>();
    public AudioSourceList(int audioSourceCount, Transform parent, ScriptableValueFloat volume, ScriptableValueBool isMuted)
    {
        this.volume = volume;
        volume.OnValueUpdated += UpdateVolume;

        this.isMuted = isMuted;
        isMuted.OnValueUpdated += UpdateMute;

        _audioSourceCount = audioSourceCount;
        _parent = parent;
        _audioSources = CreateNewAudioSources(audioSourceCount, parent);
    }

    public void ClearUnduplicatableSoundsList()
    {
        unduplicatableSoundsStartedThisFrame.Clear();
    }

    private List<AudioSource> CreateNewAudioSources(int sourceCount, Transform parent)
    {
        List<AudioSource> newSourceList = new List<AudioSource>();
        for (int i = 0; i < sourceCount; i++)
        {
            GameObject audioSourceObject = new GameObject("AudioSource " + i);
            audioSourceObject.transform.parent = parent;
            AudioSource source = audioSourceObject.AddComponent<AudioSource>();
            // New sources take the current volume and mute settings.
            source.volume = volume;
            source.mute = isMuted;
            newSourceList.Add(source);
        }
        return newSourceList;
    }

    /// <summary>
    /// The event's value argument is ignored; the current value is read back from the scriptable
    /// field instead.
    /// </summary>
    private void UpdateVolume<T>(T value)
    {
        SetAudioVolume(volume);
    }

    private void SetAudioVolume(float volume)
    {
        RemakeDestroyedAudioSources();
        foreach (AudioSource source in _audioSources)
        {
            source.volume = volume;
        }
    }

    private void UpdateMute<T>(T value)
    {
        SetMute(isMuted);
    }

    private void SetMute(bool isMuted)
    {
        RemakeDestroyedAudioSources();
        foreach (AudioSource source in _audioSources)
        {
            source.mute = isMuted;
        }
    }

    public void PlayAudioClip(AudioClip clipToPlay, bool loop = false, Transform newParent = null, bool allowDuplicates = true, bool allowSameFrameDuplicates = true)
    {
        RemakeDestroyedAudioSources();
        // With duplicates disallowed, the call is dropped if any pooled source is already playing
        // this clip; the same-frame check only runs when duplicates are allowed.
        if (!allowDuplicates)
        {
            foreach (AudioSource source in _audioSources)
            {
                if (source.isPlaying && source.clip == clipToPlay)
                {
                    return;
                }
            }
        }
        else if (!allowSameFrameDuplicates)
        {
            if (unduplicatableSoundsStartedThisFrame.Contains(clipToPlay))
            {
                return;
            }
            // The clip is recorded before a source is chosen, so a second call for it in the same
            // frame returns early.
            unduplicatableSoundsStartedThisFrame.Add(clipToPlay);
        }


        AudioSource audioSource = GetNextAudioSource();
        if (newParent != null)
        {
            // The source stays under the new parent after playing and is not moved back; if that
            // parent is destroyed, RemakeDestroyedAudioSources replaces it.
            audioSource.transform.parent = newParent;
        }
        audioSource.clip = clipToPlay;
        audioSource.loop = loop;
        audioSource.Play();
    }

    /// <summary>
    /// A source played under a new parent goes with that parent when it is destroyed; it is made
    /// anew under the list's own parent.
    /// </summary>
    private void RemakeDestroyedAudioSources()
    {
        for (int i = 0; i < _audioSources.Count; i++)
        {
            if (_audioSources[i] == null)
            {
                // Unity's == null is true for a destroyed component, and the replacement takes the
                // same slot, so the rotation order is kept.
                _audioSources[i] = CreateNewAudioSources(1, _parent)[0];
            }
        }
    }

    private AudioSource GetNextAudioSource()
    {
        // Round-robin over the pool: with a count of 4, calls use sources 0, 1, 2, 3, then 0
        // again, cutting off whatever source 0 was playing. A count of zero makes the modulo throw
        // DivideByZeroException.
        AudioSource source = _audioSources[_audioSourceIndex % _audioSourceCount];
        _audioSourceIndex++;
        return source;
    }
}
