/*
 * Moves a hint object along a straight line from its own Update. Play resets the timer, shows the
 * object and places it at From. Each frame, after a Lead wait, the position is interpolated over
 * Duration, and the object then holds at To for Tail seconds. At the end it restarts if Loop is
 * set; otherwise OnFinished hides it through Stop. Subclasses set From, To and the timings before
 * calling the base Play.
 */
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.HandHint
{
    /// <summary> A hand shown on Play that moves From-To over Duration, then stays for Tail seconds and hides. </summary>
    public abstract class HandHintBase : MonoBehaviour
    {
        protected Vector3 From;
        protected Vector3 To;
        protected TimeSpan Duration = TimeSpan.FromSeconds(1);
        protected float Lead;
        protected float Tail = 1;
        protected bool Loop;
        private float _time;

        public bool IsAnimating { get; protected set; }

        public virtual void Play()
        {
            _time = 0;
            IsAnimating = true;
            gameObject.SetActive(true);
            transform.position = From;
        }

        public virtual void Stop()
        {
            IsAnimating = false;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            if (!IsAnimating)
            {
                return;
            }
            _time += UnityEngine.Time.deltaTime;
            var duration = (float)Duration.TotalSeconds;
            // Example: Lead 0.5, Duration 1 and _time 1 give progress 0.5. Clamping holds From
            // during the lead and To during the tail, and a zero duration puts the object at To at
            // once.
            var progress = duration <= 0 ? 1 : Mathf.Clamp((_time - Lead) / duration, 0, 1);
            transform.position = From + (To - From) * progress;
            OnMoved(progress);
            if (_time < Lead + duration + Tail)
            {
                return;
            }
            if (Loop)
            {
                // Only the timer resets, so the next frame snaps back to From.
                _time = 0;
            }
            else
            {
                OnFinished();
            }
        }

        protected virtual void OnMoved(float progress)
        {
        }

        protected virtual void OnFinished()
        {
            Stop();
        }
    }
}
