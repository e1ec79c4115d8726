/*
 * Starts up the app scene. Awake publishes this instance and a fresh navigation controller through
 * static properties, and builds the promo notify manager around an activation helper. Start then
 * asks the platform plug-in for the subscription status and navigates to StartPage. Options and
 * MediaPlayer have protected setters that nothing here sets, so a subclass has to set them.
 * IsFullVersion reads Options unless a purchase was recorded.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Audio;
using Assets.FenvilorLib.Unity3D.LocalStorage;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using Assets.FenvilorLib.Unity3D.PromoCode;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Application
{
    /// <summary>
    /// The app object of the scene: it holds the options, the media player, the navigation and the
    /// notify manager, and opens the start page.
    /// </summary>
    public abstract class ApplicationBase : MonoBehaviour
    {
        public PageBase StartPage;
        public GameObject TextPopUpPrefab;
        public GameObject ImagePopUpPrefab;
        public GameObject MoreGamesPrefab;
        public bool ShowExternalLinks = true;
        /// <summary>
        /// AppData indexes BuildsRelation.AllBuilds with this name, so it has to be one of its
        /// keys.
        /// </summary>
        public string BuildName = "AndroidFree";
        public List<string> PromoApps = new List<string>();
        private bool _fullVersionBought;
        private ActivationHelper _activationHelper;

        public static ApplicationBase Current { get; private set; }

        public static NavigationController NavigationController { get; private set; }

        public static OptionsProviderBase Options { get; protected set; }

        public static MediaPlayerBase MediaPlayer { get; protected set; }

        public bool BackNavigationByEscape { get; set; }

        public NotifyManager PromoNotifyManager { get; protected set; }

        public IEnumerable<string> Promos
        {
            get { return PromoApps; }
        }

        /// <summary> True only when the store sold the full version or a promo code activated it. </summary>
        public bool IsFullVersion
        {
            get { return _fullVersionBought || Options.IsActivated; }
        }

        protected virtual void Awake()
        {
            // Set first, so code reached later through Awake or from other objects can find the
            // app through Current.
            Current = this;
            BackNavigationByEscape = true;
            NavigationController = new NavigationController();
            // The same helper is kept in a field, so promo codes entered later reach the instance
            // the notify manager uses.
            PromoNotifyManager = new NotifyManager(_activationHelper = new ActivationHelper());
            // A static flag outlives the scene, so each new app object resets it rather than
            // inheriting a pop-up marked as showing.
            NotifyManager.PopUpIsShowing = false;
        }

        protected virtual void Start()
        {
            new NativePluginFactory().GetNativePlugin().CheckSubscriptionStatus();
            NavigationController.NavitageTo(StartPage);
        }

        private void OnFullVersionBought()
        {
            _fullVersionBought = true;
        }

        private void OnPromoCodeEntered(string code)
        {
            _activationHelper.OnCodeEntered(code);
        }
    }
}
