/*
 * Select-game page that shows either the platform-choice overlay or the strip of game tiles,
 * depending on RewardsDataManager.Instance.NeedChoosePlatform. With the strip, checkmarks are set
 * for activities with installed decorations. After a delay the strip scrolls to the tile to
 * highlight, and that tile starts pulsing; strip input stays disabled from the checkmark pass
 * until the pulse begins. When the overlay is shown, its intro voice waits in Update until
 * navigation has completed and no popup is showing. Hiding the overlay brings the strip back and
 * runs the same checkmark and highlight sequence without the wait.
 */
using System;
using System.Collections;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Popup;
using Assets.FenvilorLib.Unity3D.Strip;
using Assets.Scripts.Pages.Rewards.SelectPlatformMenu;
using Assets.Scripts.Pages.SelectGame;
using UnityEngine;
using ApplicationBase = Assets.FenvilorLib.Unity3D.Application.ApplicationBase;

namespace Assets.Scripts.Pages
{
    public class SelectGamePage : FenvilorLib.Unity3D.Pages.PageBase
    {
        public StripManager StripGamesButtons;
        public SelectPlatformMenu SelectPlatformMenu;
        public Scaler Background;
        private Storyboard _scrollStoryboard;

        private bool _triedToShowPopup;
        private bool _needVoiceFloatMenu;

        protected override void Start()
        {
            base.Start();

            Background.Scale();

            // Drag scaling follows the background's horizontal scale, set by Scale just above.
            StripGamesButtons.ScaleCoeffForDrag = Background.transform.localScale.x;
            StripGamesButtons.Redraw();

            // Fires when the overlay starts fading, so the strip appears and begins its sequence
            // during the fade. The demo checkmark id is cleared after the sequence has read it.
            SelectPlatformMenu.StartHide += () =>
                                                {
                                                    StripGamesButtons.gameObject.SetActive(true);
                                                    ShowCheckmarksAndHighlightButton(false);
                                                    RewardsDataManager.Instance.DemoCheckmarkId = null;
                                                };
        }

        private void ShowStripMenu()
        {
            StripGamesButtons.gameObject.SetActive(true);
            SelectPlatformMenu.Hide();
        }

        private void ShowCheckmarksAndHighlightButton(bool wait = true)
        {
            var delay = ShowCheckmarksAndGetDuration(wait);
            StartCoroutine(HighlightButtonMenu(delay));
        }

        private TimeSpan ShowCheckmarksAndGetDuration(bool wait)
        {
            // Newly installed activities get the zoom animation only while a demo checkmark id is
            // set; otherwise their checkmarks just appear.
            bool shouldAnimateCheckmarkIfInactive = RewardsDataManager.Instance.DemoCheckmarkId != null;

            StripGamesButtons.enabled = false;
            StripGamesButtons.LeftSpring.enabled = StripGamesButtons.RightSpring.enabled = false;

            // Defaults to 1.7 seconds. It is replaced by a button's 3.75 seconds when any
            // checkmark animates, and by zero when wait is false.
            TimeSpan duration = TimeSpan.FromSeconds(1.7f);
            foreach (GameButton stripButton in StripGamesButtons.Items)
            {
                if (RewardsDataManager.Instance.IsDecorationForActivityInstalled(stripButton.TargetType)
                    && stripButton.CheckmarkWasInactive
                    && shouldAnimateCheckmarkIfInactive)
                {
                    duration = stripButton.AnimateCheckmarkAndGetDuration();
                }
                else if (RewardsDataManager.Instance.IsDecorationForActivityInstalled(stripButton.TargetType))
                {
                    stripButton.ShowCheckmark();
                }
                else
                {
                    stripButton.HideCheckmark();
                }
            }
            if (!wait)
                duration = TimeSpan.Zero;
            return duration;
        }

        private IEnumerator HighlightButtonMenu(TimeSpan delay)
        {
            GameButton buttonToHighlight = null;
            // Picks the first tile that has no target type or whose type equals
            // ActivityToHighlight.
            foreach (StripItem button in StripGamesButtons.Items)
            {
                var stripButton = button as GameButton;
                if (stripButton.TargetType == null || stripButton.TargetType == RewardsDataManager.Instance.ActivityToHighlight)
                {
                    buttonToHighlight = stripButton;
                    break;
                }
            }

            // Example: with an animated checkmark the scroll starts after 3.75 + 0.5 = 4.25
            // seconds; with wait false, it starts after 0.5.
            yield return new WaitForSeconds((float)delay.TotalSeconds + .5f);
            ScrollStripAndAnimatePulsing(buttonToHighlight);
        }

        private void ScrollStripAndAnimatePulsing(GameButton stripButton)
        {
            var animation = new DoubleAnimation
                                {
                                    From = StripGamesButtons.Strip.transform.localPosition.x,
                                    To = -stripButton.transform.localPosition.x
                                };

            // Scrolls at a constant 4000 units per second. From x 0 to a tile at local x 2000, the
            // target is -2000 and the scroll lasts 0.5 seconds.
            animation.Duration = TimeSpan.FromSeconds(Math.Abs(animation.To - animation.From) / 4000);

            animation.Tick += value => {StripGamesButtons.Strip.transform.localPosition = new Vector3 ((float)value, StripGamesButtons.Strip.transform.localPosition.y);};

            _scrollStoryboard = gameObject.AddComponent<Storyboard>();
            _scrollStoryboard.Children.Add(animation);
            _scrollStoryboard.Completed += (sender, args) => StartCoroutine(ShowPulsingAnimation(stripButton));
            _scrollStoryboard.Begin();
        }

        private IEnumerator ShowPulsingAnimation(GameButton stripButton)
        {
            yield return new WaitForSeconds(0.5f);
            stripButton.StartPulsingAnimation();
            // Re-enables the strip input that ShowCheckmarksAndGetDuration disabled.
            StripGamesButtons.enabled = true;
        }

        private void ShowSelectPlatformMenu()
        {
            SelectPlatformMenu.Show();
            StripGamesButtons.gameObject.SetActive(false);
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();

            // Reset on each visit and set in OnNavigatedToCompleted after popups are requested;
            // this gates the overlay voice in Update.
            _triedToShowPopup = false;

            if (RewardsDataManager.Instance.NeedChoosePlatform)
            {
                _needVoiceFloatMenu = true;
                ShowSelectPlatformMenu();
            }
            else
            {
                _needVoiceFloatMenu = false;
                ShowStripMenu();
                ShowCheckmarksAndHighlightButton();
                // Cleared after ShowCheckmarksAndGetDuration has read it synchronously, so the
                // next visit does not repeat the zoom.
                RewardsDataManager.Instance.DemoCheckmarkId = null;
                Application.AppMediaPlayer.BackgroundMusicMakeLoud();
            }
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            Application.AppMediaPlayer.StopParkAmbience();
            ApplicationBase.Current.PromoNotifyManager.ShowPopUps();
            _triedToShowPopup = true;
        }

        protected override void Update()
        {
            base.Update();
            // Plays the overlay voice once, after navigation has completed and while no popup is
            // open, and silences background music for it.
            if (!NotifyManager.PopUpIsShowing && _needVoiceFloatMenu && _triedToShowPopup)
            {
                SelectPlatformMenu.PlayVoiceIntro();
                Application.AppMediaPlayer.BackgroundMusicMakeSilent();
                _needVoiceFloatMenu = false;
            }
        }

        public override void OnNavigatedFrom()
        {
            // Removes the scroll storyboard component added by ScrollStripAndAnimatePulsing.
            Destroy(_scrollStoryboard);
            base.OnNavigatedFrom();
        }
    }
}
