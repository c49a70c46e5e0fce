/*
 * Loads clips from Resources by path, caches them, and plays them all on one AudioSource that
 * Awake adds. Effects and number callouts play as overlapping one-shots; only the wheel rotation
 * is set as the source's clip, which is what StopSound compares against. Muting acts on that one
 * source, so it silences every sound.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// Plays the game's sounds from Resources/Sounds: effects as one-shots, the wheel rotation as
    /// the source's own clip so that it can be stopped.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager instance;

        private const string SOUNDS_PATH = "Sounds/";
        private const string NUMBER_SOUNDS_PATH = "Sounds/Numbers/";

        private AudioSource _audioSource;
        private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

        private void Awake()
        {
            instance = this;
            _audioSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlaySound(SoundTypes soundType)
        {
            // The enum member name is the file name: SoundTypes.Win loads Sounds/Win.
            AudioClip clip = GetClip(SOUNDS_PATH + soundType);
            if (soundType == SoundTypes.wheelRotate)
            {
                _audioSource.clip = clip;
                _audioSource.Play();
            }
            else
            {
                _audioSource.PlayOneShot(clip);
            }
        }

        public void StopSound(SoundTypes soundType)
        {
            // Stops only when the asked-for clip is the one PlaySound assigned, which happens only
            // for the wheel rotation.
            if (_audioSource.clip == GetClip(SOUNDS_PATH + soundType))
            {
                _audioSource.Stop();
            }
        }

        public void PlayNumberSound(int number)
        {
            _audioSource.PlayOneShot(GetClip(NUMBER_SOUNDS_PATH + number));
        }

        public void ToggleAudio(bool isOn)
        {
            _audioSource.mute = !isOn;
        }

        private AudioClip GetClip(string path)
        {
            if (!_clips.TryGetValue(path, out AudioClip clip))
            {
                clip = Resources.Load<AudioClip>(path);
                // A missing file caches null too, so it is looked up only once.
                _clips[path] = clip;
            }
            return clip;
        }
    }

    public enum SoundTypes
    {
        wheelRotate,
        Win,
        Chips,
        TakeBet,
        ClearChips,
        Buttons
    }
}
