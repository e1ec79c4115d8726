/*
 * Raises a row of clapping hand sprites with an applause sound, holds them at the top for 2 s, and
 * lowers them again. Meanwhile a looping timer steps each sprite through frames Hand_1 to Hand_3.
 * UpHandsAnimation starts the chain: sprite animation, move up, down timer, move down, and finally
 * StopSpriteAnimation, which stops the sound and the frames. DownAndStopAnimation jumps straight
 * to the bottom. Each timer or storyboard field is destroyed before it is replaced, so one of each
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

#pragma warning disable 649

namespace Assets.Scripts.Pages.MakeWords
{
    public class Hands : MonoBehaviour
    {
        private const string ApplauseSoundName = "make_words/make_words_applause";
        public float BottomYPosition;
        public float TopYPosition;

        /// <summary>
        /// Each view gets its own frame index and step in the two parallel lists below, which are
        /// rebuilt at every start.
        /// </summary>
        public List<UISprite> Views;

        private Storyboard _moveAnimation;

        private DispatcherTimer _spritesAnimation;
        private DispatcherTimer _downTimer;

        private int _maxSpriteIndex = 3;
        private int _minSpriteIndex = 1;

        private List<int> _spritesAnimationStep = new List<int>();
        private List<int> _spritesAnimationIndex = new List<int>();

        public void DownAndStopAnimation()
        {
            // Instant reset: moves to the bottom and stops frames and sound without waiting for
            // any animation.
            var newPosition = transform.localPosition;
            newPosition.y = BottomYPosition;
            transform.localPosition = newPosition;
            
            StopSpriteAnimation();

            if (_moveAnimation != null)
            {
                Destroy(_moveAnimation);
            }
        }

        public void UpHandsAnimation()
        {
            StartSpriteAnimation();
            // The down timer starts only after the hands reach the top.
            MoveHandsAnimation(TopYPosition, () =>
            {
                StartDownTimer();
            });
        }

        private void StartDownTimer()
        {
            if (_downTimer != null)
            {
                Destroy(_downTimer);
            }
            _downTimer = gameObject.AddComponent<DispatcherTimer>();
            _downTimer.Interval = TimeSpan.FromSeconds(2);
            _downTimer.Tick += (sender, args) =>
            {
                DownHandsAnimation();
            };
            _downTimer.Begin();
        }

        public void DownHandsAnimation()
        {
            // Cancels a pending automatic lowering so that it can't start a second move.
            if (_downTimer != null)
            {
                Destroy(_downTimer);
            }
            MoveHandsAnimation(BottomYPosition, () =>
            {
                StopSpriteAnimation();
            });
        }

        private void MoveHandsAnimation(float yPosition, Action callback)
        {
            if (_moveAnimation != null)
            {
                Destroy(_moveAnimation);
            }

            _moveAnimation = gameObject.AddComponent<Storyboard>();

            var fromY = transform.localPosition.y;
            var xPosition = transform.localPosition.x;
            // Linear move lasting a fixed 1 s regardless of distance; x keeps the value it had at
            // the start.
            var moveAnimation = new DoubleAnimation()
            {
                Duration = TimeSpan.FromSeconds(1),
                From = fromY,
                To = yPosition,
            };
            moveAnimation.Tick += (y) =>
            {
                transform.localPosition = new Vector2(xPosition, (float)y);
            };

            _moveAnimation.Children.Add(moveAnimation);
            _moveAnimation.Completed += (sender, args) =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
            _moveAnimation.Begin();
        }

        #region Sprites Animation

        private void StopSpriteAnimation()
        {
            Application.AppMediaPlayer.StopSoundEffect(ApplauseSoundName);

            if (_spritesAnimation != null)
            {
                Destroy(_spritesAnimation);
            }
        }

        private void StartSpriteAnimation()
        {
            Application.AppMediaPlayer.PlaySoundEffect(ApplauseSoundName);

            var random = new System.Random();
            _spritesAnimationIndex.Clear();
            _spritesAnimationStep.Clear();
            for (int i = 0; i < Views.Count; i++)
            {
                // Random starting frame from 1 to 3 (Next excludes its upper bound, hence the +1)
                // and a random direction of -1 or 1, so the hands don't clap in sync.
                _spritesAnimationIndex.Add(random.Next(_minSpriteIndex, _maxSpriteIndex + 1));
                _spritesAnimationStep.Add(random.Next(0, 2) * 2 - 1);
            }

            if (_spritesAnimation != null)
            {
                Destroy(_spritesAnimation);
            }

            _spritesAnimation = gameObject.AddComponent<DispatcherTimer>();
            // Loops every 70 ms until StopSpriteAnimation destroys the timer.
            _spritesAnimation.IsLooped = true;
            _spritesAnimation.Interval = TimeSpan.FromMilliseconds(70);
            _spritesAnimation.Tick += (sender, args) =>
            {
                for (int i = 0; i < Views.Count; i++)
                {
                    var view = Views[i];
                    var index = _spritesAnimationIndex[i];
                    // Shows the current frame, then steps and bounces at the ends. From 3 with
                    // step +1 the index would be 4, so the step flips to -1 and the next frame is
                    // 2; frames run 1, 2, 3, 2, 1, 2 and so on.
                    view.spriteName = "Hand_" + index;

                    index += _spritesAnimationStep[i]; 
                    if (index> _maxSpriteIndex)
                    {
                        _spritesAnimationStep[i] = -1;
                        index = _maxSpriteIndex + _spritesAnimationStep[i];
                    }
                    if (index < _minSpriteIndex)
                    {
                        _spritesAnimationStep[i] = 1;
                        index = _minSpriteIndex + _spritesAnimationStep[i];
                    }
                    _spritesAnimationIndex[i] = index;
                }
            };
            _spritesAnimation.Begin();
        }

        #endregion
    }
}
