/*
 * Runs a letter-cube game page: for each letter from a to z, the player drags picture stickers
 * supplied by AnswersManager onto the empty near, left, far and right faces of Cube3D, and turns
 * the cube with horizontal swipes. Every touch event goes through OnTouchManipulated, which either
 * grabs and drops a sticker (TryHookAnswerItem, UpAnswerItem, MatchAnswerAndCubeFase,
 * PasteSticker) or rotates the cube and snaps it on release (ReleaseCube,
 * OnCubeAnimationFinished). Progress is kept in Application.AppOptions as the last unlocked
 * letter, the current letter index and the reward counter. RepeatHint objects replay hand and
 * voice hints, and the navigation callbacks open the curtain, start the intro and, on exit, tear
 * down timers, storyboards and sounds.
 */
namespace Assets.Scripts.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.FenvilorLib.Unity3D.Application;
    using Assets.FenvilorLib.Unity3D.Animations;
    using Assets.FenvilorLib.Unity3D.HandHint.Drag;
    using Assets.FenvilorLib.Unity3D.HandHint.Swipe;
    using Assets.FenvilorLib.Unity3D.HandHint.Tap;
    using Assets.FenvilorLib.Unity3D.Input;
    using Assets.FenvilorLib.Unity3D.Layout;
    using Assets.FenvilorLib.Unity3D.NativePlugins;
    using Assets.FenvilorLib.Unity3D.Timer;
    using Assets.Scripts.Pages.BuildBlocks;
    using Assets.Scripts.Pages.MakeWords;
    using UnityEngine;
    using Application = Assets.Scripts.Application;

    public class BuildLetterBlocksPage : RewardablePageBase
    {
        #region Constants

        /// <summary>
        /// Upper bound, in seconds, between touch-down and touch-up for TapDetected to count a cube
        /// touch as a tap.
        /// </summary>
        private const float ClickTimeDeltaSec = 0.4f;
        /// <summary>
        /// Largest change in cube angle, in degrees, that TapDetected still accepts as a tap rather
        /// than a turn.
        /// </summary>
        private const int ClickDeltaAngle = 40;

        #endregion

        #region Fields
        
        /// <summary>
        /// Cleared by the first PlayIntro, so the longer opening voice line plays only once per
        /// page instance.
        /// </summary>
        private bool _isFirstIntro = true;

        public LampsManager LampsManager;

        public Cube3D Cube3D;
        public PointerManipulationReporter TouchReporter;
        public BoxCollider2D CubeTouchRegion;
        public Curtan Curtan;

        public TapHandHint NextButtonHandHint;
        public SwipeHandHint TurnCubeHandHint;
        private RepeatHint _cubeRepeatHandHint;

        public DragHandHint DragStickerHandHint;
        private RepeatHint _dragStickerRepeatHandHint;

        public int CurrentLetterIndex;
        public string CurrentLetter;
        public int QuestionIndex;
        public AnswersManager AnswersManager;
        public CubeAnswer ActivAnswer;
        private string _lastSoundedItem;

        public Scaler GameLayout;
        public UIPanel BackPanel;

        private List<string> _allLetters;
        /// <summary>
        /// Id of the pointer currently being followed, either dragging a sticker or turning the
        /// cube; null means no touch is owned and the next event may start a new one.
        /// </summary>
        private int? _activPointerIndex;
        /// <summary>
        /// Radius in pixels around the screen centre inside which a touch-up can count as a tap;
        /// set in Start to 16.6% of the screen width.
        /// </summary>
        private float _clickNearlyCubeDelta;
        private DateTime _startTimeActivTouch;
        private Vector3 _startPositionActivTouch;
        private float _startManipulationAngle;
        private DispatcherTimer _reminderTimer;
        /// <summary>
        /// True from OnNavigatedTo until the first touch event; while it is set, SetLetter leaves
        /// the 44-degree entry angle alone instead of resetting the cube to 0.
        /// </summary>
        private bool _isFirstRan;
        /// <summary>
        /// Pending timer that shows the next set of answers after a sticker is pasted; InitTask and
        /// NextQuestionAfterDelay destroy it so a stale tick cannot fire.
        /// </summary>
        private DispatcherTimer _answersDelayTimer;
        public float EpsilonAnswerMatch = 0.15f;
        /// <summary>
        /// Gate for grabbing stickers; it is false while answers are being shown or lamps are
        /// running and is set back to true by the callbacks that end those phases.
        /// </summary>
        private bool _allowHookAnswer;
        /// <summary>
        /// Set when the last face of the cube is filled, so the lamp sequence shows the next-button
        /// hint and sends the answers away; reset once the next letter's answers are shown.
        /// </summary>
        private bool _oldCube = false;
        private string _voiceHintToTurnSoundName;
        private List<Texture2D> _loadedStickers;
        /// <summary>
        /// Value of Time.time, in seconds, at which the voice-over for the grabbed sticker should
        /// end; ShowLampsAndGetDuration waits for it.
        /// </summary>
        private double _voiceAnswerEndTime;
        private List<string> _introSoundLine;

        private RepeatHint _nextButtonHintHand;
        private INativePlugin _nativePlugin;
        public string FolderForegrounds = "Images/LearnSounds/Cube/";
        public string NameFormat = "{0}_{1}";
        #endregion

        #region Methods

        #region RepeatHint

        /// <summary>
        /// Replaces any running cube hint with a new RepeatHint using the given first delay, a
        /// 10-second second interval and a count of 3. Each run shows the swipe hand and, if
        /// playVoice is set, the turn-the-cube voice, and returns 4 seconds.
        /// </summary>
        private void PlayRepeatCubeHandHint(TimeSpan firstInterval, bool playVoice = true)
        {
            if (_cubeRepeatHandHint != null)
            {
                _cubeRepeatHandHint.Stop();
            }

            _cubeRepeatHandHint = new RepeatHint(
                this.gameObject,
                firstInterval,
                TimeSpan.FromSeconds(10),
                3,
                () =>
                {
                    PlayCubeHandHint();
                    
                    if(playVoice)
                        Application.AppMediaPlayer.PlaySound("BuildLetterBlocks/turn_the_letter_cube");

                    return TimeSpan.FromSeconds(4);
                });

            _cubeRepeatHandHint.Start();
        }

        /// <summary>
        /// Shows the hint both on the cube itself and through the swipe hand overlay;
        /// StopCubeHandHint undoes both.
        /// </summary>
        private void PlayCubeHandHint()
        {
            this.Cube3D.ShowTurnCubeHandHint();
            TurnCubeHandHint.Play();
        }
        private void StopCubeHandHint()
        {
            this.Cube3D.StopTurnCubeHandHint();
            TurnCubeHandHint.Stop();
        }

        /// <summary>
        /// Stops the repeat schedule and also any hand that is visible at that moment, because
        /// stopping the RepeatHint alone does not touch TurnCubeHandHint.
        /// </summary>
        private void StopRepeatCubeHandHint()
        {
            if (_cubeRepeatHandHint != null)
            {
                _cubeRepeatHandHint.Stop();
            }

            StopCubeHandHint();
        }

        /// <summary>
        /// Rebuilds the sticker hint so its callback picks up the current playVoice flag, then
        /// starts it with the given delay.
        /// </summary>
        private void PlayRepeatDragStickerHandHint(TimeSpan firstInterval, bool playVoice = true)
        {
            InitRepeatDragStickerHandHint(playVoice);

            _dragStickerRepeatHandHint.StartWithFirstInterval(firstInterval);
        }

        private void InitRepeatDragStickerHandHint(bool playVoice)
        {
            if (_dragStickerRepeatHandHint != null)
            {
                _dragStickerRepeatHandHint.Stop();
            }

            // The RepeatHint for the sticker hand uses 1.5 and 12 second intervals and a count of
            // 3; each run animates a hand dragging the correct sticker and returns 2 seconds.
            _dragStickerRepeatHandHint = new RepeatHint(
                this.gameObject,
                TimeSpan.FromSeconds(1.5),
                TimeSpan.FromSeconds(12),
                3,
                () =>
                {
                    // RightSticker is read on every run, not once, so the hint follows the answer
                    // set that is on screen when it fires.
                    var rightSticker = AnswersManager.RightSticker;

                    // Lifts the demonstrated sticker above the others so the hand animation is not
                    // hidden behind them.
                    rightSticker.Depth = 10;

                    DragStickerHandHint.Init(
                        rightSticker.transform.position,
                        Vector2.zero,
                        TimeSpan.FromSeconds(2),
                        rightSticker.gameObject.transform,
                        true,
                        TimeSpan.FromSeconds(0.5),
                        false);

                    DragStickerHandHint.Play();

                    if(playVoice)
                        Application.AppMediaPlayer.PlaySoundsLine("BuildLetterBlocks/drag_the_sticker", GetLetterVoiceName(this._allLetters[CurrentLetterIndex]));

                    // When the hand hint ends, the demonstrated sticker returns to its slot,
                    // unless the player has grabbed it in the meantime.
                    DragStickerHandHint.Stopped = () =>
                    {
                        if (rightSticker != ActivAnswer && rightSticker != null)
                            rightSticker.MoveToStartAnimation(needRotate: false);
                    };

                    return TimeSpan.FromSeconds(2);
                });
        }

        private void StopRepeatDragStickerHandHint()
        {
            if (_dragStickerRepeatHandHint != null)
            {
                _dragStickerRepeatHandHint.Stop();
            }

            DragStickerHandHint.Stop();
        }

        #endregion

        #region Task

        /// <summary>
        /// Moves to the next letter; SetLetter wraps an index past the last unlocked letter back to
        /// 0.
        /// </summary>
        public override void NextTask()
        {
            CurrentLetterIndex++;
            InitTask();
        }

        /// <summary>
        /// Moves to the previous letter; SetLetter wraps index -1 to the last unlocked letter.
        /// </summary>
        public override void PrevTask()
        {
            CurrentLetterIndex--;
            InitTask();
        }

        /// <summary>
        /// Clears the old answers and any pending next-question timer before swapping letters, so a
        /// tick queued for the old letter cannot show answers for the new one. SetLetter is passed
        /// as the first delegate of MoveDownAndUp, and the second delegate brings back the buttons,
        /// voice and hints.
        /// </summary>
        private void InitTask()
        {
            AnswersManager.RemoveAllAnswers();

            if (_answersDelayTimer != null)
            {
                Destroy(_answersDelayTimer);
            }

            StopNextButtonHintHand();
            MakeNavigationButtonsGray();

            Cube3D.MoveDownAndUp(
                SetLetter,
                () =>
                {
                    ShowHideButtons();
                    MakeNavigationButtonsColorful();
                    VoiceVisibleItem(checkLastSound: false);
                    PlayRepeatCubeHandHint(TimeSpan.FromSeconds(4));
                    StopRepeatDragStickerHandHint();
                });
        }

        /// <summary>
        /// Keeps CurrentLetterIndex inside 0..min(25, last unlocked). For example, with
        /// BuildBlocks_LastUnlockedLetter = 3, an index of 4 becomes 0 and an index of -1 becomes
        /// 3. The method then fills the near face, saves the index and shows the first answer set
        /// with QuestionIndex 2.
        /// </summary>
        private void SetLetter()
        {
            var unlockedLetterIndex = Math.Min(_allLetters.Count - 1, Application.AppOptions.BuildBlocks_LastUnlockedLetter);

            if (CurrentLetterIndex < 0)
                CurrentLetterIndex = unlockedLetterIndex;

            if (CurrentLetterIndex > unlockedLetterIndex)
                CurrentLetterIndex = 0;

            if (!_isFirstRan)
            {
                Cube3D.SetAngle(0);
            }

            CurrentLetter = _allLetters[CurrentLetterIndex];
            SetCubeFaces(CurrentLetter);

            Application.AppOptions.BuildBlocks_CurrentLetterIndex = CurrentLetterIndex;

            QuestionIndex = 2;

            // Grabbing stays off until AnswersManager reports that the answers are shown; that
            // callback also clears _oldCube for the new letter.
            _allowHookAnswer = false;
            AnswersManager.ShowAnswers(CurrentLetter, QuestionIndex, NameFormat, FolderForegrounds, _allLetters, () => 
            {
                _allowHookAnswer = true; 
                _oldCube = false;
            });
        }

        /// <summary>
        /// Measures the distance between a target point (0, 12% of the screen height) and the
        /// sticker's world position scaled by half the screen height, and compares it with
        /// EpsilonAnswerMatch times the screen height. With height 1000 and a sticker at (0.1,
        /// 0.3), p is (50, 150), the distance is about 58 and the limit is 150, so it matches.
        /// </summary>
        private bool IsAnswerNearlyCube()
        {
            double dx = 0.0;
            double dy = Screen.height * 0.12f;

            var p = ActivAnswer.transform.position * Screen.height * 0.5f;

            var xCube = p.x;
            var yCube = p.y;

            dx = (dx - xCube);
            dy = (dy - yCube);

            Debug.Log("dx:" + dx + " dy:" + dy);

            return Math.Sqrt(dx * dx + dy * dy) < EpsilonAnswerMatch * Screen.height;
        }

        /// <summary>
        /// The next button shows only once the current letter is below the last unlocked index. For
        /// example, with last unlocked 3 it shows at index 2 but not at 3. The previous button
        /// hides only at index 0, and both stay visible when every letter is unlocked.
        /// </summary>
        private void ShowHideButtons()
        {
            NextButton.SetActive(CurrentLetterUnlocked || AllLettersUnlocked);
            PrevButton.SetActive(CurrentLetterIndex > 0 || AllLettersUnlocked);
        }

        /// <summary>
        /// True once BuildBlocks_LastUnlockedLetter reaches 26, the value
        /// MarkCurrentLetterAsUnlocked stores after the last letter.
        /// </summary>
        private bool AllLettersUnlocked
	    {
            get { return _allLetters.Count <= Application.AppOptions.BuildBlocks_LastUnlockedLetter; }
	    }

        private bool CurrentLetterUnlocked
        {
            get { return CurrentLetterIndex < Application.AppOptions.BuildBlocks_LastUnlockedLetter; }
        }
        #endregion

        #region AchivementBase

        /// <summary>
        /// Loads the reward progress counter from AppOptions; SavePassedLevelCount writes it back.
        /// </summary>
        protected override void InitPassedLevelsCount()
        {
            PassedLevelsCount = Application.AppOptions.BuildBlocks_PassedLettersCountToReward;
        }

        protected override void SavePassedLevelCount()
        {
            Application.AppOptions.BuildBlocks_PassedLettersCountToReward = PassedLevelsCount;
        }
        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();

            // Builds the 26 one-character strings "a" through "z"; every letter index used on this
            // page refers to this list.
            this._allLetters = new List<string>();
            for (int i = 'a'; i <= 'z'; i++)
            {
                this._allLetters.Add(((char)i).ToString());
            }
        }

        protected override void Start()
        {
            base.Start();

            // Only subscribes here; TouchReporter stays disabled until the curtain opens in
            // OnNavigatedToCompleted.
            this.TouchReporter.Manipulated += this.OnTouchManipulated;

            this._clickNearlyCubeDelta = Screen.width * 0.166f;

            this.Calculate3DCameraFieldOfView();

            // Moves BackPanel onto the layer found by the name "Overlap2D".
            this.BackPanel.gameObject.layer = LayerMask.NameToLayer("Overlap2D");
        }

        #endregion

        #region Game Logic

        #region Cube

        /// <summary>
        /// Builds the letter voice clip name; for example, "b" becomes "BuildLetterBlocks/b_7".
        /// </summary>
        private string GetLetterVoiceName(string letterName)
        {
            return "BuildLetterBlocks/" + letterName + "_7";
        }

        /// <summary>
        /// Narrows the field of view on wider screens. A 16:9 screen gives 70 / 1.78 + 8 ≈ 47.4
        /// degrees and a 4:3 screen gives 52.5 + 8 = 60.5 degrees.
        /// </summary>
        private void Calculate3DCameraFieldOfView()
        {
            var aspect = (float)Screen.width / Screen.height;
            this.Cube3D.Camera.fieldOfView = 70 / aspect + 8;
        }

        /// <summary>
        /// Drives all touch handling. When no pointer is owned, it first tries to grab a sticker
        /// and, if none was hit, tries to start a cube touch. Once a pointer is owned, later events
        /// either move the sticker or turn the cube, and touch-up drops the sticker or releases the
        /// cube.
        /// </summary>
        private void OnTouchManipulated(object sender, List<Pointer> pointers)
        {
            // On the very first touch, the cube snaps from its entry angle to the nearest resting
            // angle; the AnimationRan check then ignores input until it finishes.
            if (this._isFirstRan)
            {
                this._isFirstRan = false;
                this.Cube3D.AnimateToNearestAngle(null);
            }

            if (this.Cube3D.AnimationRan)
                return;
            
            if (this._activPointerIndex == null)
            {
                if (_allowHookAnswer)
                    this.TryHookAnswerItem(pointers);
            
                // If a sticker was grabbed, control falls through to the owned-pointer branch in
                // the same event, because TryHookAnswerItem has already set _activPointerIndex.
                if (ActivAnswer == null)
                {
                    TryGetTouchOnCube(pointers);
                    return;
                }
            }

            if (this._activPointerIndex != null)
            {
                Pointer p = pointers.FirstOrDefault(v => v.Id == this._activPointerIndex);

                // If the owned pointer is missing from this event's list, the touch is abandoned
                // without dropping or releasing anything.
                if (p == null)
                {
                    this._activPointerIndex = null;
                    this.ActivAnswer = null;
                    return;
                }

                if (ActivAnswer != null)
                {
                    if (p.Action == PointerActionEnum.Up)
                    {
                        UpAnswerItem();
                    }

                    if (p.Action == PointerActionEnum.Move)
                    {
                        // The offset from the touch start is divided by the layout scale, so the
                        // sticker follows the finger in layout units.
                        ActivAnswer.MoveTo((p.Position - this._startPositionActivTouch) / GameLayout.transform.localScale.x);
                    }
                }
                else
                {
                    if (p.Action == PointerActionEnum.Up)
                    {
                        if (this.TapDetected())
                        {
                            VoiceVisibleItem(checkLastSound: false);
                        }

                        this.ReleaseCube();
                    }

                    if (p.Action == PointerActionEnum.Move)
                    {
                        // Turning only continues while the finger stays inside CubeTouchRegion;
                        // leaving it releases the cube.
                        if (this.CubeTouchRegion.OverlapPoint(Camera.main.ScreenToWorldPoint(p.Position)))
                        {
                            var xCurrent = p.Position.x;

                            var xStart = this._startPositionActivTouch.x;

                            var dx = xStart - xCurrent;
                            // Converts horizontal travel into degrees at 700 degrees per screen
                            // width. On a 1000-pixel screen, a 50-pixel move left gives 35, which
                            // is past the 30 limit, so the cube is set 31 degrees past its start
                            // and released; a 20-pixel move gives 14 and follows the finger.
                            var ddx = dx / Screen.width * 700;

                            if (Math.Abs(ddx) > 30)
                            {
                                this.Cube3D.SetAngle(ddx > 0 ? this._startManipulationAngle + 31 : this._startManipulationAngle - 31);
                                this.ReleaseCube();
                            }
                            else
                            {
                                this.Cube3D.SetAngle(this._startManipulationAngle + ((xStart - xCurrent) / Screen.width * 700));
                            }
                        }
                        else
                        {
                            this.ReleaseCube();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Starts the snap animation with OnCubeAnimationFinished as its completion and gives up
        /// the pointer at once, so the next touch can start a new interaction.
        /// </summary>
        private void ReleaseCube()
        {
            this.Cube3D.AnimateToNearestAngle(OnCubeAnimationFinished);
            this._activPointerIndex = null;
        }

        /// <summary>
        /// Takes the first pointer that is down or moving; the touch is kept only if it lies inside
        /// CubeTouchRegion, and its start time, position and angle are recorded for turning and
        /// TapDetected.
        /// </summary>
        private void TryGetTouchOnCube(List<Pointer> pointers)
        {
            var p = pointers.FirstOrDefault(v => v.Action == PointerActionEnum.Down || v.Action == PointerActionEnum.Move);

            if (p != null && (this.CubeTouchRegion.OverlapPoint(Camera.main.ScreenToWorldPoint(p.Position))))
            {
                this._startTimeActivTouch = DateTime.Now;
                this._activPointerIndex = p.Id;
                this._startPositionActivTouch = p.Position;
                this._startManipulationAngle = this.Cube3D.GetAngle();
            }
        }

        /// <summary>
        /// Drops the grabbed sticker: near the cube it is checked against the visible face,
        /// otherwise it returns to its slot. In both cases the owned pointer and the active sticker
        /// are cleared.
        /// </summary>
        private void UpAnswerItem()
        {
            Debug.Log("IsAnswerNearlyCube():" + IsAnswerNearlyCube());

            if (IsAnswerNearlyCube())
            {
                MatchAnswerAndCubeFase();
            }
            else
            {
                ActivAnswer.MoveToStartAnimation(needRotate: false);

                // A missed drop onto an empty face restarts the sticker hint after 8 seconds
                // instead of the cube hint.
                if(this.Cube3D.GetVisibleFace().IsEmpty)
                {
                    PlayRepeatDragStickerHandHint(TimeSpan.FromSeconds(8));
                    StopRepeatCubeHandHint();
                }
            }

            this._activPointerIndex = null;
            this.ActivAnswer = null;
        }

        /// <summary>
        /// An empty face with the right letter gets the sticker. A wrong letter, or a face that is
        /// already filled, sends the sticker back with rotation and restarts the drag hint after 10
        /// seconds.
        /// </summary>
        private void MatchAnswerAndCubeFase()
        {
            var face = Cube3D.GetVisibleFace();

            Debug.Log("Cube3D.GetVisibleFace().IsEmpty:" + face.IsEmpty);

            if (face.IsEmpty)
            {
                if (ActivAnswer.Letter != CurrentLetter)
                {
                    ActivAnswer.MoveToStartAnimation(needRotate: true);
                    PlayRepeatDragStickerHandHint(TimeSpan.FromSeconds(10));
                    StopRepeatCubeHandHint();
                }
                else
                {
                    PasteSticker(face);
                }
            }
            else
            {
                ActivAnswer.MoveToStartAnimation(needRotate: true);

                // The sound name is stored so that StopVoiceHintToTurn can cut this hint when the
                // cube is next turned to a locked or empty face.
                _voiceHintToTurnSoundName = "BuildLetterBlocks/empty_side_hint";
                Application.AppMediaPlayer.PlaySound(_voiceHintToTurnSoundName);

                PlayRepeatDragStickerHandHint(TimeSpan.FromSeconds(10));
                StopRepeatCubeHandHint();
            }
        }

        /// <summary>
        /// Fills the face with the sticker image, hides the sticker and marks the face unlocked. If
        /// Cube3D.IsUnlocked reports true, the letter is finished: progress and reward are saved,
        /// touch is disabled and the lamp sequence runs. Otherwise the next answer set appears
        /// after 1.5 seconds.
        /// </summary>
        private void PasteSticker(CubeFace visibleFace)
        {
            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_item_place_to_cube_CORRECTED", false);
            visibleFace.UpdateForeground(FolderForegrounds, ActivAnswer.Name);
            ActivAnswer.Hide();
            MarkFaceAsUnlocked(visibleFace);

            PlayVoiceHintToTurn();
            _allowHookAnswer = false;

            if (Cube3D.IsUnlocked())
            {
                _oldCube = true;

                MarkCurrentLetterAsUnlocked();

                IncreasePassedLevelCount();

                if (NeedShowAchivement)
                {
                    MakeNavigationButtonsGray();
                    RewardsDataManager.Instance.TryWinDecoration(GetType());
                }

                // Touch stays off until the lamp timer's callback re-enables it, or until
                // ShowAchievement takes over.
                TouchReporter.enabled = false;
                ShowLampsAndGetDuration();

                StopRepeatCubeHandHint();
                StopRepeatDragStickerHandHint();
            }
            else
            {
                NextQuestionAfterDelay(TimeSpan.FromMilliseconds(1500));
                PlayRepeatCubeHandHint(TimeSpan.FromSeconds(4), playVoice:false);
            }
        }

	    /// <summary>
	    /// Runs before NextQuestion raises QuestionIndex, so the first paste (index 2) plays the
	    /// turn-the-cube voice, the second (index 3) plays the next-side hint, and later pastes
	    /// play nothing. Either sound starts after a 1500 ms delay.
	    /// </summary>
	    private void PlayVoiceHintToTurn()
	    {
	        if (QuestionIndex < 4)
	        {
	            string soundName = null;

	            if (QuestionIndex == 2)
	            {
	                soundName = "BuildLetterBlocks/turn_the_letter_cube";
	                
	            }

                if (QuestionIndex == 3)
                {
                    soundName = "BuildLetterBlocks/next_side_hint";
                }

                if(!string.IsNullOrEmpty(soundName))
	                Application.AppMediaPlayer.DeferredSoundPlay(soundName, 1500, false);

                this._voiceHintToTurnSoundName = soundName;
	        }
	    }

        private void StopVoiceHintToTurn()
	    {
	        if (string.IsNullOrEmpty(_voiceHintToTurnSoundName))
	            return;

	        Application.AppMediaPlayer.StopSound(_voiceHintToTurnSoundName);
	    }


	    /// <summary>
	    /// Raises the saved unlock level to at least the next letter, capped at 26 and never
	    /// lowered. For example, finishing index 2 with last unlocked 5 keeps 5, and finishing
	    /// index 25 stores 26.
	    /// </summary>
	    private void MarkCurrentLetterAsUnlocked()
	    {
            var newUnclokedLetter = Math.Min(_allLetters.Count, CurrentLetterIndex + 1);
	        newUnclokedLetter = Math.Max(Application.AppOptions.BuildBlocks_LastUnlockedLetter, newUnclokedLetter);

            Application.AppOptions.BuildBlocks_LastUnlockedLetter = newUnclokedLetter;
	    }

        /// <summary>
        /// A tap must meet all three conditions: it lasts under 0.4 seconds, it starts within
        /// _clickNearlyCubeDelta of the screen centre, and the cube turned less than 40 degrees.
        /// Mathf.DeltaAngle wraps the angles, so 350 to 10 counts as 20 degrees.
        /// </summary>
        private bool TapDetected()
        {
            var tpassed = (DateTime.Now - this._startTimeActivTouch);

            var xNear = this._startPositionActivTouch.x - Screen.width * 0.5f;
            var yNear = this._startPositionActivTouch.y - Screen.height * 0.5f;

            return tpassed.TotalSeconds < ClickTimeDeltaSec &&
                   Math.Sqrt(xNear * xNear + yNear * yNear) < this._clickNearlyCubeDelta &&
                   Math.Abs(Mathf.DeltaAngle(this._startManipulationAngle, this.Cube3D.GetAngle())) < ClickDeltaAngle;
        }

        /// <summary>
        /// OnCubeAnimationFinished and VoiceVisibleItem read both of these flags to decide on
        /// voicing and hints.
        /// </summary>
        private void MarkFaceAsUnlocked(CubeFace visibleFace)
	    {
	        visibleFace.IsEmpty = false;
	        visibleFace.IsUnlocked = true;
	    }

        /// <summary>
        /// Waits until the sticker's voice-over should have ended, plus 0.5 seconds; for example, a
        /// voice ending 1.2 seconds from now gives 1.7 seconds. It then lights the lamps, animates
        /// the progress bar and either shows the achievement or restores buttons, touch and
        /// grabbing.
        /// </summary>
        private TimeSpan ShowLampsAndGetDuration()
        {
            var isAnswerVoiceFinished = Time.time >= _voiceAnswerEndTime;

            var timer = gameObject.AddComponent<DispatcherTimer>();
            
            timer.Interval = isAnswerVoiceFinished
                ? TimeSpan.FromSeconds(0.5)
                : TimeSpan.FromSeconds(_voiceAnswerEndTime - Time.time) + TimeSpan.FromSeconds(0.5);

            // DestroyOnDisable and CancelAllAnimations both remove this timer if the page goes
            // away before it ticks.
            timer.DestroyOnDisable = true;

            timer.Tick += (sender ,args) =>
            {
                if (_oldCube)
                {
                    StartNextButtonHintHand();
                }

                LampsManager.OnLamps(true, () =>
                {
                    AnimateUpdateProgressBar(() => 
                    {
                        if (this._oldCube)
                            AnswersManager.AnswersGoAwayAfterDelay();

                        if (NeedShowAchivement)
                        {
                            ShowAchievement();
                        }
                        else
                        {
                            ShowHideButtons();

                            TouchReporter.enabled = true;
                            _allowHookAnswer = true;
                        }
                    }, TimeSpan.Zero);
                });
            };

            timer.Begin();

            return timer.Interval;
        }

        /// <summary>
        /// Shows the next answer set for the same letter; grabbing stays blocked until
        /// AnswersManager reports it is ready.
        /// </summary>
        private void NextQuestion()
        {
            QuestionIndex++;

            _allowHookAnswer = false;

            AnswersManager.ShowAnswers(CurrentLetter, QuestionIndex, NameFormat, FolderForegrounds, _allLetters, () => _allowHookAnswer = true);
        }

        /// <summary>
        /// Any earlier pending timer is destroyed first, so only one delayed NextQuestion can be
        /// outstanding.
        /// </summary>
        private void NextQuestionAfterDelay(TimeSpan delay)
        {
            if (_answersDelayTimer != null)
            {
                Destroy(_answersDelayTimer);
            }

            _answersDelayTimer = this.gameObject.AddComponent<DispatcherTimer>();
            _answersDelayTimer.DestroyOnDisable = true;
            _answersDelayTimer.Interval = delay;
            _answersDelayTimer.Tick += (o, args) =>
                                           {
                                               NextQuestion();
                                           };
            _answersDelayTimer.Begin();
        }

        /// <summary>
        /// Grabs the first sticker that contains any pointer's position, whatever that pointer's
        /// action, checking pointers in order. ActivAnswer is cleared first, so a miss leaves it
        /// null and OnTouchManipulated falls back to cube touch.
        /// </summary>
        private void TryHookAnswerItem(IEnumerable<Pointer> pointers)
        {
            ActivAnswer = null;

            if (AnswersManager.CurrentAnswers == null) return;

            foreach (var p in pointers)
            {
                foreach (var answer in AnswersManager.CurrentAnswers.Answers)
                {
                    if (answer.ContainPoint(p.Position))
                    {
                        ActivAnswer = answer;

                        // Pushes all answers down and then lifts the grabbed one, so it draws on
                        // top while dragged.
                        AnswersManager.CurrentAnswers.DownDepthAnswers();
                        ActivAnswer.Depth = 10;

                        ActivAnswer.Hook();

                        _activPointerIndex = p.Id;
                        _startTimeActivTouch = DateTime.Now;
                        _startPositionActivTouch = p.Position;

                        // Grabbing a sticker cuts the intro voice line so it does not overlap the
                        // letter and word voices.
                        StopIntro();

                        Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_item_grab");

                        Application.AppMediaPlayer.PlaySoundsLine(
                            TimeSpan.FromMilliseconds(235),
                            TimeSpan.FromMilliseconds(110),
                            new[] {
                                GetLetterVoiceName(ActivAnswer.Letter),
                                GetVoiceOverNameForActiveAnswer()
                            });

                        // Estimates when the letter and word voices will end: both clip lengths
                        // plus 235 ms and 220 ms. ShowLampsAndGetDuration uses this time to delay
                        // the lamps.
                        var voiceOverDuration = ApplicationBase.MediaPlayer.GetSoundDuration(GetLetterVoiceName(ActivAnswer.Letter))
                                + ApplicationBase.MediaPlayer.GetSoundDuration(GetVoiceOverNameForActiveAnswer())
                                + TimeSpan.FromMilliseconds(235) + TimeSpan.FromMilliseconds(220);

                        _voiceAnswerEndTime = Time.time + voiceOverDuration.TotalSeconds;
                        
                        StopRepeatDragStickerHandHint();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the native plugin once and caches it. Only the items "z_1" and "z_4" get a "_US"
        /// suffix, and only for the en language with the US country; for example, "z_4" becomes
        /// "z_4_US".
        /// </summary>
        private string GetVoiceOverNameForActiveAnswer()
        {
            if (_nativePlugin == null)
                _nativePlugin = new NativePluginFactory().GetNativePlugin();

            bool isEnUs = (ActivAnswer.Name == "z_1" || ActivAnswer.Name == "z_4") && _nativePlugin.Language() == "en" && _nativePlugin.Country() == "US";
            return ActivAnswer.Name + (isEnUs ? "_US" : String.Empty);
        }

        /// <summary>
        /// Runs after every snap. A filled, unlocked face is voiced unless it was the last item
        /// voiced; otherwise the pending turn hint is stopped. An empty face restarts the sticker
        /// hint after 8 seconds, and any other face restarts the cube hint after 5 seconds.
        /// </summary>
        private void OnCubeAnimationFinished()
        {
            var visibleFace = Cube3D.GetVisibleFace();

            if (visibleFace.IsUnlocked && !visibleFace.IsEmpty)
            {
                VoiceVisibleItem(checkLastSound: true);
            }
            else
            {
                StopVoiceHintToTurn();
            }

            if (visibleFace.IsEmpty)
            {
                PlayRepeatDragStickerHandHint(TimeSpan.FromSeconds(8));
                StopRepeatCubeHandHint();
            }
            else
            {
                PlayRepeatCubeHandHint(TimeSpan.FromSeconds(5));
                StopRepeatDragStickerHandHint();
            }
        }
        #endregion

        #endregion

        #region Page LifeCycle

        /// <summary>
        /// Prepares the page behind a closed curtain with touch and grabbing off. The starting
        /// letter is the saved current letter once all letters are unlocked, otherwise the newest
        /// unlocked letter.
        /// </summary>
        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            Curtan.Close();
            this.TouchReporter.enabled = false;
            this._allowHookAnswer = false;

            this.CurrentLetterIndex = AllLettersUnlocked
                  ? Application.AppOptions.BuildBlocks_CurrentLetterIndex
                  : Application.AppOptions.BuildBlocks_LastUnlockedLetter;

            // The cube starts at 44 degrees; _isFirstRan keeps SetLetter from resetting this, and
            // the first touch snaps it to a resting angle.
            this.Cube3D.SetAngle(44);

            this._isFirstRan = true;
            // Must run before any InitTask, because StopNextButtonHintHand calls Stop on this
            // RepeatHint without a null check.
            InitRepeatNextButtonHintHand();

            LampsManager.OnLamps(false, null);

            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
            Application.AppMediaPlayer.PlayParkAmbience();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();

            Cube3D.RootLayout.SetActive(true);

            // Touch and grabbing are enabled only when the curtain has fully opened, and then the
            // intro starts.
            Curtan.OpenAnimation(() =>
                                {
                                    this.TouchReporter.enabled = this._allowHookAnswer = true;
                                    PlayIntro();
                                });

            this.SetLetter();
            this.ShowHideButtons();
        }

        /// <summary>
        /// Runs the teardown before base.OnNavigatedFrom: it hides the cube, disables touch,
        /// destroys every timer and storyboard under this object, drops the owned pointer, stops
        /// all sounds and resets the cube and curtain.
        /// </summary>
        public override void OnNavigatedFrom()
        {
            Cube3D.RootLayout.SetActive(false);
            this.TouchReporter.enabled = false;

            this.CancelAllAnimations();

            this._activPointerIndex = null;

            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();

            this.Cube3D.SetInitPosition();

            Curtan.Close();

            base.OnNavigatedFrom();
        }

        /// <summary>
        /// Texture unloading and answer removal wait until navigation away has completed.
        /// </summary>
        public override void OnNavigatedFromCompleted()
        {
            base.OnNavigatedFromCompleted();

            CubeAnswer.UnloadTexture();
            this.AnswersManager.RemoveAllAnswers();
        }

        #endregion

        #region Game

        /// <summary>
        /// The first intro adds an opening sound and starts the silent sticker hint after 7
        /// seconds; later intros skip the opening sound and wait 12 seconds. Both intros then say
        /// the drag instruction and the current letter.
        /// </summary>
        private void PlayIntro()
        {
            var introSounds = new List<string>();

            if (this._isFirstIntro)
            {
                this._isFirstIntro = false;
                introSounds.Add("BuildLetterBlocks/beginning_sound_intro");
                introSounds.Add("BuildLetterBlocks/drag_the_sticker");
                introSounds.Add(this.GetLetterVoiceName(this._allLetters[this.CurrentLetterIndex]));

                PlayRepeatDragStickerHandHint(TimeSpan.FromSeconds(7), false);
            }
            else
            {
                introSounds.Add("BuildLetterBlocks/drag_the_sticker");
                introSounds.Add(this.GetLetterVoiceName(this._allLetters[this.CurrentLetterIndex]));
                
                PlayRepeatDragStickerHandHint(TimeSpan.FromSeconds(12), false);
            }

            StopRepeatCubeHandHint();

            // The returned line is kept so that StopIntro can cut it when a sticker is grabbed.
            _introSoundLine = Application.AppMediaPlayer.PlaySoundsLine(introSounds.ToArray());
        }

        private void StopIntro()
        {
            Application.AppMediaPlayer.StopSoundsLine(_introSoundLine);
        }

        /// <summary>
        /// Destroys every DispatcherTimer and Storyboard component on this object and its children,
        /// including _answersDelayTimer and the lamp timer.
        /// </summary>
        private void CancelAllAnimations()
        {
            var timers = this.gameObject.GetComponentsInChildren<DispatcherTimer>();
            var story = this.gameObject.GetComponentsInChildren<Storyboard>();

            foreach (var timer in timers)
            {
                Destroy(timer);
            }

            foreach (var storyboard in story)
            {
                Destroy(storyboard);
            }
        }

        /// <summary>
        /// Only the near face gets the letter image and is unlocked; the other three are cleared
        /// and locked, waiting for pasted stickers.
        /// </summary>
        private void SetCubeFaces(string letter)
        {
            this.Cube3D.NearFace.SetForeground(letter, NameFormat, FolderForegrounds);
            this.Cube3D.LeftFace.ClearForeground(NameFormat, FolderForegrounds);
            this.Cube3D.FarFace.ClearForeground(NameFormat, FolderForegrounds);
            this.Cube3D.RightFace.ClearForeground(NameFormat, FolderForegrounds);

            this.Cube3D.NearFace.IsUnlocked = true;
            this.Cube3D.LeftFace.IsUnlocked = false;
            this.Cube3D.FarFace.IsUnlocked = false;
            this.Cube3D.RightFace.IsUnlocked = false;

        }

        /// <summary>
        /// Plays the visible face's Name as a sound if that face is unlocked and named. With
        /// checkLastSound set, turning back to the same item does not voice it again. The z_1 and
        /// z_4 items get the "_US" suffix in the same way as GetVoiceOverNameForActiveAnswer.
        /// </summary>
        private void VoiceVisibleItem(bool checkLastSound)
        {
            var visibleFace = this.Cube3D.GetVisibleFace();

            var curentSound = visibleFace.Name;


            if (visibleFace.IsUnlocked && !string.IsNullOrEmpty(curentSound))
            {
                if (_lastSoundedItem != curentSound || !checkLastSound)
                {
                    _lastSoundedItem = curentSound;

                    _nativePlugin = new NativePluginFactory().GetNativePlugin();
                    bool isEnUs = (curentSound == "z_1" || curentSound == "z_4") && _nativePlugin.Language() == "en" && _nativePlugin.Country() == "US";
                    if (isEnUs)
                    {
                        curentSound += "_US";
                    }

                    Application.AppMediaPlayer.PlaySound(curentSound, true);
                }
            }
        }

        /// <summary>
        /// The hint target is read at call time, so it follows the next button wherever the layout
        /// has placed it.
        /// </summary>
        private void ShowNextButtonHintHand()
        {
            NextButtonHandHint.TargetPosition = NextButton.transform.position;
            NextButtonHandHint.Play();
        }

        /// <summary>
        /// Builds the next-button hint with 9-second intervals and a count of 3, with each run
        /// returning 3 seconds. It is started only when a letter is completed and stopped by
        /// InitTask.
        /// </summary>
        private void InitRepeatNextButtonHintHand()
        {
            _nextButtonHintHand = new RepeatHint(
                    this.gameObject,
                    TimeSpan.FromSeconds(9),
                    TimeSpan.FromSeconds(9),
                    3,
                    () =>
                    {
                        ShowNextButtonHintHand();

                        return TimeSpan.FromSeconds(3);
                    });
        }

        private void StartNextButtonHintHand()
        {
            _nextButtonHintHand.Start();
        }

        private void StopNextButtonHintHand()
        {
            _nextButtonHintHand.Stop();
            NextButtonHandHint.Stop();
        }

        #endregion

        #endregion
    }
}
