/*
 * Moves a Progress object linearly along its local y from MinYPosition to MaxYPosition over
 * TimeForRound seconds, using a Storyboard component, and calls an optional callback when the
 * animation completes.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.IdentifyVowel
{
    public class Timer : MonoBehaviour
    {
        public GameObject Progress;
        public float MinYPosition = -270;
        public float MaxYPosition = 270;
        private Storyboard _timerAnimation;
        public int TimeForRound = 120;

        /// <summary>
        /// Puts the progress back at the bottom and removes any running animation without calling
        /// its finish callback.
        /// </summary>
        public void Init()
        {
            var position = Progress.transform.localPosition;
            position.y = MinYPosition;
            Progress.transform.localPosition = position;

            if(_timerAnimation != null)
            {
                Destroy(_timerAnimation);
            }
        }

        /// <summary>
        /// Each start replaces the previous Storyboard component, so only one round animation
        /// exists at a time.
        /// </summary>
        public void StarTimer(Action onFinish)
        {
            if (_timerAnimation != null)
            {
                Destroy(_timerAnimation);
            }

            _timerAnimation = gameObject.AddComponent<Storyboard>();

            var t = Progress.transform;
            // The x value is captured once, so each tick writes this start x back and overrides
            // any other horizontal change.
            var x = t.localPosition.x;

            var from = MinYPosition;

            var anim = new DoubleAnimation
            {
                From = from,
                To = MaxYPosition,
                Duration = TimeSpan.FromSeconds(TimeForRound)
            };
            anim.Tick += y => t.localPosition = new Vector2(x, (float)y);

            _timerAnimation.Children.Add(anim);
            _timerAnimation.Completed += (sender, args) =>
            {
                if(onFinish != null)
                {
                    onFinish();
                }
            };

            _timerAnimation.Begin();
        }

        public void StopTimer()
        {
            if (_timerAnimation != null) _timerAnimation.Stop();
        }
    }
}
