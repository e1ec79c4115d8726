/*
 * Game tile in the select-game strip. A tap opens its TargetPage, or the full-version promo when
 * the activity is locked, and the page can ask it to show a checkmark and a pulse animation. Start
 * decides locking once from IsFullVersion and EnableInLite; when locked it swaps the tile texture
 * for LockedIcon, and in either case it unloads the texture that goes unused. Taps that moved
 * farther than a screen-scaled threshold are ignored, so dragging the strip does not open a game.
 */
using System;
using System.Collections;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using UnityEngine;
using ApplicationBase = Assets.FenvilorLib.Unity3D.Application.ApplicationBase;

namespace Assets.Scripts.Pages.SelectGame
{
    public class GameButton : Assets.FenvilorLib.Unity3D.Strip.StripItem
    {
        public FenvilorLib.Unity3D.Pages.PageBase TargetPage;
        /// <summary>
        /// Null when no TargetPage is assigned; the page treats a null type as a highlight
        /// candidate.
        /// </summary>
        public Type TargetType { get { return (TargetPage == null) ? null : TargetPage.GetType(); } }
        public bool EnableInLite;
        public Texture LockedIcon;
        public GameObject Checkmark;
        public AudioClip ClickAudioClip;

        private Animator _checkmarkAnimator;
        private AudioSource _checkmarkSound;
        private Animator _animator;

        private void Awake()
        {
            _checkmarkAnimator = Checkmark.GetComponent<Animator>();
            _checkmarkSound = Checkmark.GetComponent<AudioSource>();
            _animator = GetComponent<Animator>();
        }

        void Start()
        {
            // Computed once; the click handler captures this local, so a later change to the
            // full-version state does not affect it.
            bool activityEnabled = (ApplicationBase.Current.IsFullVersion || EnableInLite);
            if (activityEnabled)
            {
                ResourcesWrapper.UnloadAsset(LockedIcon);
            }
            else
            {
                ResourcesWrapper.UnloadAsset(GetComponent<UITexture>().mainTexture);
                GetComponent<UITexture>().mainTexture = LockedIcon;
            }

            UIEventListener.Get(BoxCollider.gameObject).onClick += go =>
                                                                        {
                                                                            // Scales the click threshold by the current screen
                                                                            // width relative to the initial width. With
                                                                            // Screen.width 2048, InitScreenSize.x 1024 and
                                                                            // InitClickThreshold 40, the threshold is 40 × 2 ×
                                                                            // 0.25 = 20, so a touch that moved more than 20 is
                                                                            // not treated as a click.
                                                                            var dpiCoefficient =
                                                                                Screen.width /
                                                                                ((Application) ApplicationBase.Current).InitScreenSize.x;
                                                                            var clickThreshold =
                                                                                ((Application)ApplicationBase.Current).InitClickThreshold * dpiCoefficient * 0.25;

                                                                            if (UICamera.currentTouch.totalDelta.magnitude > clickThreshold)
                                                                                return;
                                                                            NGUITools.PlaySound(ClickAudioClip, 1f, 1f);
                                                                            if (activityEnabled)
                                                                            {
                                                                                ApplicationBase.NavigationController.NavitageTo(TargetPage);
                                                                            }
                                                                            else
                                                                            {
                                                                                ((Application)ApplicationBase.Current).ShowFullVersionPromo(
                                                                                        ApplicationBase.NavigationController.ActivPage());
                                                                            }
                                                                        };
        }

        /// <summary>
        /// Stops the pulse and resets both scales when the tile is disabled, so it reappears at
        /// normal size without pulsing.
        /// </summary>
        private void OnDisable()
        {
            StopPulsingAnimation();
            transform.localScale = Vector3.one;
            Checkmark.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// True while the checkmark object itself is inactive; the page uses this to animate only
        /// newly earned checkmarks.
        /// </summary>
        public bool CheckmarkWasInactive
        {
            get { return !Checkmark.gameObject.activeSelf; }
        }

        /// <summary>
        /// Returns a fixed 3.75 seconds for the page's scheduling; the coroutine itself waits 2
        /// seconds before it starts the zoom.
        /// </summary>
        public TimeSpan AnimateCheckmarkAndGetDuration()
        {
            StartCoroutine(AnimateZoomWithDelay());
            return TimeSpan.FromSeconds(3.75);
        }

        public void ShowCheckmark()
        {
            Checkmark.gameObject.SetActive(true);
            Checkmark.transform.localScale = Vector3.one;
        }

        public void HideCheckmark()
        {
            Checkmark.gameObject.SetActive(false);
        }

        /// <summary>
        /// Starts the checkmark at zero scale so the CheckmarkZoom clip grows it, with the sound
        /// delayed by half a second.
        /// </summary>
        private IEnumerator AnimateZoomWithDelay()
        {
            yield return new WaitForSeconds(2);
            Checkmark.gameObject.SetActive(true);
            Checkmark.gameObject.transform.localScale = Vector3.zero;
            _checkmarkAnimator.Play("CheckmarkZoom");
            _checkmarkSound.PlayDelayed(0.5f);
        }

        /// <summary>
        /// Pulsing is driven by enabling the Animator; StopPulsingAnimation disables it again.
        /// </summary>
        public void StartPulsingAnimation()
        {
            _animator.enabled = true;
        }

        private void StopPulsingAnimation()
        {
            _animator.enabled = false;
        }
    }
}
