/*
 * Runs a letter-bubble game. Each round picks a target letter, has BubbleFactory spawn bubbles in
 * that round's color, and counts taps on bubbles that show the letter while Bottle runs a timer. A
 * round ends after MaximumTotalResult correct taps or when Bottle reports that its time is up.
 * Both paths go through RoundFinished, which stops spawning, pops leftover bubbles, plays spoken
 * feedback and then calls FinishRound. FinishRound animates the inherited progress bar, then
 * either shows a reward or offers an intro bubble that starts the next round when tapped. The
 * first round starts on its own from a one-shot timer set up in OnNavigatedTo.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.Scripts.Pages.PopLetterBubbles;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Pages
{
    public class PopLetterBubblesPage : RewardablePageBase
    {
        #region Constants

        private const char MinChar = 'a';
        private const string BottleDrainSoundFile = "identify_sounds/identify_sounds_bottle_drain";
        /// <summary>
        /// Number of correct taps that ends a round early; RoundFinished also uses it to choose the
        /// "maximum" voice clip.
        /// </summary>
        private const int MaximumTotalResult = 12;
        #endregion

        #region Fields

        /// <summary>
        /// Static, so the target letter is held per type rather than per page instance;
        /// InitCurrentLetter sets it and BubbleOnClick compares against it case-insensitively.
        /// </summary>
        public static char CurrentLetter;
        public BubbleFactory BubbleFactory;
        public int CountCorrectAnswers;
        public Bottle Bottle;
        public int ColorIndex;
        /// <summary>
        /// Order in which Bottle.Colors indices are used, one per round; InitColors builds it and
        /// ColorIndex selects the current entry.
        /// </summary>
        private List<int> _colorNumbers = new List<int>();
        public UIButtonSimple ButtonPause;
        public bool IsGamePaused;
        public bool EnablePopLetterBubbles;
        public GameObject RightWall,LeftWall;

        /// <summary>
        /// Bubbles currently spawned by BubbleFactory; the create and destroy callbacks wired in
        /// Start add and remove them.
        /// </summary>
        private readonly List<Bubble> Bubbles = new List<Bubble>();
        private readonly List<char> _allLetters = new List<char>();
        /// <summary>
        /// Letter pool for the very first round only; later rounds draw from _allLetters.
        /// </summary>
        readonly List<char> _lettersToBeginWith = new List<char>{'a','d','e','g'};
        private readonly Random _random = new Random();
        private bool _isFirstTask = true;
        private char _maxChar;
        private DispatcherTimer _gameRunnerTimer;
        private INativePlugin _nativePlugin;
        #endregion

        public override void NextTask()
        {
        }

        public override void PrevTask()
        {
        }

        /// <summary>
        /// Reward progress is kept in the app options so it survives leaving the page; the base
        /// Awake loads it here and each save writes it back.
        /// </summary>
        protected override void InitPassedLevelsCount()
        {
            PassedLevelsCount = Application.AppOptions.Bubbles_PassedLevelsToReward;
        }

        protected override void SavePassedLevelCount()
        {
            Application.AppOptions.Bubbles_PassedLevelsToReward = PassedLevelsCount;
        }

        #region Event Handlers

        protected override void Start()
        {
            base.Start();
            _nativePlugin = new NativePluginFactory().GetNativePlugin();
            // Created bubbles are tracked so PopAllBubbles can reach them; a destroyed bubble is
            // removed from the list before its GameObject is destroyed.
            BubbleFactory.OnCreatedBubble = bubble => Bubbles.Add(bubble);
            BubbleFactory.OnDestroyBubble = bubble =>
                {
                    Bubbles.Remove(bubble);
                    Destroy(bubble.gameObject);
                };
            BubbleFactory.OnTapBubble = BubbleOnClick;
            ButtonPause.Click += (sender, args) =>
                {
                    if(IsGamePaused)
                    {
                        UnpauseGame();
                    }
                    else
                    {
                        PauseGame();
                    }
                };
        }

        /// <summary>
        /// Restores normal time and the pause icon, and restarts the looping bottle-drain sound
        /// only while a round is running, because the sound stays stopped between rounds.
        /// </summary>
        private void UnpauseGame()
        {
            IsGamePaused = false;
            Time.timeScale = 1;
            var button = ButtonPause.GetComponent<UIImageButtonSimple>();
            button.NormalSpriteName = "button_pause_normal";
            button.PressedSpriteName = "button_pause_pressed";
            button.TargetUiSprite.spriteName = "button_pause_normal";
            if (EnablePopLetterBubbles)
            {
                Application.AppMediaPlayer.PlaySoundEffect(BottleDrainSoundFile, false, true, 0.6f);
            }
        }

        /// <summary>
        /// Setting Time.timeScale to 0 halts time-scaled movement; the drain sound is stopped
        /// explicitly and the button switches to the play icon.
        /// </summary>
        private void PauseGame()
        {
            Application.AppMediaPlayer.StopSoundEffect(BottleDrainSoundFile);
            IsGamePaused = true;
            Time.timeScale = 0;
            var button = ButtonPause.GetComponent<UIImageButtonSimple>();
            button.NormalSpriteName = "button_play_normal";
            button.PressedSpriteName = "button_play_pressed";
            button.TargetUiSprite.spriteName = "button_play_normal";
        }

        private void BubbleOnClick(Bubble bubble)
        {
            // Taps are ignored on a null bubble, while paused, or between rounds when
            // EnablePopLetterBubbles is false.
            if(bubble == null || IsGamePaused || !EnablePopLetterBubbles)
            {
                return;
            }
            // A matching tap pops the bubble and counts, and the twelfth match ends the round at
            // once; a wrong tap only vibrates and leaves the count unchanged.
            if (bubble.Letter.Equals(CurrentLetter.ToString(),StringComparison.OrdinalIgnoreCase))
            {
                bubble.Pop();
                CountCorrectAnswers++;
                if (CountCorrectAnswers >= MaximumTotalResult)
                {
                    RoundFinished();
                }
            }
            else
            {
                _nativePlugin.Vibrate(200);
            }
        }
        #endregion

        #region Methods

        #region Common Methods
        public override void OnNavigatedTo(object arg)
        {
            _maxChar = 'z';
            // Walks the char codes from 'a' to 'z' inclusive, which adds 26 letters.
            for (int i = MinChar; i <= _maxChar; i++)
            {
                _allLetters.Add((char)i);
            }
            // Any timer left from an earlier visit is destroyed before a new one is created.
            if (_gameRunnerTimer != null) Destroy(_gameRunnerTimer);
            _gameRunnerTimer = gameObject.AddComponent<DispatcherTimer>();
            _gameRunnerTimer.IsLooped = false;
            _gameRunnerTimer.Interval = TimeSpan.FromSeconds(7);
            // The first round starts 7 seconds after navigation with no intro bubble. This is also
            // the only place where Bottle's time-out is hooked to RoundFinished, and later rounds
            // keep that hook.
            _gameRunnerTimer.Tick += (sender, args) =>
                {
                    Application.AppMediaPlayer.PlaySoundEffect(BottleDrainSoundFile, false, true, 0.6f);
                    StartRound();
                    Bottle.OnTimeFinished = RoundFinished;
                };
            _gameRunnerTimer.Begin();

            // Color 0 is always the first round's color; see InitColors.
            _colorNumbers = InitColors();
            ColorIndex = 0;
            Bottle.SetColor(Bottle.Colors[_colorNumbers[ColorIndex]]);
            Bottle.StopTimerAndAnimation();
            Bottle.SetFullBottle();
            
            BubbleFactory.BubblesLayout.RemoveAllChild();
            Bubbles.Clear();
            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
            // The base call runs after the page state has been reset; it clears a finished reward
            // cycle and redraws the progress bar.
            base.OnNavigatedTo(arg);
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            Application.AppMediaPlayer.DeferredSoundPlay("Bubbles/bubbles_intro_1", 500);
            PlaceWalls();
            
        }

        /// <summary>
        /// Places the walls at the visible horizontal edges of the main orthographic camera. Half
        /// the view width is orthographicSize times aspect, so size 5 with aspect 1.5 puts the
        /// walls at x = -7.5 and 7.5.
        /// </summary>
        private void PlaceWalls()
        {
            float screenPositionForLeftWall = -Camera.main.orthographicSize * Camera.main.aspect;
            LeftWall.transform.position = new Vector3(screenPositionForLeftWall, 0);
            RightWall.transform.position = new Vector3(-screenPositionForLeftWall, 0);
        }

        /// <summary>
        /// Returns every Bottle.Colors index with 0 kept first and the rest shuffled. With four
        /// colors, [0,1,2,3] becomes [1,2,3], perhaps [3,1,2] after Shuffle, and finally [0,3,1,2].
        /// </summary>
        private List<int> InitColors()
        {
            List<int> result = new List<int>();
            for (int i = 0; i < Bottle.Colors.Count; i++)
            {
                result.Add(i);
            }
            result.Remove(0);
            result.Shuffle();
            result.Insert(0, 0);
            return result;
        }

        /// <summary>
        /// Shows a single bubble in the next round's color. Tapping it, unless paused, pops it,
        /// plays a star sound, restarts the drain sound and starts the round. Its own destroy
        /// callback only destroys its GameObject and does not touch Bubbles.
        /// </summary>
        private void StartRoundIntro()
        {
            int numberOfColor = _colorNumbers[ColorIndex];
            BubbleFactory.ColorIndex = numberOfColor;
            
            var introBubble = BubbleFactory.CreateBubble(
                delegate(Bubble bubble)
                    {
                        if (IsGamePaused)
                        {
                            return;
                        }
                        bubble.Pop();
                        Application.AppMediaPlayer.PlaySoundEffect("identify_sounds/identify_sounds_star_bubble");
                        Application.AppMediaPlayer.PlaySoundEffect(BottleDrainSoundFile, false, true, 0.6f);
                        StartRound();
                    });
            introBubble.OnDestroyBubble = b => Destroy(b.gameObject);
        }

        private void StartRound()
        {
            
            // The count is reset and taps are reopened before spawning begins, so the new round
            // counts from zero.
            CountCorrectAnswers = 0;
            EnablePopLetterBubbles = true;

            int numberOfColor = _colorNumbers[ColorIndex];
            // Choosing the letter also schedules its spoken prompt.
            InitCurrentLetter();
            BubbleFactory.ColorIndex = numberOfColor;
           
            BubbleFactory.Run();
            
            Bottle.SetColor(Bottle.Colors[numberOfColor]);
            Bottle.StartTimer();
            
        }

        /// <summary>
        /// Called from BubbleOnClick when the correct-tap limit is reached, and from Bottle's
        /// time-out.
        /// </summary>
        private void RoundFinished()
        {
            // The level count is raised before NeedShowAchivement is read, so the round that
            // completes a reward cycle is the one that earns the reward. A round with no correct
            // tap neither advances progress nor earns anything.
            if(CountCorrectAnswers>0)IncreasePassedLevelCount();
            if (NeedShowAchivement && CountCorrectAnswers > 0)
            {
                // Navigation buttons are greyed out and disabled while the reward flow runs.
                MakeNavigationButtonsGray();
                RewardsDataManager.Instance.TryWinDecoration(GetType());
            }

            Application.AppMediaPlayer.StopSoundEffect(BottleDrainSoundFile);
            BubbleFactory.Stop();
            Bottle.StopTimerAndAnimation();
            // Taps are closed before leftover bubbles are popped; nothing more counts until
            // StartRound reopens them.
            EnablePopLetterBubbles = false;
            PopAllBubbles();
            Bubbles.Clear();
            
            // Feedback depends on the count, which is not reset until the next StartRound. A count
            // of 0 plays got0, 12 or more plays the maximum clip, and 5, for example, plays
            // bubbles_great, numbers/number_5 and bubbles_bubbles in sequence. Each path ends by
            // calling FinishRound.
            if (CountCorrectAnswers == 0)
            {
                Application.AppMediaPlayer.PlaySound("shared/got0", FinishRound, true);
            }
            else if (CountCorrectAnswers >= MaximumTotalResult)
            {
                Application.AppMediaPlayer.PlaySound("shared/complement_gotMaximum", FinishRound, true);
            }
            else
            {
                string number = "numbers/number_" + CountCorrectAnswers;
                Application.AppMediaPlayer.PlaySoundsLine(FinishRound, "Bubbles/bubbles_great", number, "Bubbles/bubbles_bubbles");
            }
        }

        private void PopAllBubbles()
        {
            foreach (var bubble in Bubbles)
            {
                bubble.Pop();
            }
            Bubbles.Clear();
        }

        /// <summary>
        /// Once the progress bar has updated and its timer has ticked, either shows the reward page
        /// when a cycle has just finished or continues with the next round.
        /// </summary>
        private void FinishRound()
        {
            AnimateUpdateProgressBar(() =>
                {
                    if (NeedShowAchivement && CountCorrectAnswers>0)
                    {
                        ShowAchievement();
                    }
                    else
                    {
                        NextRound();
                    }
                }, TimeSpan.FromSeconds(0));
        }

        /// <summary>
        /// Advances to the next color and wraps to 0 after the last one, so with 4 colors
        /// ColorIndex runs 0, 1, 2, 3, 0.
        /// </summary>
        private void NextRound()
        {
            ColorIndex++;
            if (ColorIndex >= Bottle.Colors.Count)
            {
                ColorIndex = 0;
            }
            StartRoundIntro();
            
        }

        public override void OnNavigatedFrom()
        {
            Bubbles.Clear();
            BubbleFactory.Stop();

            BubbleFactory.BubblesLayout.gameObject.RemoveAllChild();
            // Unpausing restores Time.timeScale to 1 so the freeze does not carry over to other
            // pages. It runs before StopAllSoundEffects, so any drain sound it restarts is stopped
            // again.
            if (IsGamePaused)
            {
                UnpauseGame();
            }
            
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
            base.OnNavigatedFrom();
            
        }
        protected override void Update()
        {
            // Pressing Escape while paused resumes the game.
            if (Input.GetKeyDown(KeyCode.Escape) && IsGamePaused)
            {
                UnpauseGame();
            }
            base.Update();
        }

        /// <summary>
        /// The first call picks from a, d, e or g, and later calls pick any letter from a to z. The
        /// prompt clip is "Bubbles/&lt;letter&gt;_6", with "_US" appended only for z when the
        /// device reports language en and country US, for example Bubbles/z_6_US. It is played
        /// after a delay of 2000.
        /// </summary>
        private void InitCurrentLetter()
        {
            if (_isFirstTask)
            {
                _isFirstTask = false;
                CurrentLetter = _lettersToBeginWith[_random.Next(_lettersToBeginWith.Count)];
            }
            else
            {
                CurrentLetter = _allLetters[_random.Next(_allLetters.Count)];
            }
            bool isUsLanguage = CurrentLetter == 'z' && _nativePlugin.Language() == "en" &&  _nativePlugin.Country() == "US";
            Application.AppMediaPlayer.DeferredSoundPlay("Bubbles/" + CurrentLetter + "_6" + (isUsLanguage?"_US":string.Empty) ,2000,false );
            Debug.Log(CurrentLetter);
        }
        #endregion
        #endregion
    }
}
