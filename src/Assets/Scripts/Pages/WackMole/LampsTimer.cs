/*
 * Countdown shown with lamps. Init lights every lamp; StartTimer then switches off the lit lamp
 * with the lowest Index once per second. When the last lit lamp goes off, it stops and calls
 * onFinish. With five lamps, onFinish runs on the fifth tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
    public class LampsTimer : MonoBehaviour
    {
        public List<Lamp> Lamps = new List<Lamp>();

        private DispatcherTimer _timer;

        public void Init()
        {
            StopTimer();
            foreach (var lamp in Lamps)
            {
                lamp.On();
            }
        }

        public void StartTimer(Action onFinish)
        {
            // Destroys any earlier timer component so only one counts down.
            StopTimer();
            _timer = gameObject.AddComponent<DispatcherTimer>();
            _timer.IsLooped = true;
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += (sender, args) =>
                {
                    var lightedLamps = Lamps.Where(l => l.IsOn).ToList();
                    var lampToOff = lightedLamps.OrderBy(l => l.Index).FirstOrDefault();
                    lampToOff.Off();
                    // lightedLamps was counted before the Off call, so a count of 1 means the lamp
                    // just switched off was the last.
                    if (lightedLamps.Count == 1)
                    {
                        _timer.Stop();
                        if (onFinish != null)
                            onFinish();
                    }
                };
            _timer.Begin();
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                Destroy(_timer);
            }
        }
    }
}
