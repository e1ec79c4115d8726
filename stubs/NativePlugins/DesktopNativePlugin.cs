// Stand-in for the phone and its store (the Android plug-in behind INativePlugin): this machine has
// no device and no store. Vibration, store pages, other apps and the promo-code dialog are recorded
// for the host to print; no other app is installed; language and country come from PHONICS_LANGUAGE
// and PHONICS_COUNTRY, with the system culture as default. The store answers unpaid: only a test's
// own call may set Paid.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Host;

namespace Assets.FenvilorLib.Unity3D.NativePlugins
{
    public class DesktopNativePlugin : INativePlugin
    {
        public static bool Paid { get; set; }

        public void Vibrate(long milliseconds)
        {
            Player.Record("device: vibrate " + milliseconds + " ms");
        }

        public void RateThisApp()
        {
            Player.Record("store: rate this app");
        }

        public void RunOtherApp(string appId)
        {
            Player.Record("device: run " + appId);
        }

        public void ShowOtherApp(string appId)
        {
            Player.Record("store: show " + appId);
        }

        public void ShowPublisherApps()
        {
            Player.Record("store: show publisher apps");
        }

        public void ShowPublisherApps(string publisherName)
        {
            Player.Record("store: show apps of " + publisherName);
        }

        public uint CountInstalledApps(IEnumerable<string> appIds)
        {
            return 0;
        }

        public bool IsAppInstalled(string appId)
        {
            return false;
        }

        public string Country()
        {
            return System.Environment.GetEnvironmentVariable("PHONICS_COUNTRY") ?? RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        public string Language()
        {
            return System.Environment.GetEnvironmentVariable("PHONICS_LANGUAGE") ?? CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        public void CheckSubscriptionStatus()
        {
            AnswerPurchase();
        }

        public bool IsActivatedByPromoCode()
        {
            return false;
        }

        public static bool PromoCodeDialogOpen { get; set; }

        public void ShowPromoCodeActivationDialog()
        {
            PromoCodeDialogOpen = true;
            Player.Record("device: promo-code dialog");
        }

        /// <summary> The host's text typed into the promo-code dialog, handed to the app as the phone would. </summary>
        public static void TypePromoCode(string code)
        {
            PromoCodeDialogOpen = false;
            Application.ApplicationBase.Current.gameObject.SendMessage("OnPromoCodeEntered", code);
        }

        public void BuyFullVersion()
        {
            Player.Record("store: buy full version");
            AnswerPurchase();
        }

        private static void AnswerPurchase()
        {
            var app = Application.ApplicationBase.Current;
            if (Paid && app != null)
            {
                app.gameObject.SendMessage("OnFullVersionBought", null);
            }
        }
    }
}
