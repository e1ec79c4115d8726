/*
 * Runs two mole games in turn on shared moles and labels: a timed game first, then a word game
 * whose solved words advance the reward count. A looping timer raises one random free mole per
 * tick with a letter from the current game, and Down taps are routed to the current game's OnTap.
 * Start builds the timers and games once. Each navigation resets labels and moles, then InitGame
 * schedules the game's Init after a delay and StartGame after the game's StartTimeDelay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.Scripts.Pages.WackMole;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class WackMolePage : RewardablePageBase
    {
        public PointerManipulationReporter ManipulationReporter;
        public LampsTimer Timer;
        public List<Mole> Moles = new List<Mole>();
        public UILabel PrefixLabel;
        public UILabel MiddleLabel;
        public UILabel SuffixLabel;

        /// <summary>
        /// Looping spawn timer: each tick calls CreateMole, and the word game starts and stops it
        /// through its callbacks.
        /// </summary>
        private DispatcherTimer _moleTimer;
        private readonly TimeSpan _defaultInterval = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Index into _games of the game that gets letters and taps: 0 is the timed game and 1 is
        /// the word game.
        /// </summary>
        private int _currentGameIndex;
        private List<WackMoleGameBase> _games = new List<WackMoleGameBase>();
        private System.Random _random;
        private DispatcherTimer _reminderTimer;
        /// <summary>
        /// Fires StartGame once the current game's StartTimeDelay has passed after InitGame.
        /// </summary>
        private DispatcherTimer _startDelayTimer;
        /// <summary>
        /// Calls the current game's Init after the delay passed to InitGame, and is replaced on
        /// every InitGame call.
        /// </summary>
        private DispatcherTimer _initDelayTimer;

        public WackMolePage()
        {
        }

        protected override void InitPassedLevelsCount()
        {
            PassedLevelsCount = Application.AppOptions.Moles_PassedLevelsToReward;
        }

        protected override void SavePassedLevelCount()
        {
            Application.AppOptions.Moles_PassedLevelsToReward = PassedLevelsCount;
        }

        public override void NextTask()
        {
        }

        public override void PrevTask()
        {
        }

        protected override void Start()
        {
            base.Start();

            _random = new System.Random();
            _moleTimer = gameObject.AddComponent<DispatcherTimer>();
            _moleTimer.Interval = TimeSpan.FromMilliseconds(500);
            _moleTimer.DestroyOnDisable = false;
            _moleTimer.IsLooped = true;
            _moleTimer.Tick += (sender, args) => CreateMole();

            ManipulationReporter.Manipulated += OnManipulation;
            _reminderTimer = gameObject.AddComponent<DispatcherTimer>();
            _reminderTimer.DestroyOnDisable = false;

            // The timed game runs first, and its OnFinish switches to the word game.
            var wakeMoleTimeGame = new WakeMoleTimeGame
            {
                StartTimeDelay = TimeSpan.FromSeconds(12),
                PrefixLabel = PrefixLabel,
                MiddleLabel = MiddleLabel,
                SuffixLabel = SuffixLabel,
                ProgressBar = ProgressBar,
                Moles = Moles,
                Timer = Timer,
                ReminderTimer = _reminderTimer,
                OnFinish = () =>
                {
                    // The index must advance before InitGame, which reads
                    // _games[_currentGameIndex] for both the start delay and the Init target.
                    ++_currentGameIndex;
                    InitGame(TimeSpan.FromSeconds(5));
                }
            };

            var wakeMoleWordGame = new WakeMoleWordGame
            {
                StartTimeDelay = TimeSpan.FromSeconds(9),
                PrefixLabel = PrefixLabel,
                MiddleLabel = MiddleLabel,
                SuffixLabel = SuffixLabel,
                ProgressBar = ProgressBar,
                Moles = Moles,
                Timer = Timer,
                WordSolved = () =>
                {
                    // Returns the updated count to the game. When NeedShowAchivement holds, the
                    // navigation is grayed and this page's decoration is recorded as won.
                    IncreasePassedLevelCount();
                    if (NeedShowAchivement)
                    {
                        MakeNavigationButtonsGray();
                        RewardsDataManager.Instance.TryWinDecoration(GetType());
                    }

                    return PassedLevelsCount;
                },
                AnimationSolvedCompleted = callback => AnimateUpdateProgressBar(callback, TimeSpan.FromSeconds(0.5)),
                OnFinish = () =>
                {
                    if (NeedShowAchivement)
                    {
                        ShowAchievement();
                    }
                },
                StartMoles = () => _moleTimer.Begin(),
                HideMolesAfterTap = (tappedMole) =>
                {
                    // Stops new moles and sends every other raised mole down, leaving only the
                    // tapped one up.
                    _moleTimer.Stop();
                    Moles.Where(m => m.IsActive && m != tappedMole).ToList().ForEach( m => m.MoveDownAnimation());
                }
            };

            _games.Add(wakeMoleTimeGame);
            _games.Add(wakeMoleWordGame);

            _startDelayTimer = gameObject.AddComponent<DispatcherTimer>();
            _startDelayTimer.DestroyOnDisable = false;

            _startDelayTimer.Tick += (sender, args) => StartGame();
        }

        private void OnManipulation(object sender, List<Pointer> pointers)
        {
            // Only Down pointers count as taps, and their screen positions are converted to world
            // space through the NGUI camera.
            var downWorldPositions =
                pointers.Where(
                    p => p.Action == PointerActionEnum.Down).Select(p => UICamera.mainCamera.ScreenToWorldPoint(p.Position));

            // Among the active moles, the one with the highest Depth that IsPressed reports as hit
            // wins, so overlapping moles resolve to the top one. The position query is lazy and is
            // re-evaluated for each mole checked.
            var mole = Moles.Where(m => m.IsActive).OrderByDescending(m => m.Depth).FirstOrDefault(m => m.IsPressed(downWorldPositions));
            if (mole != null && mole.IsActive)
            {
                // The mole is deactivated before OnTap, so later taps and the HideMolesAfterTap
                // filter skip it.
                mole.IsActive = false;
                _games[_currentGameIndex].OnTap(mole);
            }
        }


        private void CreateMole()
        {
            // Any interval longer than 500 ms is pulled back to _defaultInterval, and the timer is
            // restarted with the new value.
            if (_moleTimer.Interval > _defaultInterval)
            {
                _moleTimer.Stop();
                _moleTimer.Interval = _defaultInterval;
                _moleTimer.Begin();
            }

            string letter = _games[_currentGameIndex].GetNextLetter();

            // Free moles are down and not animating. Random.Next(count) picks one of them; for
            // example, with 3 free moles it picks index 0, 1 or 2.
            List<Mole> freeMoles = Moles.Where(m => !m.IsActive && !m.IsAnimationRun).ToList();
            Mole newMole = freeMoles[_random.Next(freeMoles.Count)];

            newMole.MoveUpAnimation(letter);
        }

        public override void OnNavigatedTo(object arg)
        {
            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
            Application.AppMediaPlayer.PlayParkAmbience();
            // Labels are cleared and moles re-initialized before the base navigation, so each
            // visit starts blank.
            PrefixLabel.text = SuffixLabel.text = MiddleLabel.text = string.Empty;
            Moles.ForEach(m=> m.Init());

            base.OnNavigatedTo(arg);
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            // Every visit restarts from the timed game with no init delay.
            _currentGameIndex = 0;
            InitGame(TimeSpan.Zero);
        }

        public override void OnNavigatedFrom()
        {
            _games[_currentGameIndex].Exit();

            ProgressBar.gameObject.SetActive(false);

            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();

            base.OnNavigatedFrom();
        }

        private void InitGame(TimeSpan initDelayTime)
        {
            // Stops spawning and lowers any raised moles before the next game is scheduled.
            _moleTimer.Stop();
            Moles.Where(m => m.IsActive).ToList().ForEach(m => m.MoveDownAnimation());

            if (_initDelayTimer != null)
            {
                // The earlier init timer component is removed, so only one init timer stays
                // attached; its tick lambda reads _currentGameIndex when it fires.
                Destroy(_initDelayTimer);
            }
            _initDelayTimer = gameObject.AddComponent<DispatcherTimer>();
            _initDelayTimer.Interval = initDelayTime;
            _initDelayTimer.Tick += (sender, args) => _games[_currentGameIndex].Init();
            _initDelayTimer.Begin();

            // Start delay depends on the game: 12 seconds for the timed game and 9 seconds for the
            // word game.
            _startDelayTimer.Interval = _games[_currentGameIndex].StartTimeDelay;
            _startDelayTimer.Begin();
        }

        private void StartGame()
        {
            Debug.Log("start game!!!!!!");
            _games[_currentGameIndex].StartGame();

            _moleTimer.Begin();

            // Stopped after the game and the spawner start, so this delay timer does not fire
            // again.
            _startDelayTimer.Stop();
        }
    }
}
