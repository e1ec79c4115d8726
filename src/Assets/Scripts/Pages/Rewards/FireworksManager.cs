/*
 * Plays a full-screen fireworks overlay. PlayFireworks blocks touch reporters and back navigation
 * by Escape, turns on the overlay camera, starts emission on one particle system picked in turn,
 * and fades the background in. An 8-second timer then stops and clears the particles, fades the
 * background out and restores input. Pressing Escape during the show cancels it at once, and Awake
 * leaves everything hidden and idle.
 */
using System;
using System.Collections;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Input;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.Rewards
{
    public class FireworksManager : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private SpriteRenderer _background;

        [SerializeField]
        private UICamera _camera;
        /// <summary>
        /// Static, so the round-robin position carries across instances and visits; starting at -1
        /// makes the first show use index 0.
        /// </summary>
        private static int _fireworksIndex = -1;
        private int _fireworksCount;
        private bool _isPlaying;
        public ParticleSystem[] RealFireworks;
        public PointerManipulationReporter[] ReportersToDisable;
        private Storyboard _backgroundStoryboard;
        private DispatcherTimer _fireworksTimer;
        #endregion

        #region Event Handlers

        private void Awake()
        {
            _isPlaying = false;
            _fireworksCount = RealFireworks.Length;

            // Scales the background by the inverse of GraphicCoefficient.
            _background.transform.localScale = Vector3.one * (1.0f/GraphicCoefficient.GetCoefficient());
            _camera.enabled = false;
            ClearAllFireworks();
            StopAllFireworks();
            // The background starts fully transparent; only its alpha is animated afterwards.
            _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, 0);
        }

        private void Update()
        {
            // Cancels the show immediately, doing what the timer tick does: particles are cleared
            // and stopped, the timer is destroyed, input reporters are re-enabled and the
            // background fades out.
            if (Input.GetKeyDown(KeyCode.Escape) && _isPlaying)
            {
                ClearAllFireworks();
                StopAllFireworks();
                _fireworksTimer.Stop();
                Destroy(_fireworksTimer);
                _camera.enabled = _isPlaying = false;
                foreach (var reporter in ReportersToDisable)
                {
                    reporter.enabled = true;
                }
                BackgroundDisappear(null);
                // Back navigation by Escape is switched back on at the end of the frame, not
                // within the frame that is handling this Escape press.
                StartCoroutine(SetBackNavigationByEscEndOfFrame());
            }
        }

        private IEnumerator SetBackNavigationByEscEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            ApplicationBase.Current.BackNavigationByEscape = true;
        }
        #endregion

        #region Methods

        public void PlayFireworks(bool leaveActivity)
        {
            SetFlags(false);
            gameObject.SetActive(true);

            // Round-robin selection: with 3 systems, successive shows use 0, 1, 2, 0.
            _fireworksIndex++;
            if (_fireworksIndex >= _fireworksCount)
            {
                _fireworksIndex = 0;
            }
            RealFireworks[_fireworksIndex].enableEmission = true;

            // With leaveActivity, the app navigates back once the 0.75 s fade-in has completed.
            if (leaveActivity)
            {
                BackgroundAppear(() =>
                    {
                        ApplicationBase.NavigationController.GoBack();
                    });
            }
            else
            {
                BackgroundAppear(null);
            }
            // A new timer component is added on each call. Its tick ends the show after 8 s and
            // restores input only after the fade-out completes.
            _fireworksTimer = gameObject.AddComponent<DispatcherTimer>();
            _fireworksTimer.Interval = TimeSpan.FromSeconds(8);
            _fireworksTimer.Tick += (sender, args) =>
            {
                StopAllFireworks();
                ClearAllFireworks();
                BackgroundDisappear(() => SetFlags(true));
            };
            _fireworksTimer.Begin();
        }

        private void BackgroundAppear(Action onComplete)
        {
            BackgroundAlphaAnimate(0,1, onComplete);
        }

        private void BackgroundDisappear(Action onComplete)
        {
            BackgroundAlphaAnimate(1,0,onComplete);
        }

        /// <summary>
        /// Animates only the alpha, over 0.75 s. Any running fade is stopped first so that two
        /// fades do not both write the alpha, and onComplete runs when the new storyboard
        /// completes.
        /// </summary>
        private void BackgroundAlphaAnimate(float from, float to, Action onComplete)
        {
            var backgroundAlpha = new DoubleAnimation
                {
                    Duration = TimeSpan.FromSeconds(.75),
                    From = from,
                    To = to
                };
            backgroundAlpha.Tick += value =>
            {
                _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, (float)value);
            };

            if (_backgroundStoryboard != null)
            {
                _backgroundStoryboard.Stop();
            }
            _backgroundStoryboard = gameObject.AddComponent<Storyboard>();
            _backgroundStoryboard.Children.Add(backgroundAlpha);
            
            _backgroundStoryboard.Completed += (sender, args) =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                };

            _backgroundStoryboard.Begin();
        }

        private void StopAllFireworks()
        {
            foreach (var firework in RealFireworks)
            {
                firework.enableEmission = false;
            }
        }

        private void ClearAllFireworks()
        {
            foreach (var firework in RealFireworks)
            {
                firework.Clear(true);
            }
        }

        private void SetFlags(bool enableTouchesAndBack)
        {
            foreach (var reporter in ReportersToDisable)
            {
                reporter.enabled = enableTouchesAndBack;
            }
            // The playing state and the overlay camera are on exactly when touches and back
            // navigation by Escape are off.
            _isPlaying = _camera.enabled = !enableTouchesAndBack;
            ApplicationBase.Current.BackNavigationByEscape = enableTouchesAndBack;
        }
        #endregion
    }
}
