/*
 * Owns two AudioSourceList pools, one for sound effects and one for music. Each pool is sized from
 * the inspector and tied to its own volume and mute scriptables. Static PlaySFX and PlayMusic
 * route clips through the instance set by Initialize. LateUpdate clears the effects pool's
 * same-frame list so that blocking lasts a single frame.
 */
using UnityEngine;
using BraneZa.Scriptables;

namespace Cube
{
    public class AudioController : MonoBehaviour
    {
        public static AudioController Instance;

        [SerializeField] private int _sfxSourceCount;
        [SerializeField] private int _musicSourceCount;

        private AudioSourceList _sfxSources;
        private AudioSourceList _musicSources;

        [Header("Volume settings")]

        [SerializeField] private ScriptableValueFloat sfxValue;
        [SerializeField] private ScriptableValueBool sfxMute;
        [SerializeField] private ScriptableValueFloat musicValue;
        [SerializeField] private ScriptableValueBool musicMute;

        private void Awake()
        {
            // Only the first controller sets itself up. A later one leaves Instance alone and has
            // no pools.
            if (Instance == null)
            {
                Initialize();
            }
        }

        public void Initialize()
        {
            Instance = this;

            // Both pools create their sources as children of this controller's transform.
            _sfxSources = new AudioSourceList(_sfxSourceCount, transform, sfxValue, sfxMute);
            _musicSources = new AudioSourceList(_musicSourceCount, transform, musicValue, musicMute);
        }

        /// <summary>
        /// Runs after the frame's Update calls, so sounds started in one frame are blocked only
        /// within that same frame. A later instance has no pools to clear.
        /// </summary>
        private void LateUpdate()
        {
            _sfxSources?.ClearUnduplicatableSoundsList();
        }

        /// <summary>
        /// Effects may overlap across frames, but by default the same clip cannot start twice in
        /// one frame.
        /// </summary>
        public static void PlaySFX(AudioClip clipToPlay, bool loop = false, bool allowSameFrameDuplicates = false)
        {
            Instance._sfxSources.PlayAudioClip(clipToPlay, loop, null, true, allowSameFrameDuplicates);
        }

        /// <summary>
        /// Music loops by default and is skipped while the same clip is already playing in the
        /// music pool.
        /// </summary>
        public static void PlayMusic(AudioClip clipToPlay, bool loop = true, bool allowDuplicates = false)
        {
            Instance._musicSources.PlayAudioClip(clipToPlay, loop, null, allowDuplicates);
        }
    }
}
