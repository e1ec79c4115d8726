/*
 * Extends MediaPlayerBase with the game's sounds: looped background music and park ambience,
 * played through the base class's Source, plus single sounds through its PlaySound. The music
 * level is kept in _musicVolume and applied whenever PlayBackgroundMusic runs. SetMusicVolume and
 * PlayParkAmbience start their loops only while AppOptions.PlayBackgroundSound is on, but a direct
 * PlayBackgroundMusic call does not check it.
 */
using Assets.FenvilorLib.Unity3D.Audio;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary> The game's media player: background music, park ambience and its own voices. </summary>
    public class AppMediaPlayer : MediaPlayerBase
    {
        private const string MusicName = "music/background_music";
        private const string ParkAmbienceName = "music/park_ambience";
        private const float SilentVolume = 0.3f;
        private static readonly string[] CorrectSounds = { "shared/correct_1", "shared/correct_2", "shared/correct_3" };
        private static readonly string[] IncorrectSounds = { "shared/incorrect_1", "shared/incorrect_2" };
        private readonly System.Random _random = new System.Random();
        private float _musicVolume = 1;

        public void PlayBackgroundMusic()
        {
            var music = Source(MusicName);
            music.volume = _musicVolume;
            // The volume is set before the isPlaying check, so running music changes level without
            // restarting.
            if (!music.isPlaying)
            {
                music.loop = true;
                music.Play();
            }
        }

        public void StopBackgroundMusic()
        {
            Source(MusicName).Stop();
        }

        public void BackgroundMusicMakeLoud()
        {
            SetMusicVolume(1);
        }

        public void BackgroundMusicMakeSilent()
        {
            SetMusicVolume(SilentVolume);
        }

        public void BackgroundMusicTurnVolumeOff()
        {
            SetMusicVolume(0);
        }

        private void SetMusicVolume(float volume)
        {
            // The level is stored even when background sound is off, so it takes effect when the
            // music is started later.
            _musicVolume = volume;
            if (Application.AppOptions.PlayBackgroundSound)
            {
                PlayBackgroundMusic();
            }
        }

        public void PlayParkAmbience()
        {
            var ambience = Source(ParkAmbienceName);
            if (Application.AppOptions.PlayBackgroundSound && !ambience.isPlaying)
            {
                ambience.loop = true;
                ambience.Play();
            }
        }

        public void StopParkAmbience()
        {
            Source(ParkAmbienceName).Stop();
        }

        public void PlayCorrectSound()
        {
            // Next(3) gives 0, 1 or 2, so each correct clip has an equal chance.
            PlaySound(CorrectSounds[_random.Next(CorrectSounds.Length)]);
        }

        public void PlayIncorrectSound()
        {
            PlaySound(IncorrectSounds[_random.Next(IncorrectSounds.Length)]);
        }

        public void SoundLetter(string letterPath)
        {
            PlaySound(letterPath);
        }

        public void SoundItem(string itemPath)
        {
            PlaySound(itemPath);
        }
    }
}
