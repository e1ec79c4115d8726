/*
 * Slides a curtain vertically between a closed and an opened local Y position, either instantly
 * through Close or animated with a sound through CloseAnimation and OpenAnimation. Only one
 * Storyboard runs at a time, and _isClosed holds the state that IsClosed reports.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

#pragma warning disable 649

namespace Assets.Scripts.Pages.MakeWords
{
    public class Curtan : MonoBehaviour
    {
        public float ClosedYPosition;
        public float OpenedYPosition;
        public int Speed = 3;

        private bool _isClosed;

        private Storyboard _upDownAnimation;

        public bool IsClosed()
        {
            return _isClosed;
        }

        /// <summary>
        /// Snaps to the closed position and cancels any running open or close animation.
        /// </summary>
        public void Close()
        {
            var newPosition = transform.localPosition;
            newPosition.y = ClosedYPosition;
            transform.localPosition = newPosition;
            _isClosed = true;

            if (_upDownAnimation != null)
            {
                Destroy(_upDownAnimation);
            }
        }

        public void CloseAnimation(Action callback)
        {
            // Skipped when already closed, so the closing sound doesn't play again.
            if (IsClosed()) return;

            Animate(ClosedYPosition, callback, true);
            Application.AppMediaPlayer.PlaySoundEffect("make_words/make_words_curtain_lower_CORRECTED2");
        }

        public void OpenAnimation(Action callback)
        {
            // The curtain is marked open when the animation starts, while closing is marked only
            // on completion.
            _isClosed = false;
            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_curtain_raise_CORRECTED2");
            Animate(OpenedYPosition, callback, false);
        }

        private void Animate(float targetY, Action callback, bool isClosed)
        {
            if (_upDownAnimation != null)
            {
                Destroy(_upDownAnimation);
            }

            _upDownAnimation = gameObject.AddComponent<Storyboard>();

            var xPosition = transform.localPosition.x;
            var startY = transform.localPosition.y;
            var moveAnimation = new DoubleAnimation()
            {
                From = startY,
                To = targetY,
                Duration = TimeSpan.FromMilliseconds(Speed * Mathf.Abs(targetY - startY))
            };
            moveAnimation.Tick += (y) =>
            {
                transform.localPosition = new Vector2(xPosition, (float)y);
            };

            _upDownAnimation.Children.Add(moveAnimation);
            _upDownAnimation.Completed += (sender, args) =>
            {
                _isClosed = isClosed;
                if (callback != null)
                {
                    callback();
                }
            };
            _upDownAnimation.Begin();
        }
    }
}
