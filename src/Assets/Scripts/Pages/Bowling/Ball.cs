/*
 * Animates one bowling ball from its start to a BallTargetPosition. A Storyboard moves and shrinks
 * the ball, then drops it 120 units below the target. Meanwhile a looping DispatcherTimer steps
 * the Design sprite through numbered frames. The four sprite layers get stacked depths from
 * SetDepth: during the drop the ball goes to depth -10, and it returns to Depth when the move
 * completes or SetColor is called. ToStart cancels both animations and restores position, scale
 * and frame. IsAnimated is true from AnimateTo until the Storyboard completes.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.Bowling
{
    public class Ball : MonoBehaviour
    {
        public GameObject RootLayout;
        public UISprite ColoredLayout;
        public UISprite Shadow;
        public UISprite Design;
        public UISprite Lightning;

        public Color32 Color;

        /// <summary>
        /// Scale reached at the end of the move; the move starts at scale 1.
        /// </summary>
        public float ScaleCoeff;

        private Storyboard _moveAnimation;
        private DispatcherTimer _spriteAnimation;

        public bool IsAnimated;

        public Vector2 StartPosition;

        public int Depth = 1;
        
        /// <summary>
        /// Milliseconds each Design frame is shown.
        /// </summary>
        public float SpriteAnimationFrameDuration = 200f;

        /// <summary>
        /// Lets the drop's first tick do the depth change and the catch sound only once per throw.
        /// </summary>
        private bool _isUnderground;

        /// <summary>
        /// Frames cycle from MinFrameIndex to MaxFrameIndex and back. The sprite name is Design_
        /// followed by this number.
        /// </summary>
        public int CurrentFrameIndex = 1;

        public int MaxFrameIndex = 8;
        public int MinFrameIndex = 1;

        public void ToStart()
        {
            CancelAllAnimations();

            transform.localPosition = StartPosition;
            transform.localScale = Vector2.one;

            CurrentFrameIndex = 1;
            RefreshDesign();

            _isUnderground = false;
            IsAnimated = false;
        }


        private void CancelAllAnimations()
        {
            if (this._moveAnimation != null)
            {
                Destroy(_moveAnimation);
            }

            if (this._spriteAnimation != null)
            {
                Destroy(_spriteAnimation);
            }
        }

        public void SetColor(Color32 color)
        {
            ColoredLayout.color = color;
            Color = color;

            _isUnderground = false;
            SetDepth(Depth);
        }

        public void AnimateTo(BallTargetPosition target, float timeFactor, Action callback)
        {
            // design target angle
            var designTransform = Design.transform;
            var eulerAngles = designTransform.localEulerAngles;
            // Only the Design sprite is rotated, to the target's BallAngle, before the move
            // starts.
            eulerAngles.z = target.BallAngle;
            designTransform.localEulerAngles = eulerAngles;

            if (this._moveAnimation != null)
            {
                Destroy(this._moveAnimation);
            }

            // move

            this._moveAnimation = gameObject.AddComponent<Storyboard>();
            Transform ballTransform = RootLayout.transform;

            // The duration is 3 s scaled by timeFactor, clamped to 1.5–3.5 s. A timeFactor of 0.4
            // gives 1.2 s, raised to 1.5 s; 1.0 gives 3 s; 1.5 gives 4.5 s, cut to 3.5 s.
            TimeSpan duration = TimeSpan.FromSeconds(3 * timeFactor);
            TimeSpan minDuration = TimeSpan.FromSeconds(1.5);
            TimeSpan maxDuration = TimeSpan.FromSeconds(3.5);
            if (duration < minDuration)
            {
                duration = minDuration;
            }
            else if (duration > maxDuration)
            {
                duration = maxDuration;
            }

            Debug.Log("duration = " + duration.TotalSeconds);

            var positionAnimation = new Vector2Animation
            {
                From = ballTransform.localPosition,
                To = target.transform.localPosition,
                Duration = duration,
                EasingFunction = new Assets.FenvilorLib.Unity3D.Animations.EasingFunction.QuadraticEase { EasingMode = FenvilorLib.Unity3D.Animations.EasingFunction.EasingMode.EaseOut }
            };

            // The ball moves on RootLayout's transform, while the angle above was set on Design
            // only.
            positionAnimation.Tick += position => ballTransform.localPosition = (Vector2)position;

            var scaleAnimation = new DoubleAnimation
                {
                    From = 1,
                    To = ScaleCoeff,
                    Duration = duration,
                    EasingFunction= new Assets.FenvilorLib.Unity3D.Animations.EasingFunction.QuadraticEase { EasingMode = FenvilorLib.Unity3D.Animations.EasingFunction.EasingMode.EaseOut }
                };

            scaleAnimation.Tick += scale => ballTransform.localScale = Vector2.one * (float)scale;
            
            // Drops the ball 120 units below the target over 500 ms. Its BeginTime is the negative
            // of the move duration.
            var undergroundAnimation = new DoubleAnimation
            {
                From = target.transform.localPosition.y,
                To = target.transform.localPosition.y - 120,
                Duration = TimeSpan.FromMilliseconds(500),
                BeginTime = -duration
            };

            undergroundAnimation.Tick += y => 
                {
                    // On the first tick only, the ball is sent to depth -10 and the catch sound
                    // plays.
                    if (!_isUnderground)
                    {
                        _isUnderground = true;

                        SetDepth(-10);

                        Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_ball_catch", false);
                    }

                    Vector3 position = ballTransform.localPosition;
                    position.y = (float)y;
                    ballTransform.localPosition = position;
                };

            this._moveAnimation.Children.Add(scaleAnimation);
            this._moveAnimation.Children.Add(positionAnimation);
            this._moveAnimation.Children.Add(undergroundAnimation);

            // callback runs while IsAnimated is still true. IsAnimated is cleared and the depth
            // restored only after callback returns.
            this._moveAnimation.Completed += (sender, args) =>
                {
                    if (_spriteAnimation != null)
                    {
                        _spriteAnimation.Stop();
                    }

                    if (callback != null)
                    {
                        callback();
                    }

                    this.IsAnimated = false;

                    SetDepth(Depth);
                };

            if (this._spriteAnimation != null)
            {
                Destroy(this._spriteAnimation);
            }

            // A new looping timer replaces any previous one, and the Completed handler above stops
            // it.
            this._spriteAnimation = gameObject.AddComponent<DispatcherTimer>();
            this._spriteAnimation.Interval = TimeSpan.FromMilliseconds(this.SpriteAnimationFrameDuration);
            this._spriteAnimation.IsLooped = true;
            this._spriteAnimation.Tick += (sender, args) =>
            {
                CurrentFrameIndex++;
                // With the defaults, frame 8 is followed by frame 1.
                if (CurrentFrameIndex > MaxFrameIndex)
                {
                    CurrentFrameIndex = MinFrameIndex;
                }

                RefreshDesign();
            };

            this._moveAnimation.Begin();
            this._spriteAnimation.Begin();

            IsAnimated = true;

            Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_ball_rolling", false);
        }

        /// <summary>
        /// Layers stack above the given depth in this order: Shadow at depth+1, ColoredLayout at
        /// +2, Design at +3, Lightning at +4. A Depth of 1 gives 2, 3, 4 and 5.
        /// </summary>
        private void SetDepth(int depth)
        {
            Shadow.depth = depth + 1;
            Shadow.CreatePanel();

            ColoredLayout.depth = depth + 2;
            ColoredLayout.CreatePanel();

            Design.depth = depth + 3;
            Design.CreatePanel();

            Lightning.depth = depth + 4;
            Lightning.CreatePanel();
        }

        private void RefreshDesign()
        {
            Design.spriteName = "Design_" + CurrentFrameIndex;
        }

        /// <summary>
        /// Half the screen-space vertical distance between ColoredLayout's first two world corners,
        /// measured through the UI camera.
        /// </summary>
        public float RadiusInScreenCoords
        {
            get
            {
                return Math.Abs(UICamera.mainCamera.WorldToScreenPoint(ColoredLayout.worldCorners[0]).y -
                                UICamera.mainCamera.WorldToScreenPoint(ColoredLayout.worldCorners[1]).y) * 0.5f;
            }
        }
    }
}
