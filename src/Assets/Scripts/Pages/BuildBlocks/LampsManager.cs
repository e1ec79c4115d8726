/*
 * Shows progress lamps: lamps up to the last unlocked letter are switched on, and the ones that
 * just went from off to on blink before the callback runs. The lamp's sprite name is both its
 * display and the record of its state between calls. A DispatcherTimer component drives the
 * blinking, and starting a new blink destroys the previous timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.BuildBlocks {
    public class LampsManager : MonoBehaviour {
        public List<UISprite> Lamps;
        private DispatcherTimer _lampAnimation;

        public void OnLamps(bool showAnimation, Action callback) {
            var lampsToAnimate = new List<UISprite>();
            for (var i = 0; i < Lamps.Count; i++) {
                var lamp = Lamps[i];
                // Lamp i is on when i < LastUnlockedLetter; with the value 3, lamps 0, 1 and 2 are
                // lit.
                var stateOn = i <= Application.AppOptions.BuildBlocks_LastUnlockedLetter - 1;
                var lampState = IsLampOn(lamp);
                OffOnLamp(lamp, stateOn);

                // Only lamps lit by this call are collected, so lamps already on stay steady.
                if (!lampState && stateOn) {
                    lampsToAnimate.Add(lamp);
                }
            }

            if (showAnimation) {
                AnimateLamps(lampsToAnimate, callback);
            } else if (callback != null) {
                callback();
            }
        }

        private bool IsLampOn(UISprite lamp) {
            return lamp.spriteName == "lamp_on";
        }

        private void OffOnLamp(UISprite lamp, bool setState) {
            lamp.spriteName = setState ? "lamp_on" : "lamp_off";
        }

        private void AnimateLamps(List<UISprite> lamps, Action callback) {
            if (!lamps.Any()) {
                if (callback != null)
                    callback();
                return;
            }

            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_lightbulb3", false);
            const int countBlink = 3;
            var blinkIndex = 0;
            var lampsState = true;
            if (_lampAnimation != null)
                Destroy(_lampAnimation);
            _lampAnimation = gameObject.AddComponent<DispatcherTimer>();
            // 500 / 3 gives a toggle about every 166.7 ms.
            _lampAnimation.Interval = TimeSpan.FromMilliseconds(500f / countBlink);
            _lampAnimation.IsLooped = true;
            // Trace: lamps start on; ticks 1 to 6 toggle them off, on, off, on, off, on; on tick
            // 7, blinkIndex 7 > 6, so all are forced on, the timer is destroyed and the callback
            // runs: three blinks in about 1.17 s.
            _lampAnimation.Tick += delegate {
                blinkIndex++;
                lampsState = !lampsState;

                if (blinkIndex > countBlink*2) {
                    foreach (var lamp in lamps) {
                        OffOnLamp(lamp, true);
                    }
                    Destroy(_lampAnimation);
                    if (callback != null)
                        callback();
                } else {
                    foreach (var lamp in lamps) {
                        OffOnLamp(lamp, lampsState);
                    }
                }
            };
            _lampAnimation.Begin();
            // Shows the lit starting state at once, since the first tick only comes after one
            // interval.
            foreach (var lamp in lamps) {
                OffOnLamp(lamp, lampsState);
            }
        }
    }
}
