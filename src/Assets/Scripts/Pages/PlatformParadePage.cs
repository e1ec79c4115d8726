/*
 * Shows the current reward platform, with its attached decorations, moving across the screen as a
 * parade. On navigation it trims the page stack, loads the platform texture and decoration atlas,
 * and places the platform just off the left edge. When the deferred intro sound completes, a
 * storyboard moves the platform over 17 s while the kids march. At the end the kids stop and a
 * random firework plays. Leaving the page destroys the storyboard, stops and clears the fireworks,
 * stops the sounds and unloads both textures.
 */
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class PlatformParadePage : PageBase
    {
        public UITexture PlatformWidget;
        public GameObject DecorationsContainer;
        public Animator KidsAnimator;
        public ParticleSystem[] Fireworks;

        private Rewards.RewardModel _currentPlatform;
        private Storyboard _movingPlatformStoryboard;
        private UIAtlas _atlas;
        private Texture2D _platformTexture;
        private Texture2D _decorTexture;

        /// <summary>
        /// World x of the left screen edge for the main orthographic camera: half the height times
        /// the aspect, negated. Size 1 and aspect 1.5 give -1.5.
        /// </summary>
        private float LeftBorderPosition
        {
            get { return -Camera.main.orthographicSize * Camera.main.aspect; }
        }

        /// <summary>
        /// Platform width in world units, taken from the x of widget corners 1 and 2.
        /// </summary>
        private float PlatformWorldWidth
        {
            get { return PlatformWidget.worldCorners[2].x - PlatformWidget.worldCorners[1].x; }
        }

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);

            // Drops the page below this one from the stack, and drops a second page unless the
            // page now below is a SelectGamePage. For example, [Select, Game, Parade] becomes
            // [Select, Parade].
            RemovePreviousPageFromStack();

            if (!PreviousPageIsSelectMenu())
                RemovePreviousPageFromStack();

            _currentPlatform = RewardsDataManager.Instance.CurrentPlatform;
            InitParade();

            Application.AppMediaPlayer.StopParkAmbience();
            Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
        }

        public override void OnNavigatedToCompleted()
        {
            base.OnNavigatedToCompleted();
            // The parade starts only when the deferred intro sound completes.
            Application.AppMediaPlayer.DeferredSoundPlay("Rewards/Rewards_parade", 500,true, StartParade);
        }

        public override void OnNavigatedFrom()
        {
            // Destroying the storyboard stops the platform's movement if the page is left
            // mid-parade.
            Destroy(_movingPlatformStoryboard);
            StopAllFireworks();
            ClearAllFireworks();

            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.StopAllSoundEffects();
            Application.AppMediaPlayer.Finalize();

            ResourcesWrapper.UnloadAsset(_platformTexture);
            ResourcesWrapper.UnloadAsset(_decorTexture);

            base.OnNavigatedFrom();
        }

        private static bool PreviousPageIsSelectMenu()
        {
            // Expects at least two pages on the stack and checks the one directly below the
            // current page.
            return NavigationController.Pages[NavigationController.Pages.Count - 2] is SelectGamePage;
        }

        private static void RemovePreviousPageFromStack()
        {
            NavigationController.Pages.RemoveAt(NavigationController.Pages.Count - 2);
            // The index moves down with the removal, so it still points at this page.
            NavigationController.CurrentPageIndex--;
        }

        private void InitParade()
        {
            ResourcesWrapper.UnloadAsset(_platformTexture);
            _platformTexture = ResourcesWrapper.Load("Images/Rewards/Platforms/" + _currentPlatform.Name + "/platform", TextureFormat.ARGB32) as Texture2D;

            PlatformWidget.mainTexture = _platformTexture;

            DecorationsContainer.RemoveAllChild();
            // The atlas comes from a prefab in the platform's folder. Its material texture is
            // replaced below by a separately loaded copy, which is unloaded on the next init or on
            // leaving.
            _atlas =
                Resources.Load<GameObject>("Images/Rewards/Platforms/" + _currentPlatform.Name + "/decorations/" + _currentPlatform.Name + " Atlas")
                    .GetComponent<UIAtlas>();

            ResourcesWrapper.UnloadAsset(_decorTexture);
            _decorTexture = ResourcesWrapper.Load("Images/Rewards/Platforms/" + _currentPlatform.Name + "/decorations/" + _currentPlatform.Name + " Atlas", TextureFormat.ARGB32) as Texture2D;

            _atlas.spriteMaterial.mainTexture = _decorTexture;

            foreach (Rewards.DecorationModel attachedDecoration in _currentPlatform.AttachedDecorations)
            {
                NewAttachedDecorationObject(attachedDecoration, _atlas, DecorationsContainer);
            }

            // Places the platform at the left edge minus half its width; with edge -1.5 and width
            // 2, x is -2.5.
            PlatformWidget.transform.position = new Vector3(LeftBorderPosition - PlatformWorldWidth * 0.5f, PlatformWidget.transform.position.y);
        }

        private void StartParade()
        {
            Application.AppMediaPlayer.PlaySoundEffect("Rewards/parade_music", false, true, 0.6f);

            // Applies the same offset from the left edge to the right edge, so the distance
            // travelled equals the view width. With edge -1.5 and width 2, x goes from -2.5 to 0.5
            // over 17 s.
            var movingParade = new DoubleAnimation
            {
                From = LeftBorderPosition - PlatformWorldWidth * 0.5f,
                To = -LeftBorderPosition - PlatformWorldWidth * 0.5f,
                Duration = TimeSpan.FromSeconds(17),                
            };

            movingParade.Tick += delegate(object value)
            {
                PlatformWidget.transform.position = new Vector3((float)value, PlatformWidget.transform.position.y);
            };

            _movingPlatformStoryboard = gameObject.AddComponent<Storyboard>();
            _movingPlatformStoryboard.Children.Add(movingParade);
            // When the movement ends, the kids stop marching and the fireworks begin.
            _movingPlatformStoryboard.Completed += (sender, args) => {StartCoroutine(StopKids()); ShowFireworks();};
            _movingPlatformStoryboard.Begin();

            // The platform widget is made visible only here, after the storyboard has started.
            PlatformWidget.gameObject.SetActive(true);
            KidsAnimator.SetBool("GoToMarch",true);
        }

        /// <summary>
        /// Clears the march flag on the animator; the coroutine then ends after one frame.
        /// </summary>
        private IEnumerator StopKids()
        {
            KidsAnimator.SetBool("GoToMarch",false);
            yield return null;
        }

        private void ShowFireworks()
        {
            StartCoroutine(ShowFireworksWithDelay());
        }

        /// <summary>
        /// After a 1 s wait, one randomly chosen firework emits for 11 s. Then all emission stops,
        /// and 3 s later the remaining particles are cleared.
        /// </summary>
        private IEnumerator ShowFireworksWithDelay()
        {
            yield return new WaitForSeconds(1f);
            Debug.Log("ShowFirewords");
            // The upper bound of Next is exclusive, so any index of Fireworks can be picked.
            Fireworks[new System.Random().Next(0,Fireworks.Length)].enableEmission = true;
            yield return new WaitForSeconds(11f);
            StopAllFireworks();
            yield return new WaitForSeconds(3f);
            ClearAllFireworks();
        }

        /// <summary>
        /// Creates a sprite from the atlas named by the decoration id and sets its stored depth and
        /// position. Its pixel-perfect size is then divided by the graphic coefficient.
        /// </summary>
        private void NewAttachedDecorationObject(Rewards.DecorationModel decoration, UIAtlas atlas, GameObject parent)
        {
            UISprite spriteObj = NGUITools.AddSprite(parent, atlas, decoration.Id);
            spriteObj.name = "decoration" + decoration.Id;
            spriteObj.depth = decoration.Depth;
            spriteObj.transform.localPosition = decoration.Position;
            spriteObj.MakePixelPerfect();
            spriteObj.width = (int)(spriteObj.width / GraphicCoefficient.GetCoefficient());
            spriteObj.height = (int)(spriteObj.height / GraphicCoefficient.GetCoefficient());
        }

        /// <summary>
        /// Clear(true) also clears child particle systems and removes particles already emitted;
        /// StopAllFireworks only turns emission off.
        /// </summary>
        public void ClearAllFireworks()
        {
            foreach (ParticleSystem particleSystem in Fireworks)
            {
                particleSystem.Clear(true);
            }
        }

        private void StopAllFireworks()
        {
            foreach (ParticleSystem particleSystem in Fireworks)
            {
                particleSystem.enableEmission = false;
            }
        }
    }
}
