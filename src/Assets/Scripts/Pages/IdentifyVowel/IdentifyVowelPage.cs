/*
 * Runs a vowel-shooting game in which the player drags a water gun under a row of letter ducks and
 * releases it to shoot. On release the gun first animates to the nearest standing duck, if one is
 * within 150 units, and only then fires. A hit only counts when the gun ended within 10 units of
 * that duck. Each vowel hit raises the passed-level count kept by the base class. When the last
 * standing vowel falls a new set is added, and when the reward threshold is reached the ducks
 * leave and the page shows the achievement or restarts after three seconds. A hint timer plays
 * alternating spoken hints every seven seconds, restarting on each release and stopping when a
 * drag begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Pages
{
    public class IdentifyVowelPage : RewardablePageBase
    {
        private  const int MaximumTotalResult = 12;

        #region Fields

        public Assets.Scripts.Pages.IdentifyVowel.WaterGun WaterGun;
        public Assets.FenvilorLib.Unity3D.Layout.Scaler GameLayout;
        public Assets.Scripts.Pages.IdentifyVowel.DuckSet DuckSet;
        public Assets.Scripts.Pages.IdentifyVowel.GameDisplay GameDisplay;

        /// <summary>
        /// While more than MaxCorrectLetters hits remain before the reward, each set holds a random
        /// count of vowels in this inclusive range, and consonants fill the set up to CountLetters.
        /// </summary>
        public int MinCorrectLetters = 3;
        public int MaxCorrectLetters = 5;
        public int CountLetters = 7;

        private readonly List<char> _correctLetters = new List<char> { 'a', 'e', 'i', 'o', 'u' };
        /// <summary>
        /// Filled in Start with every letter from 'a' to 'z' that is not in _correctLetters, giving
        /// 21 consonants.
        /// </summary>
        private readonly List<char> _incorrectLetters = new List<char>();

        private DispatcherTimer _soundHintTimer;
        /// <summary>
        /// Never reset, so the hints keep alternating across restarts and page visits.
        /// </summary>
        private int _soundHintIndex;
        private readonly List<string> _soundHints = new List<string> { "IdentifyVowel/Ducks_2", "IdentifyVowel/Ducks_3" };
        private bool _isFirstMistake = true;
        private DispatcherTimer _restartTimer;

        /// <summary>
        /// Counts wrong shots since the last navigation or restart and chooses the spoken feedback
        /// for the 1st, 4th and 8th miss.
        /// </summary>
        private uint _mistakesCount;

        #endregion

        protected override void InitPassedLevelsCount()
        {
            PassedLevelsCount = Application.AppOptions.Ducks_PassedLevelsToReward;
        }

        protected override void SavePassedLevelCount()
        {
            Application.AppOptions.Ducks_PassedLevelsToReward = PassedLevelsCount;
        }

        #region Implementation of IPage

        public override void NextTask()
        {
        }

        public override void PrevTask()
        {
        }

        protected override void Start()
        {
            base.Start();

            // Walks the character codes 'a' through 'z' as ints, casting each back to char.
            for (int i = 'a'; i <= 'z'; i++)
            {
                if(_correctLetters.Contains((char)i)) continue;
                _incorrectLetters.Add((char)i);
            }

            // Fire is passed as the move callback, so it runs only after the gun finishes sliding
            // to a duck; if no duck is close enough, nothing is fired.
            WaterGun.OnUp += () =>
            {
                MoveGunToDuck(Fire);
                RestartSoundHint();
            };
            WaterGun.OnDragBegan += StopSoundHint;

            InitGame();
        }

        private void InitGame()
        {
            // The layout's x scale is handed to the gun so that screen drag deltas can be
            // converted into the gun's local units.
            DuckSet.Clear();
           
            GameLayout.Scale();
            WaterGun.Init(GameLayout.transform.localScale.x);
        }

        private void Fire()
        {
            Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_water_gun_fire_CORRECTED", false);

            var gunPosition = (Vector2)WaterGun.transform.localPosition;
            var duckNearly = GetDuckNearly(gunPosition);
            if (duckNearly == null) return;

            // The move target is clamped to the gun's range, so a duck beyond MinXPosition or
            // MaxXPosition can leave a gap above 10. That shot is then ignored without counting a
            // miss, though the fire sound has already played.
            var absDeltaX = Mathf.Abs(gunPosition.x - duckNearly.transform.localPosition.x);
            if(absDeltaX > 10) return;

            if(IsCorrectLetter(duckNearly))
            {
                IncreasePassedLevelCount();
                GameDisplay.DisplayCount = PassedLevelsCount;

                // Once the reward threshold is reached, this duck's fall ends the round through
                // FinishActivity instead of bringing in a new set.
                if(NeedShowAchivement)
                {
                    GameDisplay.UpdateDisplay(TimeSpan.FromSeconds(0.75), true, () =>
                    {
                        AnimateUpdateProgressBar(null, TimeSpan.FromSeconds(0.5));

                    });
                    duckNearly.FallAnimation(FinishActivity);
                    WaterGun.FireAnimation(null);
                    return;
                }

                // Counted before the hit duck's fall starts, so a count of 1 marks it as the last
                // standing vowel, and a new set is added once the jet animation ends.
                var upCorrectDucksCount = DuckSet.Ducks.Count(d => !d.IsDown && IsCorrectLetter(d));
                
                duckNearly.FallAnimation(() => GameDisplay.UpdateDisplay(TimeSpan.FromSeconds(0.75), true, () =>
                {
                    AnimateUpdateProgressBar(null, TimeSpan.FromSeconds(0.5));
                }));

                if (upCorrectDucksCount == 1) //last correct
                {
                    WaterGun.FireAnimation(() => DuckSet.AddDucks(GenerateLetters(), null));
                }
                else
                {
                    RestartSoundHint();
                    WaterGun.FireAnimation(null);
                }
            }
            else
            {
                WaterGun.FireAnimation(null);

                _mistakesCount++;

                // Only the 1st miss plays Ducks_4, and only the 4th and 8th play Ducks_5; any
                // other miss is silent.
                if(_mistakesCount == 1)
                {
                    Application.AppMediaPlayer.PlaySound("IdentifyVowel/Ducks_4", true);
                }

                if (_mistakesCount == 4 || _mistakesCount == 8)
                {
                    Application.AppMediaPlayer.PlaySound("IdentifyVowel/Ducks_5", true);
                }
            }
        }

        private bool IsCorrectLetter(Assets.Scripts.Pages.IdentifyVowel.Duck duck)
        {
            // Only the first character of the duck's Letter is compared against the vowels.
            return _correctLetters.Contains(duck.Letter[0]);
        }

        private void MoveGunToDuck(Action callback)
        {
            var gunPosition = (Vector2)WaterGun.transform.localPosition;
            var duckNearly = GetDuckNearly(gunPosition);
            if(duckNearly == null) return;

            var absDeltaX = Mathf.Abs(gunPosition.x - duckNearly.transform.localPosition.x);
            // Beyond 150 units the gun stays put and the callback is not run, so a release far
            // from any duck does nothing.
            if(absDeltaX > 150) return;

            Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_water_gun_install", false);

            WaterGun.AnimateMoveTo(duckNearly.transform.localPosition.x, callback);
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);
            // Only resets state here; the ducks arrive later, in OnNavigatedToCompleted.
            InitGame();

            _mistakesCount = 0;
            GameDisplay.Reset(PassedLevelsCount);
            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
            Application.AppMediaPlayer.PlayParkAmbience();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            Action onDucksAdded = () => Application.AppMediaPlayer.PlaySoundsLine("IdentifyVowel/Ducks_1a", "IdentifyVowel/Ducks_1b");
            // The flag is saved right away, so the intro plays on the first visit only, even if
            // the page is left before the ducks finish arriving.
            if (!Application.AppOptions.IdentifyVowelIntroShowed)
            {
                onDucksAdded += ShowIntro;
                Application.AppOptions.IdentifyVowelIntroShowed = true;
            }
            DuckSet.AddDucks(GenerateLetters(), onDucksAdded);
            // The hint timer is created but not begun here; it starts only through
            // RestartSoundHint, on a gun release or on a correct hit that is not the last vowel.
            InitSoundHint();
        }

        public override void OnNavigatedFrom()
        {
            DuckSet.Stop();
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
            base.OnNavigatedFrom();
        }

        private void FinishActivity()
        {
            MakeNavigationButtonsGray();
            RewardsDataManager.Instance.TryWinDecoration(GetType());

            // Every still-standing duck is knocked down before the set leaves the screen.
            DuckSet.Ducks.Where(d => !d.IsDown).ToList().ForEach(d => d.FallAnimation(null));
            DuckSet.GoAwayDucks(() =>
            {
                GameDisplay.ShowBlinkingAnimation();
                if (NeedShowAchivement)
                {
                    ShowAchievement();
                }
                else
                {
                    RestartGame();
                }
            });
            StopSoundHint();
            Application.AppMediaPlayer.PlaySound("shared/complement_gotMaximum", false);

        }

        private void RestartGame()
        {
            // Destroying the previous timer component keeps at most one restart pending.
            if(_restartTimer != null) Destroy(_restartTimer);

            _restartTimer = gameObject.AddComponent<DispatcherTimer>();
            _restartTimer.Interval = TimeSpan.FromSeconds(3);
            _restartTimer.Tick += (sender, args) =>
            {
                DuckSet.AddDucks(GenerateLetters(), null);
                _mistakesCount = 0;
                GameDisplay.Reset(0);
            };
            _restartTimer.Begin();
        }



        private void ShowIntro()
        {
            WaterGun.ShowIntro();
        }

        #endregion

        private List<char>GenerateLetters()
        {
            
            // countCorrect is the number of hits still needed for the reward. With
            // PassedLevelsForReward 10 and PassedLevelsCount 7, it is 3, which is not above 5, so
            // the set gets exactly 3 vowels and 4 consonants. With 8 remaining, Random.Range(3, 6)
            // picks 3 to 5, because the integer overload excludes its upper bound.
            var countCorrect = PassedLevelsForReward - PassedLevelsCount;

            var correctLetterCount = countCorrect <= MaxCorrectLetters ? countCorrect : Random.Range(MinCorrectLetters, MaxCorrectLetters + 1);
            var incorrectLetterCount = CountLetters - correctLetterCount;

            var result = new List<char>();

            // Each letter is picked on its own, so vowels and consonants can repeat within a set.
            for (var i = 0; i < correctLetterCount; i++)
            {
                result.Add(_correctLetters[Random.Range(0, _correctLetters.Count)]);
            }

            for (var i = 0; i < incorrectLetterCount; i++)
            {
                result.Add(_incorrectLetters[Random.Range(0, _incorrectLetters.Count)]);
            }

            result.Shuffle();

            return result;
        }

        private Assets.Scripts.Pages.IdentifyVowel.Duck GetDuckNearly(Vector2 position)
        {
            // Picks the standing duck closest in local 2D position, or null once all ducks are
            // down.
            return DuckSet.Ducks
                .Where(d => !d.IsDown)
                .OrderBy(d => Vector2.Distance(position, d.transform.localPosition))
                .FirstOrDefault();
        }

        private void InitSoundHint()
        {
            if(_soundHintTimer != null) Destroy(_soundHintTimer);

            _soundHintTimer = gameObject.AddComponent<DispatcherTimer>();
            _soundHintTimer.IsLooped = true;
            _soundHintTimer.Interval = TimeSpan.FromSeconds(7);
            _soundHintTimer.Tick += (sender, args) =>
            {
                // The modulo makes the hints alternate between the two clips, Ducks_2, Ducks_3,
                // Ducks_2 and so on.
                var soundHint = _soundHints[_soundHintIndex % _soundHints.Count];
                Application.AppMediaPlayer.PlaySound(soundHint);
                _soundHintIndex++;
            };
        }

        private void StopSoundHint()
        {
            if (_soundHintTimer != null) _soundHintTimer.Stop();
        }

        private void RestartSoundHint()
        {
            if (_soundHintTimer != null)
            {
                _soundHintTimer.Stop();
                _soundHintTimer.Begin();
            }   
        }


    }
}
