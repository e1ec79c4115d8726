/*
 * Shapes animation progress. Each subclass supplies only an ease-in curve f(t) over 0..1, and Ease
 * derives the other modes from it by mirroring and halving, so one curve serves every mode.
 */
using System;

namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction
{
    /// <summary> An ease f(t) applied according to EasingMode. </summary>
    public abstract class EasingFunctionBase
    {
        public EasingMode EasingMode { get; set; }

        protected abstract double EaseInCore(double t);

        public double Ease(double t)
        {
            switch (EasingMode)
            {
                case EasingMode.EaseIn:
                    return EaseInCore(t);
                case EasingMode.EaseOut:
                    // Ease-out mirrors the curve; for QuadraticEase, t = 0.25 gives 1 - 0.75² =
                    // 0.4375.
                    return 1 - EaseInCore(1 - t);
                case EasingMode.EaseInOut:
                    // Runs the curve at double speed on each half at half height; quadratic t =
                    // 0.25 gives 0.5²/2 = 0.125, and the halves meet at 0.5.
                    return t < 0.5 ? EaseInCore(2 * t) / 2 : 1 - EaseInCore(2 - 2 * t) / 2;
                default:
                    // Any other mode runs ease-out first, then ease-in; quadratic t = 0.25 gives
                    // (1 - 0.5²)/2 = 0.375.
                    return t < 0.5 ? (1 - EaseInCore(1 - 2 * t)) / 2 : 0.5 + EaseInCore(2 * t - 1) / 2;
            }
        }
    }

    public class BackEase : EasingFunctionBase
    {
        private const double Amplitude = 1.70158;

        protected override double EaseInCore(double t)
        {
            // Dips below zero before rising: t = 0.2 gives 0.04·(2.70158·0.2 − 1.70158) ≈ −0.046.
            return t * t * ((Amplitude + 1) * t - Amplitude);
        }
    }

    public class BounceEase : EasingFunctionBase
    {
        protected override double EaseInCore(double t)
        {
            // Evaluates a piecewise bounce at u = 1 - t and returns 1 minus it, which puts the
            // bounces at the start. t = 1 gives u = 0 and returns 1; t = 0 reaches the last branch
            // and returns 0.
            var u = 1 - t;
            double result;
            if (u < 1 / 2.75)
            {
                result = 7.5625 * u * u;
            }
            else if (u < 2 / 2.75)
            {
                u -= 1.5 / 2.75;
                result = 7.5625 * u * u + 0.75;
            }
            else if (u < 2.5 / 2.75)
            {
                u -= 2.25 / 2.75;
                result = 7.5625 * u * u + 0.9375;
            }
            else
            {
                u -= 2.625 / 2.75;
                result = 7.5625 * u * u + 0.984375;
            }
            return 1 - result;
        }
    }

    public class QuadraticEase : EasingFunctionBase
    {
        protected override double EaseInCore(double t)
        {
            return t * t;
        }
    }
}
