/*
 * The game's ApplicationBase subclass. Awake installs an OptionsProvider and an added
 * AppMediaPlayer component, which AppOptions and AppMediaPlayer cast back from the base's Options
 * and MediaPlayer, and records the starting screen size and click threshold. It also opens the
 * decorating page and builds the full-version pop-up.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.Scripts.Pages;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary> The game's app object: its options, its media player and the links between pages. </summary>
    public class Application : ApplicationBase
    {
        private const string FullVersionImagePath = "Images/FullVersion/full_version";

        public DecoratingPlatformPage DecoratingPage;

        public static OptionsProvider AppOptions
        {
            get { return (OptionsProvider)Options; }
        }

        public static AppMediaPlayer AppMediaPlayer
        {
            get { return (AppMediaPlayer)MediaPlayer; }
        }

        public Vector2 InitScreenSize { get; private set; }

        public float InitClickThreshold { get; private set; }

        protected override void Awake()
        {
            // The base Awake runs before Options and MediaPlayer are replaced, so the casting
            // properties only hold these types after this method.
            base.Awake();
            Options = new OptionsProvider();
            MediaPlayer = gameObject.AddComponent<AppMediaPlayer>();
            InitScreenSize = new Vector2(Screen.width, Screen.height);
            InitClickThreshold = UICamera.touchClickThreshold;
        }

        public void GoToDecorationPage()
        {
            NavigationController.NavitageTo(DecoratingPage);
        }

        /// <summary> Offers the full version over the page; yes asks the store to buy it. </summary>
        public void ShowFullVersionPromo(PageBase page)
        {
            var popUp = page.CreateImagePopUp();
            // A count of 2 shows the yes and cancel buttons; both handlers end with GoBack, which
            // closes this pop-up as the page's newest one.
            popUp.Init(Resources.Load<Texture2D>(FullVersionImagePath), 2);
            popUp.YesButton.AddComponent<UIButtonSimple>().Click += (sender, args) =>
            {
                new NativePluginFactory().GetNativePlugin().BuyFullVersion();
                NavigationController.GoBack();
            };
            popUp.CancelButton.AddComponent<UIButtonSimple>().Click += (sender, args) => NavigationController.GoBack();
        }
    }
}
