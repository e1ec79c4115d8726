using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.HandHint.Drag
{
    /// <summary> The hand presses at a point, drags (optionally carrying an object) to another and releases. </summary>
    public class DragHandHint : HandHintBase
    {
        /// <summary>
        /// Follows the hand's position on each move until the release; after that it stays where it
        /// was dropped.
        /// </summary>
        private Transform _dragged;
        private bool _stayAfterRelease;
        private bool _released;

        public Action Stopped { get; set; }

        public Action Unpressed { get; set; }

        /// <summary>
        /// pressFirst: the hand first rests pressed at from for a moment; hold: it waits at to before it
        /// releases; stayAfterRelease: it stays shown after the release until Stop.
        /// </summary>
        public void Init(Vector3 from, Vector3 to, TimeSpan duration, Transform dragged = null, bool pressFirst = false, TimeSpan hold = default(TimeSpan), bool stayAfterRelease = false)
        {
            From = from;
            To = to;
            Duration = duration;
            _dragged = dragged;
            // With pressFirst the hand holds pressed at from for a Lead of 0.3 before moving.
            Lead = pressFirst ? 0.3f : 0;
            Tail = (float)hold.TotalSeconds;
            _stayAfterRelease = stayAfterRelease;
        }

        public override void Play()
        {
            // Cleared on each replay so the dragged object follows the hand again.
            _released = false;
            base.Play();
        }

        protected override void OnMoved(float progress)
        {
            if (_dragged != null && !_released)
            {
                _dragged.position = transform.position;
            }
        }

        protected override void OnFinished()
        {
            _released = true;
            if (Unpressed != null)
            {
                Unpressed();
            }
            // With stayAfterRelease the hint stops animating but stays visible, and Stopped is
            // deferred until Stop.
            if (_stayAfterRelease)
            {
                IsAnimating = false;
            }
            else
            {
                Stop();
            }
        }

        public override void Stop()
        {
            // Stopped fires only for a hint that was running, or released and still shown. A Stop
            // on an idle hint raises nothing.
            var wasAnimating = IsAnimating || _released && gameObject.activeSelf;
            base.Stop();
            if (wasAnimating && Stopped != null)
            {
                Stopped();
            }
        }
    }
}
