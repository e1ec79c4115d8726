/*
 * Repeats a hint on one DispatcherTimer. After the first interval, each tick runs the action,
 * which returns its own length, and then waits that length plus the regular interval. This
 * continues until the action has run maxRepeatCount times, and the next tick stops the timer.
 */
using System;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts
{
    public class RepeatHint
    {
        private DispatcherTimer _dt;
        private TimeSpan _firstInterval;
        private TimeSpan _regularInterval;
        private Func<TimeSpan> _actionWithLength;
        private readonly int _maxRepeatCount;
        private int _currentRepeatCount;

        public RepeatHint(GameObject parentGo, TimeSpan firstInterval, TimeSpan regularInterval, int maxRepeatCount, Func<TimeSpan> actionWithLength)
        {
            _firstInterval = firstInterval;
            _regularInterval = regularInterval;
            _maxRepeatCount = maxRepeatCount;
            _actionWithLength = actionWithLength;

            _dt = parentGo.AddComponent<DispatcherTimer>();
            _dt.Interval = firstInterval;
            _dt.DestroyOnDisable = false;
            _dt.StopOnDisable = true;
            _dt.Tick += (sender, args) =>
                {
                    ++_currentRepeatCount;
                    // Example with first 3 s, regular 5 s, action length 1 s and max 2: the action
                    // runs at 3 s and again at 9 s, and the tick at 15 s (count 3) stops the
                    // timer.
                    if (_currentRepeatCount <= _maxRepeatCount)
                    {
                        _dt.Interval = _regularInterval + _actionWithLength();
                        _dt.Stop();
                        _dt.Begin();
                        _dt.IsLooped = true;
                    }
                    else
                    {
                        _dt.Stop();
                        _dt.IsLooped = false;
                    }
                };
        }

        public void Start()
        {
            StartWithFirstInterval(_firstInterval);
        }

        public void StartWithFirstInterval(TimeSpan firstInterval)
        {
            _dt.Interval = firstInterval;

            // Resetting the count gives a restarted hint the full number of repeats again.
            _currentRepeatCount = 0;

            _dt.Begin();
        }

        public void Stop()
        {
            _dt.Stop();
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(_dt);
        }
    }
}
