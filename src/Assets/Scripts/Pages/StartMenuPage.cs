/*
 * Start menu page with a music toggle and buttons that lead outside the app. The music toggle
 * flips AppOptions.PlayBackgroundSound, and UpdatedMusic syncs the button sprites and playback to
 * it, also on each navigation to the page. TuneExternalButtons runs once from Start. It hides the
 * full-version button in the full version and hides every external button when external links are
 * off. Otherwise it wires the full-version promo, the rate prompt and the next-step popup.
 */
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Popup;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using UnityEngine;
using ApplicationBase = Assets.FenvilorLib.Unity3D.Application.ApplicationBase;

namespace Assets.Scripts.Pages
{
    public class StartMenuPage : PageBase
    {
        public UIImageButtonSimple MusicButton;
        public UIButtonSimple FullVersionButton;
        public UIButtonLockable RateUsButton;
        public UIButtonSimple NextStepButton;
        public GameObject MoreGamesButton;

        /// <summary>
        /// Resources path of the popup prefab loaded by ShowNextStepPromo.
        /// </summary>
        private string NextStepPromoPrefabPath = "Images/NextStep/Prefab NextStep PopUp";

        protected override void Start()
        {
            base.Start();

            // Flips the stored option first, so UpdatedMusic reads the new value.
            UIEventListener.Get(MusicButton.gameObject).onClick += go =>
                                                    {
                                                        Application.AppOptions.PlayBackgroundSound = !Application.AppOptions.PlayBackgroundSound;
                                                        UpdatedMusic();
                                                    };
            TuneExternalButtons();
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
        }

        private void TuneExternalButtons()
        {
            if (ApplicationBase.Current.IsFullVersion)
            {
                FullVersionButton.gameObject.SetActive(false);
            }

            // Returns before any Click handler is attached, so the hidden buttons are left without
            // handlers.
            if (!ApplicationBase.Current.ShowExternalLinks)
            {
                FullVersionButton.gameObject.SetActive(false);
                RateUsButton.gameObject.SetActive(false);
                NextStepButton.gameObject.SetActive(false);
                MoreGamesButton.SetActive(false);
                return;
            }

            // Still attached in the full version, where the button was hidden above.
            FullVersionButton.Click += (sender, args) =>
                ((Application)ApplicationBase.Current).ShowFullVersionPromo(this);

            RateUsButton.Click += (sender, args) =>
            {
                new NativePluginFactory().GetNativePlugin().RateThisApp();
                RateUsButton.gameObject.SetActive(false);
                RateUsButton.gameObject.SetActive(true);
            };

            NextStepButton.Click += (sender, args) => ShowNextStepPromo();
        }

        private void ShowNextStepPromo()
        {
            // Builds the popup from the loaded prefab; button textures are loaded from files only
            // when the prefab left them empty.
            var popUpObj = Resources.Load<GameObject>(NextStepPromoPrefabPath);
            var simplePopUp = CreateSimpleImagePopUp(popUpObj);
            var yesTexture = simplePopUp.YesButton.GetComponent<UITexture>();
            if (yesTexture.mainTexture == null)
                yesTexture.mainTexture = ResourcesWrapper.Load("Images/NextStep/ButtonOk.png", TextureFormat.RGBA32, FilterMode.Bilinear) as Texture;
            var cancelTexture = simplePopUp.CancelCrossButton.GetComponent<UITexture>();
            if (cancelTexture.mainTexture == null)
                cancelTexture.mainTexture = ResourcesWrapper.Load("Images/NextStep/CancelCross.png", TextureFormat.RGBA32, FilterMode.Bilinear) as Texture;
            // Both handlers unload both button textures and navigate back. The Yes handler first
            // asks the native plugin to show the app whose id AppData.GetFreeVersionId returns for
            // reading.
            simplePopUp.YesButton.Click += (o, eventArgs) =>
            {
                new NativePluginFactory().GetNativePlugin().ShowOtherApp((AppData.GetFreeVersionId("reading")));
                ResourcesWrapper.UnloadAsset(yesTexture.mainTexture);
                ResourcesWrapper.UnloadAsset(cancelTexture.mainTexture);
                ApplicationBase.NavigationController.GoBack();
            };
            simplePopUp.CancelCrossButton.Click += (sender, args) =>
            {
                ResourcesWrapper.UnloadAsset(yesTexture.mainTexture);
                ResourcesWrapper.UnloadAsset(cancelTexture.mainTexture);
                ApplicationBase.NavigationController.GoBack();
            };
        }

        /// <summary>
        /// Sets the current, pressed and normal sprite names together, so the button shows the
        /// right state now and after presses. Turning sound on also starts and raises the music;
        /// turning it off stops it.
        /// </summary>
        private void UpdatedMusic()
        {
            if (Application.AppOptions.PlayBackgroundSound)
            {
                MusicButton.TargetUiSprite.spriteName = "sound_on_normal";
                MusicButton.PressedSpriteName = "sound_on_pressed";
                MusicButton.NormalSpriteName = "sound_on_normal";
                Application.AppMediaPlayer.PlayBackgroundMusic();
                Application.AppMediaPlayer.BackgroundMusicMakeLoud();
            }
            else
            {
                MusicButton.TargetUiSprite.spriteName = "sound_off_normal";
                MusicButton.PressedSpriteName = "sound_off_pressed";
                MusicButton.NormalSpriteName = "sound_off_normal";
                Application.AppMediaPlayer.StopBackgroundMusic();
            }
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);
            // Re-syncs the button with the stored option on each visit.
            UpdatedMusic();
            Application.AppMediaPlayer.StopParkAmbience();
        }
    }
}
