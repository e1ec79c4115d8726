/*
 * Runs a timed bottle: it passes fill-animation parameters to the colored layout's material and
 * raises OnTimeFinished through a one-shot DispatcherTimer after DurationSec. Awake caches the
 * material, so it must run before any other method here. StartTimer restarts the animation and the
 * timer together; StopTimerAndAnimation halts both.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.PopLetterBubbles
{
    public class Bottle : MonoBehaviour
    {
        public UITexture ColoredLayout;
        public UITexture Water;
        public Color Color;
        public float DurationSec;
        public Action OnTimeFinished;
        public List<Color32> Colors = new List<Color32>
        {
            new Color32(255, 255, 255, 255),
            new Color32(0, 044, 255, 255),
            new Color32(036, 255, 001, 255),
            new Color32(221, 097, 255, 255),
            new Color32(225, 139, 044, 255),
            new Color32(225, 225, 001, 255),
            new Color32(255, 000, 000, 255)
        };                                             //White	Blue	Green	Pink	Orange	Yellow	Red

        private Material _material;
        private DispatcherTimer _totalTimer;

        private void Awake()
        {
            // The material is fetched once, and every later SetFloat call changes this instance.
            _material = ColoredLayout.material;
            _material.SetFloat("_TexShift", 0);
            _material.SetFloat("_TexSpeed", 0);
        }

        public void SetColor(Color color)
        {
            Color = color;
            ColoredLayout.color = color;
        }

        public void SetFullBottle()
        {
            _material.SetFloat("_TexShift", 0);
            _material.SetFloat("_StartTime", 0.0f);
        }

        public void StartTimer()
        {
            _material.SetFloat("_TexShift", 0);
            _material.SetFloat("_StartTime", Time.time);
            // The rate is 0.8 / DurationSec, so the shift reaches 0.8 after DurationSec seconds.
            // For example, 10 s gives 0.08 per second. StopTimerAndAnimation sets the same 0.8 end
            // value.
            _material.SetFloat("_TexSpeed", 0.8f / DurationSec);

            if (_totalTimer != null)
            {
                // The previous timer component is destroyed before a new one is added, so a
                // restart does not leave an older timer firing OnTimeFinished as well.
                Destroy(_totalTimer);
            }

            _totalTimer = gameObject.AddComponent<DispatcherTimer>();
            _totalTimer.Interval = TimeSpan.FromSeconds(DurationSec);
            _totalTimer.IsLooped = false;
            _totalTimer.Tick += (sender, args) =>
            {
                if (OnTimeFinished != null)
                {
                    OnTimeFinished();
                }
            };
            _totalTimer.Begin();
        }

        public void StopTimerAndAnimation()
        {
            // The shift is set to its end value and the speed to zero, which freezes the animation
            // at the finish point. The timer is only stopped; the component stays attached until
            // the next StartTimer replaces it.
            _material.SetFloat("_TexShift", 0.8f);
            _material.SetFloat("_TexSpeed", 0);

            if (_totalTimer != null)
            {
                _totalTimer.Stop();
            }
        }
    }
}
