using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.NativePlugins
{
    /// <summary>
    /// Platform services: vibration, store navigation, installed-app queries, locale lookup,
    /// subscription and full-version state.
    /// </summary>
    public interface INativePlugin
    {
        /// <summary>
        /// Vibrate mobile device.
        /// </summary>
        /// <param name="milliseconds">Duration of vibrating in milliseconds</param>
        void Vibrate(long milliseconds);

        /// <summary>
        /// Launch current app store page.
        /// </summary>
        void RateThisApp();

        /// <summary>
        /// Run other app by appID.
        /// </summary>
        /// <param name="appId">Id of app that need to run.</param>
        void RunOtherApp(string appId);

        /// <summary>
        /// Show publisher app: if store app is installed at the device - show it, else - show information about app in store.
        /// </summary>
        /// <param name="appId">Id of requested app.</param>
        void ShowOtherApp(string appId);

        /// <summary>
        /// Show all publisher apps.
        /// </summary>
        void ShowPublisherApps();

        /// <summary>
        /// Show all publisher apps.
        /// </summary>
        /// <param name="publisherName">Name of publisher.</param>
        void ShowPublisherApps(string publisherName);

        /// <summary>
        /// Counts installed apps.
        /// </summary>
        /// <param name="appIds">Apps IDs.</param>
        /// <returns>Count of installed apps.</returns>
        uint CountInstalledApps(IEnumerable<string> appIds);

        /// <summary>
        /// Returns true when the app with the given id is installed on the device.
        /// </summary>
        bool IsAppInstalled(string appId);

        /// <summary>
        /// Get country code using NetworkOperator or SIM.
        /// </summary>
        /// <returns>Return country code.</returns>
        string Country();

        /// <summary>
        /// Get language code using android and java.
        /// </summary>
        /// <returns>Language code.</returns>
        string Language();

        /// <summary>
        /// Method to start the system check of the subscription status.
        /// </summary>
        void CheckSubscriptionStatus();

        /// <summary>
        /// Returns true when the app was activated by a promo code.
        /// </summary>
        bool IsActivatedByPromoCode();

        /// <summary>
        /// Opens the dialog for entering a promo code.
        /// </summary>
        void ShowPromoCodeActivationDialog();

        /// <summary>
        /// Starts the purchase of the full version.
        /// </summary>
        void BuyFullVersion();
    }
}
