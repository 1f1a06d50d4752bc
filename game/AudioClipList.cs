/*
 * Maps music and sound-effect enum values to clips held in two inspector lists, using each enum's
 * integer value as the list index. The static getters go through the instance that Awake stores,
 * so they need that Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioClipList : MonoBehaviour
{
    public static AudioClipList Instance;

    [SerializeField] private List<AudioClip> _musicList = new List<AudioClip>();
    [SerializeField] private List<AudioClip> _sfxList = new List<AudioClip>();

    private void Awake()
    {
        Instance = this;
    }

    public static AudioClip GetMusicClip(MusicEnum music)
    {
        return GetClipFromList(Instance._musicList, (int) music);
    }

    public static AudioClip GetSFXClip(SFXEnum sfx)
    {
        return GetClipFromList(Instance._sfxList, (int) sfx);
    }

    private static AudioClip GetClipFromList(List<AudioClip> clipList, int clipIndex)
    {
        // An index at or past the list's count returns null rather than throwing.
        if (clipIndex >= clipList.Count)
        {
            return null;
        }
        return clipList[clipIndex];
    }
}
