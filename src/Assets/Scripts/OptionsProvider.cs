/*
 * Gives the rest of the game typed access to saved settings and progress: a sound flag, an intro
 * flag, per-game letter and word indexes, pass counters toward rewards, and reward state. Each
 * property is paired with a private key string. Its getter asks the base class's GetValueOrDefault
 * for that key with a per-property fallback and casts the result. Its setter hands the value to
 * Save under the same key. The class holds no values of its own, so every read and write goes
 * through the base class.
 */
using Assets.FenvilorLib.Unity3D.LocalStorage;
using UnityEngine;

namespace Assets.Scripts
{
    public class OptionsProvider : OptionsProviderBase
    {
        /// <summary>
        /// The key strings are the names values are stored under. Changing one means values saved
        /// under the old text are no longer read back through that property.
        /// </summary>
        private const string LearnSounds_CurrentLetterIndexName = "LearnSounds_CurrentLetterIndex";
        private const string LearnSounds_LastUnlockedLetterName = "LearnSounds_LastUnlockedLetter";
        private const string BuildBlocks_CurrentLetterIndexName = "BuildBlocks_CurrentLetterIndex";
        private const string BuildBlocks_LastUnlockedLetterName = "BuildBlocks_LastUnlockedLetter";
        private const string MakeWords_WordToOpenIndexName = "MakeWords_WordToOpenIndex";
        private const string IdentifyVowelIntroShowedName = "IdentifyVowelIntroShowed";
        private const string PlayBackgroundSoundName = "PlayBackgroundSound";


        /// <summary>
        /// The Bubbles, MakeWords, Bowling, Ducks and Moles keys below store under the text
        /// PassedLettersCountToReward, although their properties say PassedLevelsToReward. Only the
        /// string matters for storage, so keep it unchanged to keep reading saved counters.
        /// </summary>
        private const string LearnSounds_PassedLettersCountToRewardName = "LearnSounds_PassedLettersCountToReward";
        private const string BuildBlocks_PassedLettersCountToRewardName = "BuildBlocks_PassedLettersCountToReward";
        private const string Bubbles_PassedLevelsToRewardName = "Bubbles_PassedLettersCountToReward";
        private const string MakeWords_PassedLevelsToRewardName = "MakeWords_PassedLettersCountToReward";
        private const string Bowling_PassedLevelsToRewardName = "Bowling_PassedLettersCountToReward";
        private const string Ducks_PassedLevelsToRewardName = "Ducks_PassedLettersCountToReward";
        private const string Moles_PassedLevelsToRewardName = "Moles_PassedLettersCountToReward";

        private const string Rewards_DecorationsName = "Rewards_Decorations";
        /// <summary>
        /// The stored key is this literal text, including the trailing Name.
        /// </summary>
        private const string Rewards_NeedChoosePlatformName = "Rewards_NeedChoosePlatformName";
        private const string Rewards_CurrentPlatformIdName = "Rewards_CurrentPlatformId";
 
        /// <summary>
        /// The getter casts the returned value to bool, so whatever is saved under this key must
        /// come back as a bool.
        /// </summary>
        public bool PlayBackgroundSound
        {
            // Defaults to true, so background sound is on until something saves false.
            get { return (bool)GetValueOrDefault(PlayBackgroundSoundName, true); }
            set { Save(PlayBackgroundSoundName, value); }        
        }

        public bool IdentifyVowelIntroShowed
        {
            get { return (bool)GetValueOrDefault(IdentifyVowelIntroShowedName, false); }
            set { Save(IdentifyVowelIntroShowedName, value); }        
        }

        public int MakeWords_WordToOpenIndex
        {
            // Starts at 0 when nothing has been saved.
            get { return (int)GetValueOrDefault(MakeWords_WordToOpenIndexName, 0); }
            set { Save(MakeWords_WordToOpenIndexName, value); }        
        }


        public int BuildBlocks_LastUnlockedLetter
        {
            get { return (int)GetValueOrDefault(BuildBlocks_LastUnlockedLetterName, 0); }
            set { Save(BuildBlocks_LastUnlockedLetterName, value); }        
        }

        public int BuildBlocks_CurrentLetterIndex
        {
            // The fallback is -1, which lies outside any zero-based index, unlike the 0 fallback
            // of BuildBlocks_LastUnlockedLetter.
            get { return (int)GetValueOrDefault(BuildBlocks_CurrentLetterIndexName, -1); }
            set { Save(BuildBlocks_CurrentLetterIndexName, value); }
        }

        public int LearnSounds_LastUnlockedLetter
        {
            get { return (int)GetValueOrDefault(LearnSounds_LastUnlockedLetterName, 0); }
            set { Save(LearnSounds_LastUnlockedLetterName, value); }
        }

        public int LearnSounds_CurrentLetterIndex
        {
            // Same -1 fallback as BuildBlocks_CurrentLetterIndex.
            get { return (int)GetValueOrDefault(LearnSounds_CurrentLetterIndexName, -1); }
            set { Save(LearnSounds_CurrentLetterIndexName, value); }
        }

        public int LearnSounds_PassedLettersCountToReward
        {
            // All reward counters start at 0 when nothing has been saved.
            get { return (int)GetValueOrDefault(LearnSounds_PassedLettersCountToRewardName, 0); }
            set { Save(LearnSounds_PassedLettersCountToRewardName, value); }
        }

        public int BuildBlocks_PassedLettersCountToReward
        {
            get { return (int)GetValueOrDefault(BuildBlocks_PassedLettersCountToRewardName, 0); }
            set { Save(BuildBlocks_PassedLettersCountToRewardName, value); }
        }


        public int Bubbles_PassedLevelsToReward
        {
            get { return (int)GetValueOrDefault(Bubbles_PassedLevelsToRewardName, 0); }
            set { Save(Bubbles_PassedLevelsToRewardName, value); }
        }

        public int MakeWords_PassedLevelsToReward
        {
            get { return (int)GetValueOrDefault(MakeWords_PassedLevelsToRewardName, 0); }
            set { Save(MakeWords_PassedLevelsToRewardName, value); }
        }

        public int Bowling_PassedLevelsToReward
        {
            get { return (int)GetValueOrDefault(Bowling_PassedLevelsToRewardName, 0); }
            set { Save(Bowling_PassedLevelsToRewardName, value); }
        }

        public int Ducks_PassedLevelsToReward
        {
            get { return (int)GetValueOrDefault(Ducks_PassedLevelsToRewardName, 0); }
            set { Save(Ducks_PassedLevelsToRewardName, value); }
        }

        public int Moles_PassedLevelsToReward
        {
            get { return (int)GetValueOrDefault(Moles_PassedLevelsToRewardName, 0); }
            set { Save(Moles_PassedLevelsToRewardName, value); }
        }

        public string Rewards_Decorations
        {
            // Falls back to the text "[]" rather than an empty string when nothing has been saved.
            get { return (string)GetValueOrDefault(Rewards_DecorationsName, "[]"); }
            set { Save(Rewards_DecorationsName, value); }
        }

        public bool Rewards_NeedChoosePlatform
        {
            // Defaults to true, so the first read reports that a platform still has to be chosen.
            get { return (bool)GetValueOrDefault(Rewards_NeedChoosePlatformName, true); }
            set { Save(Rewards_NeedChoosePlatformName, value); }
        }

        public string Rewards_CurrentPlatformId
        {
            // Falls back to string.Empty when no platform id has been saved.
            get { return (string)GetValueOrDefault(Rewards_CurrentPlatformIdName, string.Empty); }
            set { Save(Rewards_CurrentPlatformIdName, value); }
        }
    }
}
