/*
 * Runs the letter-sounds page: a four-faced cube shows images for one letter from a to z, and the
 * child drags it to turn between faces. Each newly reached face is voiced and marked unlocked.
 * Touch events from TouchReporter go to OnTouchManipulated, which rotates the cube and, on
 * release, snaps it and calls VoiceItemAndMarkFaceAsUnlocked. When the cube reports itself
 * unlocked, the next letter is unlocked in AppOptions, balloons and the progress bar play, and
 * FinalizeRound either shows an achievement or turns touch back on. Progress (current index, last
 * unlocked letter, passed count) lives in Application.AppOptions. OnNavigatedTo must run before
 * anything that uses _nextButtonHintHand, because it creates that hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;
using Assets.FenvilorLib.Unity3D.HandHint.Swipe;
using Assets.FenvilorLib.Unity3D.HandHint.Tap;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.Scripts.Pages.MakeWords;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Pages
{
    public class LearnSoundsPage : RewardablePageBase
    {
        /// <summary>
        /// Folder and name format handed, together with the letter, to each cube face's
        /// SetForeground.
        /// </summary>
        public string FolderForegrounds = "Images/LearnSounds/Cube/";
        public string NameFormat = "{0}_{1}";

        /// <summary>
        /// Thresholds for TapDetected: a release counts as a tap only if the press lasted under 0.4
        /// s and the cube turned by less than 40 degrees.
        /// </summary>
        private const float ClickTimeDeltaSec = 0.4f;
        private const int ClickDeltaAngle = 40;

        public List<GameObject> Baloons;
        public PointerManipulationReporter TouchReporter;
        public BoxCollider2D CubeTouchRegion;
        public Cube3D Cube3D;

        public Curtan Curtan;

        public TapHandHint HintHandNext;
        private RepeatHint _nextButtonHintHand;

        public SwipeHandHint CubeHandHint;
        private RepeatHint _cubeRepeatHandHint;
        private bool _isFirstIntro = true;
        private bool _isFirstNextHint = true;
        
        /// <summary>
        /// Index into _allLetters. NextTask and PrevTask can push it out of range, and SetLetter
        /// wraps it before it is used.
        /// </summary>
        public int CurrentLetterIndex = 0;

        /// <summary>
        /// Degrees of rotation for a drag across the full screen width; with 700, a drag of one
        /// tenth of the width would be 70 degrees.
        /// </summary>
        public int RotationCoeff = 700;
        /// <summary>
        /// Pointer position and cube angle captured at touch down; drag rotation is always measured
        /// from these, not from the previous move.
        /// </summary>
        public Vector3 StartPositionActivTouch;
        public float StartManipulationAngle;

        public UIPanel BackPanel;

        /// <summary>
        /// Face name last voiced, without any _US suffix; it keeps repeated snaps to the same face
        /// silent when checkLastSound is true.
        /// </summary>
        private string _lastSoundedItem;

        private List<string> _allLetters;
        /// <summary>
        /// Id of the single pointer that controls the cube, or null when no drag is being tracked.
        /// </summary>
        private int? _activPointerIndex;
        /// <summary>
        /// Tap radius in pixels around the screen centre, set in Start to a sixth of the screen
        /// width.
        /// </summary>
        private float _clickNearlyCubeDelta;
        private DateTime _startTimeActivTouch;
        private Storyboard _baloonsAnimation;
        /// <summary>
        /// True from navigation until the first touch. While it is true, SetLetter leaves the angle
        /// alone, and the first touch turns the cube back to 0.
        /// </summary>
        private bool _isFirstRan;

        public Slider Slider;
        public Text Text;

        private INativePlugin  _nativePlugin;

        public void SliderEvent( float value ) {
            // P0 formats the fraction as a whole percentage, e.g. 0.25 shows as 25 %, with
            // culture-dependent spacing.
            Text .text = value .ToString( "P0" ) ;
            RotationCoeff = 700;
        }

        #region Task
        public override void NextTask()
        {
            // No range check here; SetLetter wraps the index when MoveDownAndUp calls it.
            CurrentLetterIndex++;
            AnimateNextCube();
        }

        public override void PrevTask()
        {
            CurrentLetterIndex--;
            AnimateNextCube();
        }

        private void AnimateNextCube()
        {
            // Hints are stopped first so that none plays while the cube swaps letters. The buttons
            // stay gray until the new letter has been voiced.
            StopRepeatNextButtonHintHand();
            StopRepeatCubeHandHint();

            MakeNavigationButtonsGray();
            // SetLetter is handed to MoveDownAndUp as its first callback; the second callback
            // voices the new near face with the last-sound check off.
            Cube3D.MoveDownAndUp(SetLetter, () =>
            {
                VoiceVisibleItemAndGetDuration(false);
                //turn on next button if next letter for reading is unlocked
                ShowHideButtons();
                MakeNavigationButtonsColorful();
            });

            PlayRepeatCubeHandHint(TimeSpan.FromSeconds(10));
        }

        private void SetLetter()
        {
            //correct last available letter. Incorporate new letters for reading
            var lastAvailableLetter = Math.Min(_allLetters.Count - 1, Application.AppOptions.LearnSounds_LastUnlockedLetter);

            if (CurrentLetterIndex < 0)
            {
                CurrentLetterIndex = lastAvailableLetter;
            }
            if (CurrentLetterIndex > lastAvailableLetter)
            {
                CurrentLetterIndex = 0;
            }

            // Skipped while _isFirstRan is set, so a letter change before the first touch keeps
            // the current angle and the first touch does the turn to 0.
            if (!_isFirstRan) //try to fix bug with rotating cube
            {
                Cube3D.SetAngle(0f);
            }

            var letter = _allLetters[CurrentLetterIndex];
            SetCubeFaces(letter);

            // The wrapped index is saved so that Start and OnNavigatedTo can restore it.
            Application.AppOptions.LearnSounds_CurrentLetterIndex = CurrentLetterIndex;
        }

        private void ShowHideButtons()
        {
            // Next is shown once the current letter is completed (its index is below the last
            // unlocked one) or when every letter is unlocked, where it wraps from z to a. Prev is
            // hidden on a unless everything is unlocked.
            NextButton.SetActive((CurrentLetterUnlocked || AllLettersUnlocked));
            PrevButton.SetActive((CurrentLetterIndex > 0 || AllLettersUnlocked));
        }

        private bool AllLettersUnlocked
        {
            // LearnSounds_LastUnlockedLetter reaches 26 only after z (index 25) is completed; see
            // MarkCurrentLetterAsUnlocked.
            get { return _allLetters.Count <= Application.AppOptions.LearnSounds_LastUnlockedLetter; }
        }

        private bool CurrentLetterUnlocked
        {
            get { return CurrentLetterIndex < Application.AppOptions.LearnSounds_LastUnlockedLetter; }
        }
        #endregion

        #region Rewardable
        protected override void InitPassedLevelsCount()
        {
            PassedLevelsCount = Application.AppOptions.LearnSounds_PassedLettersCountToReward;
        }

        protected override void SavePassedLevelCount()
        {
            Application.AppOptions.LearnSounds_PassedLettersCountToReward = PassedLevelsCount;
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            _allLetters = new List<string>();
            // Builds the 26 lowercase letters a to z; their order gives the letter indices used
            // throughout the page.
            for (int i = 'a'; i <= 'z'; i++)
            {
                _allLetters.Add(((char)i).ToString());
            }
            Slider .onValueChanged .AddListener( SliderEvent);
        }

        protected override void Start()
        {
            base.Start();

            TouchReporter.Manipulated += OnTouchManipulated;

            // E.g. on a 1920-pixel-wide screen the tap radius is about 319 pixels.
            _clickNearlyCubeDelta = Screen.width * 0.166f;

            CurrentLetterIndex = Application.AppOptions.LearnSounds_CurrentLetterIndex;

            // Shows balloons for already completed letters right away, without the appear
            // animation or sound.
            ShowBaloons(false, null);

            Calculate3DCameraFieldOfView();

            BackPanel.gameObject.layer = LayerMask.NameToLayer("Overlap2D");
        }

        private void Calculate3DCameraFieldOfView()
        {
            float camAspectRatio = (float)Screen.width / Screen.height;
            // Narrower screens get a wider vertical field of view: 16:9 gives 70/1.78+8 ≈ 47.4
            // degrees, and 4:3 gives 60.5.
            Cube3D.Camera.fieldOfView = (70 / camAspectRatio) + 8;
        }

        private void ShowBaloons(bool showAnimation, Action callback)
        {
            var baloonsForShowAnimation = new List<GameObject>();
            for (int i = 0; i < Baloons.Count; i++)
            {
                var baloon = Baloons[i];
                // Balloon i is shown when i is below LearnSounds_LastUnlockedLetter, so with the
                // option at 3, balloons 0, 1 and 2 are visible.
                var needActiveBaloon = i <= Application.AppOptions.LearnSounds_LastUnlockedLetter - 1;
                var isBaloonActive = baloon.activeSelf;
                baloon.SetActive(needActiveBaloon);

                // Only balloons that were hidden and are now shown get the pop animation, so
                // earlier ones don't replay.
                var needShowAnimation = !isBaloonActive && needActiveBaloon;
                if (!needShowAnimation) continue;

                baloonsForShowAnimation.Add(baloon);
            }

            if (showAnimation)
            {
                AnimateBaloons(baloonsForShowAnimation, callback);
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void AnimateBaloons(List<GameObject> baloons, Action callback)
        {
            // With nothing new to animate, the callback runs at once and no sound plays.
            if (!baloons.Any())
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            Application.AppMediaPlayer.PlaySoundEffect("learn_letter_sounds/learn_letter_sounds_baloon_appear2");

            List<Transform> transforms = baloons.Select(b => b.transform).ToList();
            // All new balloons scale together from 0.7 to 1 over 500 ms, overshooting slightly
            // because of the back ease.
            var scaleToAnimation = new DoubleAnimation()
            {
                Duration = TimeSpan.FromMilliseconds(500),
                From = 0.7f,
                To = 1,
                EasingFunction = new BackEase() { EasingMode = EasingMode.EaseOut }
            };
            scaleToAnimation.Tick += (scaleCoeff) =>
            {
                foreach (Transform transform in transforms)
                {
                    transform.localScale = Vector2.one * (float)scaleCoeff;
                }
            };

            // Replacing any earlier storyboard keeps one balloon animation at a time.
            if (_baloonsAnimation != null)
            {
                Destroy(_baloonsAnimation);
            }

            _baloonsAnimation = gameObject.AddComponent<Storyboard>();
            _baloonsAnimation.Children.Add(scaleToAnimation);
            _baloonsAnimation.Completed += (sender, args) =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
            _baloonsAnimation.Begin();
        }

        private void OnTouchManipulated(object sender, List<Pointer> points)
        {
            // First touch after navigation: turns the cube from its 46-degree entry angle to 0,
            // voices the face regardless of the last sound, and restarts the repeat hint with a 5
            // s first interval.
            if (_isFirstRan)
            {
                _isFirstRan = false;
                Cube3D.AnimateToAngle(0, () => VoiceItemAndMarkFaceAsUnlocked(false));
                StopRepeatCubeHandHint();
                PlayRepeatCubeHandHint(TimeSpan.FromSeconds(5));
            }

            // Input is ignored while the cube reports a running animation.
            if (Cube3D.AnimationRan) return;

            #region Cube rotation
            // Only a Down pointer that lands inside CubeTouchRegion starts a drag; its id, the
            // time, its position and the cube angle are recorded.
            if (_activPointerIndex == null)
            {
                var firstDownPointer = points.FirstOrDefault(p => p.Action == PointerActionEnum.Down);
                if (firstDownPointer != null && CubeTouchRegion.OverlapPoint(Camera.main.ScreenToWorldPoint(firstDownPointer.Position)))
                {
                    _startTimeActivTouch = DateTime.Now;

                    _activPointerIndex = firstDownPointer.Id;
                    StartPositionActivTouch = firstDownPointer.Position;
                    StartManipulationAngle = Cube3D.GetAngle();
                }
            }
            if (_activPointerIndex != null)
            {
                var activPointer = points.FirstOrDefault(p => p.Id == _activPointerIndex);
                // If the tracked pointer is no longer reported, tracking resets without snapping
                // the cube.
                if (activPointer == null)
                {
                    _activPointerIndex = null;
                    return;
                }
                if (activPointer.Action == PointerActionEnum.Up)
                {
                    _activPointerIndex = null;

                    // A quick tap near the centre voices the visible face again, even if it was
                    // the last one sounded. The release then snaps the cube and voices with the
                    // last-sound check on.
                    if (TapDetected())
                    {
                        VoiceVisibleItemAndGetDuration(false);
                    }

                    ReleaseCube();
                }
                if (activPointer.Action == PointerActionEnum.Move)
                {
                    var isCubeTouch = CubeTouchRegion.OverlapPoint(Camera.main.ScreenToWorldPoint(activPointer.Position));
                    if (isCubeTouch)
                    {
                        StopRepeatCubeHandHint();
                        var currentPosition = activPointer.Position;
                        var xDelta = StartPositionActivTouch.x - currentPosition.x;
                        // xDelta is positive when the finger moves left. E.g. with width 1920 and
                        // RotationCoeff 700, an 80-pixel drag gives about 29.2 degrees and is
                        // applied. A 100-pixel drag gives about 36.5, so the cube is clamped to 31
                        // degrees from its start and released to snap.
                        float angle = xDelta / Screen.width * RotationCoeff;
                        if (Math.Abs(angle) > 30)
                        {
							Cube3D.SetAngle(angle > 0 ? StartManipulationAngle + 31f : StartManipulationAngle - 31f );
                            ReleaseCube();
                        }
                        else
                        {
                            Cube3D.SetAngle(StartManipulationAngle + xDelta / Screen.width * RotationCoeff);
                        }
                    }
                    else
                    {
                        // Dragging out of the cube region ends the drag as if the finger were
                        // released.
                        ReleaseCube();
                    }
                }
            }
            #endregion
        }

        private void ReleaseCube()
        {
            // After the snap, the face at the new angle is voiced only if it differs from the last
            // voiced one, and it may be marked unlocked.
            Cube3D.AnimateToNearestAngle(() => VoiceItemAndMarkFaceAsUnlocked());
            _activPointerIndex = null;
            // The hint is restarted only while the cube still reports itself not unlocked.
            if (!Cube3D.IsUnlocked())
            {
                PlayRepeatCubeHandHint(TimeSpan.FromSeconds(10));
            }
        }

        private bool TapDetected()
        {
            // The start position is compared with the screen centre, not with the release point,
            // so a tap must begin near the middle.
            var pressingTime = (DateTime.Now - _startTimeActivTouch);
            var xDelta = StartPositionActivTouch.x - Screen.width * 0.5f;
            var yDelta = StartPositionActivTouch.y - Screen.height * 0.5;
            // Example: a 0.2 s press starting 100 pixels from centre on a 1920-wide screen, with
            // the cube turned 10 degrees, is a tap; DeltaAngle treats 355 to 5 as 10 degrees.
            return pressingTime.TotalSeconds < ClickTimeDeltaSec &&
                   Math.Sqrt(xDelta * xDelta + yDelta * yDelta) < _clickNearlyCubeDelta &&
                   Math.Abs(Mathf.DeltaAngle(StartManipulationAngle, Cube3D.GetAngle()))  < ClickDeltaAngle;
        }

        private void VoiceItemAndMarkFaceAsUnlocked(bool checkLastSound = true)
        {
            var soundDuration = VoiceVisibleItemAndGetDuration(checkLastSound);

            // An already unlocked face is only voiced; it neither counts toward progress nor
            // triggers finishing again.
            if (Cube3D.GetVisibleFace().IsUnlocked) return;

            Cube3D.GetVisibleFace().IsUnlocked = true;

            if (Cube3D.IsUnlocked()) //finishing letter
            {
                StopRepeatCubeHandHint();
                StopRepeatNextButtonHintHand();

                // The progress count is raised and saved before the next letter is unlocked. When
                // an achievement is due, the navigation buttons are grayed and a decoration is
                // requested.
                IncreasePassedLevelCount();
                if (NeedShowAchivement)
                {
                    MakeNavigationButtonsGray();
                    RewardsDataManager.Instance.TryWinDecoration(GetType());
                }
                Application.AppOptions.LearnSounds_PassedLettersCountToReward = PassedLevelsCount;
                MarkCurrentLetterAsUnlocked();

                // Touch stays off until FinalizeRound, and stays off if an achievement is shown.
                TouchReporter.enabled = false;

                // The celebration waits for the voiced sound plus 0.1 s; if the sound was skipped
                // as a repeat, its duration is zero.
                ShowFinishingLetter(soundDuration + TimeSpan.FromSeconds(0.1));
              
            }
        }

        private void MarkCurrentLetterAsUnlocked()
        {
            // Unlocks the letter after the current one without ever lowering the stored value.
            // E.g. completing index 4 while the option is 7 leaves 7; completing z (25) gives 26,
            // which makes AllLettersUnlocked true.
            int nextLettedIndex = Math.Min(_allLetters.Count, CurrentLetterIndex + 1);
            nextLettedIndex = Math.Max(Application.AppOptions.LearnSounds_LastUnlockedLetter, nextLettedIndex);
            Application.AppOptions.LearnSounds_LastUnlockedLetter = nextLettedIndex;
        }

        private void ShowFinishingLetter(TimeSpan delay)
        {
            // One-shot timer added to this object. It destroys itself on tick, and
            // CancelAllAnimations removes it if the page is left first.
            var dt = gameObject.AddComponent<DispatcherTimer>();
            dt.Interval = delay;
            dt.DestroyOnDisable = true;
            dt.Tick += (sender, args) =>
            {
                Destroy(dt);

                // Balloons for the newly unlocked letter pop in first. Then the next-button hint
                // starts (unless an achievement is due), and the progress bar animates before
                // FinalizeRound.
                ShowBaloons(true, () =>
                {
                    if (!NeedShowAchivement)
                    {
                        StartRepeatNextButtonHintHand();
                    }

                    AnimateUpdateProgressBar(FinalizeRound, TimeSpan.FromSeconds(0.5));
                });
            };
            dt.Begin();

        }

        private void FinalizeRound()
        {
            if (NeedShowAchivement)
            {
                ShowAchievement();
            }
            else
            {
                ShowHideButtons();

                TouchReporter.enabled = true;
            }
        }

        private TimeSpan VoiceVisibleItemAndGetDuration(bool checkLastSound)
        {
            CubeFace visibleFace = Cube3D.GetVisibleFace();
            var soundName = visibleFace.Name;
            // Plays when the face changed since the last sound or when the caller turns the check
            // off; otherwise it plays nothing and returns TimeSpan.Zero.
            if (_lastSoundedItem != soundName || !checkLastSound)
            {
                _lastSoundedItem = soundName;
                
				_nativePlugin = new NativePluginFactory().GetNativePlugin();
				// Faces z_1 and z_4 use a separate _US sound when the device reports language en
				// and country US; _lastSoundedItem keeps the name without the suffix.
				var needTuneEnglishVariant = ((soundName == "z_1" || soundName == "z_4") && _nativePlugin.Language() == "en" && _nativePlugin.Country() == "US");
				if(needTuneEnglishVariant) 
				{
					soundName = soundName + "_US";
				}
                
                Application.AppMediaPlayer.PlaySound(soundName);
                return Application.AppMediaPlayer.GetSoundDuration(soundName);
            }
            return TimeSpan.Zero;
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            Curtan.Close();

            TouchReporter.enabled = false;

            // Until every letter is unlocked, the page opens on the newest unlocked letter; after
            // that it resumes the saved index.
            CurrentLetterIndex = AllLettersUnlocked ? Application.AppOptions.LearnSounds_CurrentLetterIndex : Application.AppOptions.LearnSounds_LastUnlockedLetter;
            SetLetter();
            ShowHideButtons();

            Cube3D.SetAngle(46f); //remove visible second cube face from page

            _isFirstRan = true;

            // Recreated on each visit; StartRepeatNextButtonHintHand and
            // StopRepeatNextButtonHintHand depend on it.
            InitRepeatNextButtonHintHand();

            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
            Application.AppMediaPlayer.PlayParkAmbience();

            Slider .gameObject.SetActive( true ) ;
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();

            Cube3D.RootLayout.SetActive(true);

            // Touch is off while the curtain opens and is turned on in its completion callback.
            TouchReporter.enabled = false;
            Curtan.OpenAnimation(() =>
            {
                TouchReporter.enabled = true;

                // Only the first opening for this page instance plays the spoken instruction and
                // an immediate hand hint; later openings just schedule the repeat hint after 6 s.
                if (_isFirstIntro)
                {
                    _isFirstIntro = false;
                    Application.AppMediaPlayer.PlaySound("LearnSounds/turnabcblock");
                    PlayCubeHandHint();
                    PlayRepeatCubeHandHint(TimeSpan.FromSeconds(15));
                }
                else
                {
                    PlayRepeatCubeHandHint(TimeSpan.FromSeconds(6));
                }
            });
        }

        private void PlayCubeHandHint()
        {
            Cube3D.ShowTurnCubeHandHint();
            CubeHandHint.Play();
        }

        private void StopCubeHandHint()
        {
            Cube3D.StopTurnCubeHandHint();
            CubeHandHint.Stop();
        }

        private void PlayRepeatCubeHandHint(TimeSpan firstInterval)
        {
            // An existing repeat hint is stopped and destroyed so that only one runs. Each cycle
            // plays the swipe hint with a voice prompt and returns 4 s as the hint's duration.
            if (_cubeRepeatHandHint != null)
            {
                _cubeRepeatHandHint.Stop();
                _cubeRepeatHandHint.Destroy();
            }

            _cubeRepeatHandHint = new RepeatHint(this.gameObject,
                firstInterval, TimeSpan.FromSeconds(10), 3,
                () =>
                {
                    PlayCubeHandHint();
                    Application.AppMediaPlayer.PlaySound("BuildLetterBlocks/turn_the_letter_cube");
                    return TimeSpan.FromSeconds(4);
                });

            _cubeRepeatHandHint.Start();
        }

        private void StopRepeatCubeHandHint()
        {
            if (_cubeRepeatHandHint != null)
            {
                _cubeRepeatHandHint.Stop();
            }

            // Also stops a hint that is showing right now, not only future repeats.
            StopCubeHandHint();
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();

            Slider .gameObject.SetActive( false ) ;

            Curtan.Close();

            Cube3D.RootLayout.SetActive(false);

            // Removes pending timers and storyboards on this object and its children, such as a
            // waiting ShowFinishingLetter timer or a balloon animation, so none fires after
            // leaving.
            CancelAllAnimations();
            StopRepeatNextButtonHintHand();

            TouchReporter.enabled = false;
            // Clearing the pointer keeps a drag in progress from carrying over into the next
            // visit.
            _activPointerIndex = null;

            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();

            Cube3D.SetInitPosition();

            CubeHandHint.Stop();
        }

        private void SetCubeFaces(string letter)
        {
            Cube3D.NearFace.SetForeground(letter, NameFormat, FolderForegrounds);
            Cube3D.LeftFace.SetForeground(letter, NameFormat, FolderForegrounds);
            Cube3D.FarFace.SetForeground(letter, NameFormat, FolderForegrounds);
            Cube3D.RightFace.SetForeground(letter, NameFormat, FolderForegrounds);

            // Each new letter starts with only the near face unlocked, since that face is shown
            // and voiced first.
            Cube3D.NearFace.IsUnlocked = true;
            Cube3D.LeftFace.IsUnlocked = false;
            Cube3D.FarFace.IsUnlocked = false;
            Cube3D.RightFace.IsUnlocked = false;
        }

        private void CancelAllAnimations()
        {
            var dispatcherTimers = gameObject.GetComponentsInChildren<DispatcherTimer>();
            var animationStoryboard = gameObject.GetComponentsInChildren<Storyboard>();
            foreach (var dispatcherTimer in dispatcherTimers)
            {
                Destroy(dispatcherTimer);
            }
            foreach (var storyboard in animationStoryboard)
            {
                Destroy(storyboard);
            }
        }

        private void ShowNextButtonHintHand()
        {
            HintHandNext.TargetPosition = NextButton.transform.position;
            HintHandNext.Play();
        }

        private void InitRepeatNextButtonHintHand()
        {
            _nextButtonHintHand = new RepeatHint(this.gameObject, TimeSpan.FromSeconds(9), TimeSpan.FromSeconds(9),
                3, () =>
                {
                    ShowNextButtonHintHand();
                    return TimeSpan.FromSeconds(3);//show hand next for 3 seconds
                });
        }

        private void StartRepeatNextButtonHintHand()
        {
            // The first next-button hint in this page's lifetime comes after 2 s, later ones after
            // 7 s.
            _nextButtonHintHand.StartWithFirstInterval(TimeSpan.FromSeconds(_isFirstNextHint ? 2 : 7));
            _isFirstNextHint = false;
        }

        private void StopRepeatNextButtonHintHand()
        {
            // Requires InitRepeatNextButtonHintHand to have run, which happens in OnNavigatedTo.
            _nextButtonHintHand.Stop();
            HintHandNext.Stop();
        }
    }
}
