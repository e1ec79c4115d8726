/*
 * Implements a water gun that can only be dragged sideways, clamped between MinXPosition and
 * MaxXPosition. Press, drag and release events from the UI listener move it and raise OnDragBegan
 * and OnUp. FireAnimation plays the jet as a sprite sequence, and IsAnimationRun blocks dragging
 * and pressing while it runs. AnimateMoveTo slides the gun with a storyboard, and ShowIntro
 * combines a hand hint, a delayed move to x = 0 and one jet burst. Init must supply the layout
 * scale before dragging, because drag deltas are divided by it.
 */
using System;
using System.Collections;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.HandHint.Drag;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.IdentifyVowel
{
    public class WaterGun : MonoBehaviour
    {
        public event Action OnUp;
        public event Action OnDragBegan;

        public float MinXPosition;
        public float MaxXPosition;
        public UISprite Jet;
        public BoxCollider BoxCollider;
        public int CurrentJetSpriteIndex;
        public int MaxJetSpriteIndex = 7;
        private DispatcherTimer _jetAnimation;
        public bool IsAnimationRun;
        public DragHandHint HintHand;
        private float _gameLayoutScaleCoeff;
        private Storyboard _moveToAnimation;
        private DispatcherTimer _introAnimationTimer;
        private bool _dragBegan;
        private bool _fingerDown;

        private void Awake()
        {
            InitJet();
            _dragBegan = false;
            _fingerDown = false;
            var uiEventListener = UIEventListener.Get(gameObject);
            uiEventListener.onClick += go =>
            {
                if (HintHand.IsAnimating) return;
            };
            uiEventListener.onDrag += (go, delta) =>
            {
                if (IsAnimationRun) return;
                if (HintHand.IsAnimating) return;
                // A drag moves the gun only after a press was accepted while no animation was
                // running.
                if (!_fingerDown) return;

                // Converts the screen delta to local units: with a scale of 0.5, a 10-pixel drag
                // moves the gun 20 units.
                var newX = transform.localPosition.x + delta.x / _gameLayoutScaleCoeff;
                MoveTo(newX);

                // Raised once per press, because _dragBegan is cleared on every accepted press and
                // release; the move sound plays only when a listener is attached.
                if (!_dragBegan && OnDragBegan != null)
                {
                    OnDragBegan();
                    _dragBegan = true;
                    Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_water_gun_move", false, true, 0.6f);
                }
            };
            uiEventListener.onPress += (go, pressed) =>
            {
                if (HintHand.IsAnimating) return;
                if (IsAnimationRun) return;

                _dragBegan = false;

                if (pressed)
                {
                    _fingerDown = true;
                }
                else
                {
                    _fingerDown = false;

                    // Release raises OnUp, which the page uses to aim and fire, and stops the move
                    // sound started at the first drag.
                    if (OnUp != null) OnUp();
                    Application.AppMediaPlayer.StopSoundEffect("identify_vowels/identify_vowels_water_gun_move");
                }
            };

            // The gun starts at the right edge of its range.
            MoveTo(MaxXPosition);
        }


        //Intro Animation
        public void ShowIntro()
        {
            HintHand.Init(Vector2.zero, Vector2.one, TimeSpan.FromMilliseconds(2200), null, true);
            HintHand.Play();

            if(_introAnimationTimer != null)
            {
                Destroy(_introAnimationTimer);
            }

            _introAnimationTimer = gameObject.AddComponent<DispatcherTimer>();
            _introAnimationTimer.Interval = TimeSpan.FromMilliseconds(350);
            _introAnimationTimer.IsLooped = true;

            // The first tick, 350 ms after the intro move ends, fires the jet once, and the second
            // tick stops the looping timer.
            var introState = 0;
            _introAnimationTimer.Tick += (sender, args) =>
            {
                if (introState == 0) FireAnimation(null);
                if (introState == 1) _introAnimationTimer.Stop();
                introState++;
            };

            StartCoroutine(MoveWithDelay());
        }

        private IEnumerator MoveWithDelay()
        {
            yield return new WaitForSeconds(1);
            var startX = transform.localPosition.x;
            var targetX = NormalizeXPosition(0);
            // Waits one second, then slides to x = 0 (clamped to the range) over 1.5 s before
            // starting the intro timer.
            AnimateMoveTo(startX, targetX, TimeSpan.FromSeconds(1.5), () => _introAnimationTimer.Begin());
        }

        public void AnimateMoveTo(float newXPosition, Action callback)
        {
            var startX = transform.localPosition.x;
            var targetX = NormalizeXPosition(newXPosition);
            // The speed is 0.5 ms per unit of distance, so moving 200 units takes 100 ms, and a
            // zero distance gives a zero duration.
            var duration = TimeSpan.FromMilliseconds(0.5f * Mathf.Abs(targetX - startX));
            AnimateMoveTo(startX, targetX, duration, callback);
        }



        private void AnimateMoveTo(float startX, float targetX, TimeSpan duration, Action callback)
        {
            // Destroying the old storyboard leaves only one move animation on the gun.
            if(_moveToAnimation != null)
            {
                Destroy(_moveToAnimation);
            }

            _moveToAnimation = gameObject.AddComponent<Storyboard>();

            var anim = new DoubleAnimation
            {
                From = startX,
                To = targetX,
                Duration = duration,
            };
            anim.Tick += x =>
            {
                var ts = transform.localPosition;
                ts.x = (float)x;
                transform.localPosition = ts;
            };

            _moveToAnimation.Children.Add(anim);
            _moveToAnimation.Completed += (sender, args) =>
            {
                if (callback != null) callback();
            };

            _moveToAnimation.Begin();
        }

        private void MoveTo(float newXPosition)
        {
            var ts = transform.localPosition;
            ts.x = NormalizeXPosition(newXPosition);
            transform.localPosition = ts;
        }

        private float NormalizeXPosition(float x)
        {
            // Clamps x into [MinXPosition, MaxXPosition]; all moves, dragged or animated, pass
            // through this.
            if(x < MinXPosition) x = MinXPosition;
            if(x > MaxXPosition) x = MaxXPosition;
            return x;
        }

        public void Init(float gameLayoutScaleCoeff)
        {
            _gameLayoutScaleCoeff = gameLayoutScaleCoeff;
            InitJet();
        }

        /// <summary>
        /// Starts from the current sprite index, which InitJet sets to 1. The ticks show Jet_2
        /// through Jet_7, and the seventh tick exceeds MaxJetSpriteIndex and ends the jet, about
        /// 700 ms in all. A call made mid-jet continues from the current index.
        /// </summary>
        public void FireAnimation(Action callback)
        {
            Jet.gameObject.SetActive(true);
            IsAnimationRun = true;

            if (_jetAnimation != null)
            {
                Destroy(_jetAnimation);
            }

            _jetAnimation = gameObject.AddComponent<DispatcherTimer>();
            _jetAnimation.IsLooped = true;
            _jetAnimation.Interval = TimeSpan.FromMilliseconds(100);
            _jetAnimation.Tick += (sender, args) =>
            {
                CurrentJetSpriteIndex++;
                if(CurrentJetSpriteIndex > MaxJetSpriteIndex)
                {
                    _jetAnimation.Stop();
                    InitJet();
                    IsAnimationRun = false;

                    if(callback != null) callback();
                }
                else
                {
                    SetJet(CurrentJetSpriteIndex);
                }
            };

            _jetAnimation.Begin();
        }

        /// <summary>
        /// Also clears _fingerDown, so a finger held down when the jet ends must press again before
        /// dragging moves the gun.
        /// </summary>
        private void InitJet()
        {
            SetJet(1);
            Jet.gameObject.SetActive(false);
            IsAnimationRun = false;
            _dragBegan = false;
            _fingerDown = false;

            if (_jetAnimation != null)Destroy(_jetAnimation);
        }

        private void SetJet(int spriteIndex)
        {
            CurrentJetSpriteIndex = spriteIndex;
            // Sprite names are built as "Jet_" plus the index, so the atlas needs Jet_1 through
            // Jet_{MaxJetSpriteIndex}.
            Jet.spriteName = "Jet_" + spriteIndex;
        }
    }
}
