/*
 * Runs a bowling word-matching round: a card shows a word, answer slots behind shutters show
 * candidate words, and the player taps or swipes a ball toward a slot. Pointer batches from
 * ManipulationReporter go through OnPointerManipulate, which voices a tapped answer or card, or
 * turns a tap or swipe into a target for MoveBallToPosition. When the ball's animation completes,
 * CheckAnswer runs. A correct answer raises the passed-level count, plays feedback and, through
 * FinishCurrentTask, advances _currentTaskIndex and reopens the shutters; a wrong one returns the
 * ball. _shutterAnimating and the ball's IsAnimated flag block input while those animations run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.Scripts.Pages.Bowling;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class BowlingPage : RewardablePageBase
    {
        /// <summary>
        /// One sound name serves both opening and closing; it starts when shutters begin moving and
        /// is stopped in each shutter's completion callback.
        /// </summary>
        private const string ShutterOpenSoundName = "rhyming_words/rhyming_words_score_window_opening_CORRECTED4";

        public BoxCollider CardsBoxCollider;

        public List<Ball> BallsFromBox = new List<Ball>();

        public Ball CurrentBall;

        public Vector2 BallStartPosition;

        public List<BallTargetPosition> TargetPositions = new List<BallTargetPosition>();

        public List<Card> Cards = new List<Card>();

        public List<Answer> Answers = new List<Answer>();

        /// <summary>
        /// Largest screen distance in pixels between press and release that still counts as a tap;
        /// with 50, a release 30 px from the press is a tap.
        /// </summary>
        public float TapEpsilon = 50;

        public List<Color> BallsColors = new List<Color>();

        public PointerManipulationReporter ManipulationReporter;

        /// <summary>
        /// Id of the pointer whose gesture is tracked, or null when none is. It is set on a Down
        /// event and cleared once a gesture is handled or the pointer drops out of a batch.
        /// </summary>
        public int? ActivePointerId;

        /// <summary>
        /// Gesture origin used by tap, swipe and voice tests; UpdateStartPointIfNeed moves it when
        /// the path turns sharply.
        /// </summary>
        public Vector3 StartManipulationPosition;

        /// <summary>
        /// Last seen pointer position, kept only to measure the turn angle between successive
        /// moves.
        /// </summary>
        private Vector3? _prevManipulationPosition;

        /// <summary>
        /// Time the gesture began, used in Swipe to turn swipe length into a speed.
        /// </summary>
        public float StartTimeManipulation;

        public Card CurrentCard;

        public UISprite GameDisplay;

        private List<BowlingCardTask> _cardTasks;

        /// <summary>
        /// Index into _cardTasks; GoToNextTask wraps it back to 0 after the last task.
        /// </summary>
        private int _currentTaskIndex;

        /// <summary>
        /// True while shutters open or close; OnPointerManipulate ignores every pointer batch while
        /// it is set.
        /// </summary>
        private bool _shutterAnimating;

        public override void NextTask()
        {
        }

        public override void PrevTask()
        {
        }

        protected override void InitPassedLevelsCount()
        {
            // Progress is stored in AppOptions so it survives leaving the page;
            // SavePassedLevelCount writes it back to the same option.
            PassedLevelsCount = Application.AppOptions.Bowling_PassedLevelsToReward;
        }

        protected override void SavePassedLevelCount()
        {
            Application.AppOptions.Bowling_PassedLevelsToReward = PassedLevelsCount;
        }

        protected override void Start()
        {
            base.Start();
            ManipulationReporter.Manipulated += OnPointerManipulate;

            // A shuffled copy leaves BallsColors in its order. BallsColors needs at least
            // BallsFromBox.Count + 1 entries, because the current ball takes the colour after the
            // last box ball.
            var colors = new List<Color>(BallsColors);
            colors.Shuffle();
            for (int i = 0; i < BallsFromBox.Count; i++)
            {
                BallsFromBox[i].SetColor(colors[i]);                
            }
            CurrentBall.SetColor(colors[BallsFromBox.Count]);
            CurrentBall.StartPosition = BallStartPosition;
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);
            // Cleared on entry so input is not left blocked by a flag set during an earlier visit.
            _shutterAnimating = false;
            foreach (var answer in Answers)
            {
                answer.CloseShutter();
            }
            // The ball stays hidden until the first shutter finishes opening in
            // OnNavigatedToCompleted.
            HideCurrentBall();
            // InitRound must come before InitSet, because InitSet reads the _cardTasks list that
            // InitRound creates.
            InitRound();
            InitSet();
            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
            Application.AppMediaPlayer.PlayParkAmbience();
        }

        private void InitRound()
        {
            // Shows only the last digit of the count, so 13 passed levels display sprite "3".
            GameDisplay.spriteName = (PassedLevelsCount%10).ToString();
            PrepareTasks();
            InitCards();
        }

        private void PrepareTasks()
        {
            // Each round gets six fresh tasks; InitCards indexes into this list from the end.
            _cardTasks = BowlingCardTask.GenerateTasks(6);
            _currentTaskIndex = 0;
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            StartIntro();
            OpenShutterAndBallToStart();
        }

        public override void OnNavigatedFrom()
        {
            CancelAllAnimations();
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();
            base.OnNavigatedFrom();
        }

        private void StartIntro()
        {
            Application.AppMediaPlayer.PlaySoundsLine(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.2),
                "Bowling/bowling_intro1",
                "Bowling/bowling_intro2");
        }

        private void OnPointerManipulate(object sender, List<Pointer> pointers)
        {
            // While the ball moves or shutters animate, input is dropped, including Down events,
            // so no gesture can start then.
            if (CurrentBall.IsAnimated)
            {
                return;
            }
            if (_shutterAnimating)
            {
                return;
            }
            // A new press takes over the gesture even if another pointer was being tracked.
            var pointerDown = pointers.FirstOrDefault(p => p.Action == PointerActionEnum.Down);
            if (pointerDown != null)
            {
                ActivePointerId = pointerDown.Id;
                StartManipulationPosition = pointerDown.Position;
                StartTimeManipulation = Time.timeSinceLevelLoad;
            }

            if (ActivePointerId == null)
            {
                return;
            }

            var pointer = pointers.FirstOrDefault(p => p.Id == ActivePointerId);
            // If the tracked pointer is missing from this batch, the gesture is abandoned.
            if (pointer == null)
            {
                ActivePointerId = null;
                return;
            }
            // The checks run in a fixed order: gesture restart first, then voicing an answer, then
            // voicing the card, and only then tap or swipe. A release that starts and ends inside
            // an answer therefore voices it instead of moving the ball.
            if (UpdateStartPointIfNeed(pointer))
            {
                return;
            }
            if (VoiceAnswerIfTapped(pointer))
            {
                return;
            }
            if (VoiceCardIfTapped(pointer))
            {
                return;
            }
            // A tap fires only on release and aims at the press position. A swipe fires on any
            // Move once SwipeAllowed passes, without waiting for release.
            if (pointer.Action == PointerActionEnum.Up && TapAllowed(StartManipulationPosition, pointer.Position))
            {
                Tap(StartManipulationPosition);
                ActivePointerId = null;
            }
            else if (pointer.Action == PointerActionEnum.Move && SwipeAllowed(StartManipulationPosition, pointer.Position))
            {
                Swipe(StartManipulationPosition, pointer.Position);
                ActivePointerId = null;
            }
        }

        private bool UpdateStartPointIfNeed(Pointer pointer)
        {
            if (_prevManipulationPosition != null)
            {
                var prevToStart = _prevManipulationPosition.Value - StartManipulationPosition;
                var currentToPrev = pointer.Position - _prevManipulationPosition.Value;
                if (prevToStart != Vector3.zero && currentToPrev != Vector3.zero)
                {
                    float angle = Vector2.Angle(prevToStart, currentToPrev);
                    const float toleranceAngle = 15f;
                    // Compares the direction start→previous with the latest step previous→current.
                    // A turn above 15° restarts the gesture at the current point and consumes this
                    // event, but an angle within 0.1° of exactly 90° does not. Example: moving up,
                    // then stepping 30° sideways, restarts the gesture.
                    if (angle > toleranceAngle && Math.Abs(angle - 90f) > 0.1)
                    {
                        ActivePointerId = pointer.Id;
                        StartManipulationPosition = pointer.Position;
                        StartTimeManipulation = Time.timeSinceLevelLoad;
                        _prevManipulationPosition = null;
                        return true;
                    }
                }
            }
            // Reached when no restart happened; even the first move of a gesture only records its
            // position.
            _prevManipulationPosition = pointer.Position;
            return false;
        }

        private bool VoiceCardIfTapped(Pointer pointer)
        {
            if (pointer.Action == PointerActionEnum.Up)
            {
                var endWorldPoint = UICamera.mainCamera.ScreenToWorldPoint(pointer.Position);
                var startWorldPoint = UICamera.mainCamera.ScreenToWorldPoint(StartManipulationPosition);
                // Both points are turned into world space and must lie inside the card box, so a
                // drag that leaves or enters the box does not voice the card.
                if (CardsBoxCollider.bounds.Contains(endWorldPoint))
                {
                    if (CardsBoxCollider.bounds.Contains(startWorldPoint))
                    {
                        CurrentCard.Voice();
                        ActivePointerId = null;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool VoiceAnswerIfTapped(Pointer pointer)
        {
            if (pointer.Action == PointerActionEnum.Up)
            {
                var startWorldPoint = UICamera.mainCamera.ScreenToWorldPoint(StartManipulationPosition);
                var endWorldPoint = UICamera.mainCamera.ScreenToWorldPoint(pointer.Position);
                // Picks the first answer that contains both the press and the release points.
                var answer =
                    Answers.FirstOrDefault(a => a.ContainsPoint(endWorldPoint) && a.ContainsPoint(startWorldPoint));
                if (answer != null)
                {
                    answer.VoiceAnswer();
                    ActivePointerId = null;
                    return true;
                }
            }
            return false;
        }

        private bool SwipeAllowed(Vector2 startPosition, Vector2 endPosition)
        {
            var radius = CurrentBall.RadiusInScreenCoords;

            var ballPos = UICamera.mainCamera.WorldToScreenPoint(CurrentBall.transform.position);
            var ballToStart = ballPos - StartManipulationPosition;
            var startToEnd = new Vector3(endPosition.x, endPosition.y) - StartManipulationPosition;
            var ballToEnd = new Vector3(endPosition.x, endPosition.y) - ballPos;

            // Perpendicular distance from the ball centre to the swipe line: |start−ball| × sin of
            // the angle at the start. With the start 100 px from the ball and a 30° angle, the
            // distance is 50 px.
            var distToLine = 
                Vector2.Distance(StartManipulationPosition, ballPos) *
                Mathf.Sin(Mathf.Deg2Rad*Vector2.Angle(ballToStart, startToEnd));

            bool tooCloseToStart = Vector2.Distance(ballPos, startPosition) < radius;
            bool tooCloseToEnd = Vector2.Distance(ballPos, endPosition) < radius;
            // Both angles below 90° mean the ball's projection falls between the start and the end
            // of the swipe.
            bool betweenStartAndEnd =
                distToLine < radius &&
                Vector2.Angle(ballToStart, startToEnd) < 90 &&
                Vector2.Angle(ballToEnd, startToEnd) < 90;
            // Screen y points up, so any swipe with a downward component (under 90° from straight
            // down) is rejected; purely horizontal swipes are allowed.
            bool wrongSwipeDirection = Vector2.Angle(-Vector2.up, startToEnd) < 90;
            var swipeLength = Vector2.Distance(startPosition, endPosition);
            // The swipe must start, end or pass within one radius of the ball, be longer than half
            // a radius and not point down. With radius 40, it must be longer than 20 px.
            return (tooCloseToStart || tooCloseToEnd || betweenStartAndEnd) && swipeLength > radius*0.5f && !wrongSwipeDirection;
        }

        private bool TapAllowed(Vector2 startPosition, Vector2 endPosition)
        {
            return (startPosition - endPosition).magnitude < TapEpsilon;
        }

        private void Swipe(Vector2 startPosition, Vector2 endPosition)
        {
            // Chooses the target whose direction from the ball, in local coordinates, has the
            // largest cosine with the swipe direction, meaning the best-aligned target.
            var deltaDir = endPosition - startPosition;
            var maxDot = float.MinValue;
            BallTargetPosition targetPosition = null;
            foreach (var tp in TargetPositions)
            {
                var targetDir = (Vector2)(tp.transform.localPosition - CurrentBall.transform.localPosition);
                var dot = Vector2.Dot(targetDir.normalized, deltaDir.normalized);
                if (dot > maxDot)
                {
                    maxDot = dot;
                    targetPosition = tp;
                }
            }
            if (targetPosition != null)
            {
                // Speed is pixels per second since the gesture began, and the factor is 175 /
                // speed. A 350 px swipe in 0.5 s gives 700 px/s and a factor of 0.25; taps always
                // pass 1.
                var swipeSpeed = deltaDir.magnitude / (Time.timeSinceLevelLoad - StartTimeManipulation);
                MoveBallToPosition(targetPosition, 175/swipeSpeed);
            }
        }

        private void Tap(Vector2 position)
        {
            Vector3 worldPoint = UICamera.mainCamera.ScreenToWorldPoint(position);
            // Tap target is the first slot whose collider contains the press point; a press
            // outside all slots does nothing.
            BallTargetPosition targetPosition =
                TargetPositions.FirstOrDefault(tp => tp.BoxCollider.bounds.Contains(worldPoint));
            if (targetPosition == null)
            {
                return;
            }
            MoveBallToPosition(targetPosition, 1);
        }

        private void MoveBallToPosition(BallTargetPosition targetPosition, float speedFactor)
        {
            // The answer is checked only from the animation's completion callback, so IsAnimated
            // keeps blocking input until then.
            CurrentBall.AnimateTo(targetPosition, speedFactor, () => CheckAnswer(targetPosition));
        }

        private void CheckAnswer(BallTargetPosition targetPosition)
        {
            var task = _cardTasks[_currentTaskIndex];
            if (task.Match(targetPosition.Answer.Value))
            {
                Debug.Log("correct answer");
                HideCurrentBall();
                // The count rises before NeedShowAchivement is read, so the reward check sees the
                // new total.
                IncreasePassedLevelCount();
                if (NeedShowAchivement)
                {
                    MakeNavigationButtonsGray();
                    RewardsDataManager.Instance.TryWinDecoration(GetType());
                }
                // The progress bar animation starts only after the success voice-over ends, and
                // FinishCurrentTask runs after that.
                Application.AppMediaPlayer.PlaySound("Bowling/" + task.VoiceOverSuccess,
                    () => AnimateUpdateProgressBar(FinishCurrentTask, TimeSpan.Zero));
            }
            else
            {
                Debug.Log("incorrect answer");
                Application.AppMediaPlayer.PlayIncorrectSound();
                // BallToStart also rotates ball colours, so each retry uses the next colour.
                BallToStart();
            }
        }

        private void FinishCurrentTask()
        {
            GameDisplay.spriteName = (PassedLevelsCount%10).ToString();
            CloseShutter();
            // The card slides 1200 units right. Only after that does the page show the achievement
            // or set up the next task.
            CurrentCard.GoAwayAnimation(new Vector2(1200, 0), () =>
            {
                if (NeedShowAchivement)
                {
                    ShowAchievement();
                }
                else
                {
                    // GoToNextTask must run before InitSet so SetAnswers reads the new task's
                    // words; InitNextCard picks the card from the already raised count.
                    GoToNextTask();
                    InitSet();
                    Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_score");
                    OpenShutterAndBallToStart();
                }
            });
        }

        private void HideCurrentBall()
        {
            CurrentBall.gameObject.SetActive(false);
        }

        private void CloseShutter()
        {
            Application.AppMediaPlayer.PlaySoundEffect(ShutterOpenSoundName);
            // Each answer's closing callback clears the flag, so whichever shutter finishes first
            // re-enables input.
            _shutterAnimating = true;
            foreach (var answer in Answers)
            {
                answer.AnimateShutterClosing(() =>
                {
                    Application.AppMediaPlayer.StopSoundEffect(ShutterOpenSoundName);
                    _shutterAnimating = false;
                });
            }
        }

        private void OpenShutterAndBallToStart()
        {
            Application.AppMediaPlayer.PlaySoundEffect(ShutterOpenSoundName);
            _shutterAnimating = true;
            // showedBall is shared by all the callbacks, so only the first shutter to finish
            // resets and shows the ball. Stopping the sound and clearing the flag run on every
            // completion.
            bool showedBall = false;
            foreach (var answer in Answers)
            {
                answer.AnimateShutterOpening(() =>
                {
                    Application.AppMediaPlayer.StopSoundEffect(ShutterOpenSoundName);
                    _shutterAnimating = false;
                    if (!showedBall)
                    {
                        BallToStart();
                        CurrentBall.gameObject.SetActive(true);
                    }
                    showedBall = true;
                });
            }
        }

        private void InitSet()
        {
            InitNextCard();
            SetAnswers();
        }

        private void GoToNextTask()
        {
            _currentTaskIndex++;
            if (_currentTaskIndex >= _cardTasks.Count)
            {
                _currentTaskIndex = 0;
            }
        }

        private void SetAnswers()
        {
            for (int i = 0; i < Answers.Count; i++)
            {
                // Each task's WordsForAnswers needs at least Answers.Count words; slot i gets word
                // i.
                Answers[i].SetValueAndPicture(_cardTasks[_currentTaskIndex].WordsForAnswers[i]);
            }
        }

        private void InitNextCard()
        {
            // Orders cards by Depth from highest and skips one per passed level; with 2 passed,
            // the third card in that order is used. Returns null once the count reaches
            // Cards.Count.
            CurrentCard = Cards.OrderByDescending(c => c.Depth).Skip(PassedLevelsCount).FirstOrDefault();
        }

        private void InitCards()
        {
            // Shows one card per level left before the reward, filled from tasks in reverse. With
            // PassedLevelsForReward 5 and 2 passed, Cards[0..2] get tasks 2, 1 and 0, and the rest
            // are hidden. This count must not exceed six tasks or Cards.Count.
            var cardsCount = PassedLevelsForReward - PassedLevelsCount;
            for (int i = 0; i < cardsCount; i++)
            {
                Cards[i].SetValueAndPicture(_cardTasks[cardsCount - (i + 1)].WordForCard);
                Cards[i].MoveToStartPosition();
                Cards[i].gameObject.SetActive(true);
            }
            for (int i = cardsCount; i < Cards.Count; i++)
            {
                Cards[i].gameObject.SetActive(false);
            }
        }

        private void BallToStart()
        {
            CurrentBall.ToStart();
            ShiftBallsColors();
        }

        private void ShiftBallsColors()
        {
            // Rotates colours one step: the current ball takes the first box colour, each box ball
            // takes the next one, and the last takes the current ball's old colour. Current R with
            // box [G,B,Y] becomes current G with box [B,Y,R].
            var colorBefore = CurrentBall.Color;
            CurrentBall.SetColor(BallsFromBox[0].Color);
            for (int i = 0; i < BallsFromBox.Count - 1; i++)
            {
                BallsFromBox[i].SetColor(BallsFromBox[i+1].Color);
            }
            BallsFromBox[BallsFromBox.Count-1].SetColor(colorBefore);
        }

        private void CancelAllAnimations()
        {
            // Runs before the sounds stop and before base.OnNavigatedFrom when leaving the page.
            foreach (var card in Cards)
            {
                card.CancelAnimations();
            }
            foreach (var answer in Answers)
            {
                answer.CancelAnimations();
            }
        }
    }
}
