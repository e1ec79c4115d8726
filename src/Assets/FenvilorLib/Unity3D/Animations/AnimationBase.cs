/*
 * Animates one value over time. The storyboard calls Start to reset the clock, then calls Advance
 * each frame with the elapsed seconds. Advance turns the clock into a progress from 0 to 1,
 * mirrored on the way back when AutoReverse is set. It passes that progress through the optional
 * easing function and then to the subclass's Interpolate, and the result goes out through the Tick
 * event. The four subclasses blend From toward To linearly, for a float and for each vector size.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations.EasingFunction;

namespace Assets.FenvilorLib.Unity3D.Animations
{
    public delegate void AnimationTickEventHandler(object value);

    /// <summary> One value animated From-To over Duration, after -BeginTime, run by a Storyboard. </summary>
    public abstract class AnimationBase
    {
        private double _clock;

        public event AnimationTickEventHandler Tick;

        public TimeSpan Duration { get; set; }

        public TimeSpan BeginTime { get; set; }

        public bool AutoReverse { get; set; }

        public EasingFunctionBase EasingFunction { get; set; }

        internal bool IsFinished { get; private set; }

        internal void Start()
        {
            // The clock starts at BeginTime, so a negative BeginTime delays the first tick: with
            // -0.5 s, Advance stays silent until half a second has passed.
            _clock = BeginTime.TotalSeconds;
            IsFinished = false;
        }

        internal void Advance(double seconds)
        {
            _clock += seconds;
            // Nothing is reported before the start or after finishing, so the last tick is the one
            // that crosses the end.
            if (_clock < 0 || IsFinished)
            {
                return;
            }
            var duration = Duration.TotalSeconds;
            var total = AutoReverse ? 2 * duration : duration;
            var time = Math.Min(_clock, total);
            // Example: Duration 2 s, AutoReverse, clock 3 s: total is 4 and time is 3, past the
            // duration, so progress is (4-3)/2 = 0.5 on the way back. A zero duration jumps to the
            // end value, or to the start value when reversing.
            var progress = duration <= 0 ? (AutoReverse ? 0 : 1) : (time <= duration ? time / duration : (total - time) / duration);
            // The flag is set after progress is clamped, so the finishing frame still ticks with
            // the exact end progress.
            IsFinished = _clock >= total;
            if (EasingFunction != null)
            {
                progress = EasingFunction.Ease(progress);
            }
            if (Tick != null)
            {
                Tick(Interpolate((float)progress));
            }
        }

        /// <summary>
        /// Progress can leave 0..1 after easing (BackEase dips below 0), and the linear subclasses
        /// extrapolate it rather than clamp.
        /// </summary>
        protected abstract object Interpolate(float progress);
    }

    public class DoubleAnimation : AnimationBase
    {
        public float From { get; set; }

        public float To { get; set; }

        protected override object Interpolate(float progress)
        {
            return From + (To - From) * progress;
        }
    }

    public class Vector2Animation : AnimationBase
    {
        public UnityEngine.Vector2 From { get; set; }

        public UnityEngine.Vector2 To { get; set; }

        protected override object Interpolate(float progress)
        {
            return From + (To - From) * progress;
        }
    }

    public class Vector3Animation : AnimationBase
    {
        public UnityEngine.Vector3 From { get; set; }

        public UnityEngine.Vector3 To { get; set; }

        protected override object Interpolate(float progress)
        {
            return From + (To - From) * progress;
        }
    }

    public class Vector4Animation : AnimationBase
    {
        public UnityEngine.Vector4 From { get; set; }

        public UnityEngine.Vector4 To { get; set; }

        protected override object Interpolate(float progress)
        {
            return From + (To - From) * progress;
        }
    }
}
