/*
 * Drives the platform-choice overlay. Show resets it with the platform buttons disabled and the
 * Done button hidden, and PlayVoiceIntro plays an intro voice and re-enables the buttons through
 * its callback. Tapping a platform highlights it, reveals Done and starts a repeating hand hint
 * toward Done. Pressing Done writes the chosen platform into RewardsDataManager.Instance, raises
 * StartHide and fades the background out, and Hide runs once the fade completes. The name of the
 * voice in use is kept so that a press, OnDisable or Hide can stop it.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.HandHint.Tap;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Audio;
using UnityEngine;


namespace Assets.Scripts.Pages.Rewards.SelectPlatformMenu
{
    public class SelectPlatformMenu : MonoBehaviour
    {
        private const string IntroFirstTimeVoiceName = "Rewards/Rewards_Float_Select";
        private const string IntroRepeatVoiceName = "Rewards/Rewards_Float_Select_repeat";

        /// <summary>
        /// Raised at the start of the fade-out, before Hide runs, so listeners can react while the
        /// overlay is still visible.
        /// </summary>
        public event Action StartHide;
        protected virtual void OnStartHide()
        {
            Action handler = StartHide;
            if (handler != null) handler();
        }

        public UIWidget Background;
        public UIButtonSimple DoneButton;
        [SerializeField]
        private SelectPlatfromButton[] _platformButtons;
        public TapHandHint HintHandDoneButton;

        private RepeatHint _repeatHintHand;
        /// <summary>
        /// Set after the first Done press; from then on PlayVoiceIntro picks the repeat voice.
        /// </summary>
        private bool _firstPlatformSelected;
        private string _introVoiceName = IntroFirstTimeVoiceName; 
        /// <summary>
        /// Id of the last tapped platform; it stays empty until a platform is tapped, and Done only
        /// becomes visible after a tap.
        /// </summary>
        private string _pressedPlatformId = string.Empty;


        private void Awake()
        {
            DoneButton.Click += (sender, args) =>
            {
                // Clears previously attached decorations before the platform to assemble is
                // switched.
                RewardsDataManager.Instance.ClearAttachedDecorations();
                RewardsDataManager.Instance.PlatformToAssembleId = _pressedPlatformId;
                RewardsDataManager.Instance.NeedChoosePlatform = false;

                AnimateHide();
                _firstPlatformSelected = true;
            };

            foreach (var platformButton in _platformButtons)
            {
                UIEventListener.Get(platformButton.gameObject).onClick += go =>
                {
                    var selectPlatformButton = go.GetComponent<SelectPlatfromButton>();
                    if (selectPlatformButton == null)
                        return;

                    _pressedPlatformId = selectPlatformButton.PlatformId;
                    TuneButtons(selectPlatformButton);
                    DoneButton.gameObject.SetActive(true);
                    _repeatHintHand.Start();
                    HintHandDoneButton.Stop();
                };

                // A press down stops the intro voice and the repeat hint; the click that follows
                // restarts the hint for the Done button.
                UIEventListener.Get(platformButton.gameObject).onPress += (go, state) =>
                {
                    if (state)
                    {
                        Application.AppMediaPlayer.StopSound(_introVoiceName);
                        _repeatHintHand.Stop();
                    }
                };
            }

            // Repeat hint built with two 7-second timings and a count of 3. Its callback points
            // the hand at DoneButton's current position, plays it and returns 2.5 seconds to
            // RepeatHint.
            _repeatHintHand = new RepeatHint(gameObject, TimeSpan.FromSeconds(7), TimeSpan.FromSeconds(7), 3, () =>
            {
                HintHandDoneButton.TargetPosition = DoneButton.transform.position;
                HintHandDoneButton.Play();
                return TimeSpan.FromSeconds(2.5);
            });
        }

        private void OnEnable()
        {
            // Removes a Storyboard left by an earlier AnimateHide, since each fade adds a new one
            // to this object.
            if (gameObject.GetComponent<Storyboard>() != null)
                Destroy(gameObject.GetComponent<Storyboard>());
        }

        private void OnDisable()
        {
            Application.AppMediaPlayer.StopSound(_introVoiceName);
        }

        /// <summary>
        /// Passing null, as Show does, sets every button to normal.
        /// </summary>
        private void TuneButtons(SelectPlatfromButton toHighlight)
        {
            foreach (var platformButton in _platformButtons)
            {
                if (toHighlight == platformButton)
                    platformButton.SetHighlighted();
                else
                    platformButton.SetNormal();
            }
        }

        public void Show()
        {
            DisablePlatformButtons();
            gameObject.SetActive(true);
            DoneButton.gameObject.SetActive(false);
            // Restores full background opacity, which AnimateHide's fade lowers.
            Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 1);

            TuneButtons(null);
        }

        public void PlayVoiceIntro()
        {
            _introVoiceName = _firstPlatformSelected ? IntroRepeatVoiceName : IntroFirstTimeVoiceName;
            // EnablePlatformButtons is passed as the callback; it is the only call shown that
            // re-enables the buttons Show disabled.
            Application.AppMediaPlayer.DeferredSoundPlay(_introVoiceName, 500, true, EnablePlatformButtons);
        }

        private void DisablePlatformButtons()
        {
            foreach (var platformButton in _platformButtons)
            {
                platformButton.MakeDisable();
            }
        }

        private void EnablePlatformButtons()
        {
            foreach (var platformButton in _platformButtons)
            {
                platformButton.MakeEnable();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            DoneButton.gameObject.SetActive(false);
            Application.AppMediaPlayer.StopSound(_introVoiceName);
            Application.AppMediaPlayer.BackgroundMusicMakeLoud();
        }

        private void AnimateHide()
        {
            OnStartHide();

            var animation = new DoubleAnimation
                                {
                                    Duration = TimeSpan.FromSeconds(0.5),
                                    From = 1
                                };
            animation.Tick += value =>
            {
                var color = Background.color;
                color = new Color(color.r, color.g, color.b, (float)value);
                Background.color = color;
            };

            var storyboard = gameObject.AddComponent<Storyboard>();
            storyboard.Children.Add(animation);
            storyboard.Completed += (sender, args) => Hide();
            storyboard.Begin();
        }
    }
}
