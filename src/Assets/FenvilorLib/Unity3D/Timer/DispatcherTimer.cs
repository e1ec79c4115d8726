/*
 * Frame-driven timer: Begin zeroes the elapsed time and arms it, and Update adds scaled deltaTime
 * from the next frame on. Once Interval is reached it raises Tick, then stops unless IsLooped.
 * Disabling the component destroys it if DestroyOnDisable is set, otherwise stops it if
 * StopOnDisable is set, which the constructor turns on.
 */
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Timer
{
    /// <summary> Raises Tick after each Interval of scaled time, once or looped. </summary>
    public class DispatcherTimer : MonoBehaviour
    {
        private double _elapsed;
        private int _beganFrame;

        public DispatcherTimer()
        {
            StopOnDisable = true;
        }

        public event EventHandler Tick;

        public TimeSpan Interval { get; set; }

        public bool IsLooped { get; set; }

        public bool IsEnabled { get; private set; }

        public bool StopOnDisable { get; set; }

        public bool DestroyOnDisable { get; set; }

        public void Begin()
        {
            _elapsed = 0;
            _beganFrame = UnityEngine.Time.frameCount;
            IsEnabled = true;
        }

        public void Stop()
        {
            IsEnabled = false;
        }

        private void Update()
        {
            // Skipping the frame in which Begin ran keeps that frame's deltaTime, which passed
            // before the start, out of the count.
            if (!IsEnabled || _beganFrame == UnityEngine.Time.frameCount)
            {
                return;
            }
            _elapsed += UnityEngine.Time.deltaTime;
            if (_elapsed < Interval.TotalSeconds)
            {
                return;
            }
            // The count is reset rather than reduced, so overshoot is dropped: a 1 s interval with
            // 0.3 s frames ticks every 1.2 s.
            _elapsed = 0;
            IsEnabled = IsLooped;
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }

        private void OnDisable()
        {
            if (DestroyOnDisable)
            {
                Destroy(this);
            }
            else if (StopOnDisable)
            {
                Stop();
            }
        }
    }
}
