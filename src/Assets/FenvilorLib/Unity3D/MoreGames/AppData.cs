/*
 * Holds a fixed catalogue of apps, each with a store id for every build name derived from its
 * short name, and looks those ids up. The free and full lookups use the running app's BuildName
 * and BuildsRelation to find which build name holds each variant. They then read that entry from
 * the app's table.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;

namespace Assets.FenvilorLib.Unity3D.MoreGames
{
    /// <summary> The catalogue of the publisher's apps. </summary>
    public static class AppData
    {
        private static readonly List<AppInfo> Apps = new List<AppInfo>
        {
            App("phonics", "Phonics"),
            App("reading", "Reading"),
            App("spelling", "Spelling"),
            App("counting", "Counting")
        };

        private static AppInfo App(string shortName, string title)
        {
            // Example: "reading" gets kids.reading.full under AndroidFull and kids.reading.free
            // under AndroidFree, neither with a redirect.
            return new AppInfo(shortName, title, new Dictionary<string, StoreData>
            {
                { "AndroidFull", new StoreData("kids." + shortName + ".full", null) },
                { "AndroidFree", new StoreData("kids." + shortName + ".free", null) }
            });
        }

        public static IEnumerable<AppInfo> GetAllApps()
        {
            return Apps;
        }

        public static StoreData GetAppBuildData(string shortName, string buildName)
        {
            var app = Apps.FirstOrDefault(a => a.ShortName == shortName);
            StoreData data;
            // An unknown short name or build name gives null rather than throwing.
            return app != null && app.StoreDatas.TryGetValue(buildName, out data) ? data : null;
        }

        public static string GetFreeVersionId(string shortName)
        {
            // Example: GetFullVersionId("phonics") from an AndroidFree build finds Full =
            // AndroidFull and returns kids.phonics.full. The indexer requires BuildName to be a
            // key of AllBuilds.
            return Id(shortName, BuildsRelation.AllBuilds[ApplicationBase.Current.BuildName].Free);
        }

        public static string GetFullVersionId(string shortName)
        {
            return Id(shortName, BuildsRelation.AllBuilds[ApplicationBase.Current.BuildName].Full);
        }

        private static string Id(string shortName, string buildName)
        {
            var data = GetAppBuildData(shortName, buildName);
            return data != null ? data.Id : null;
        }
    }
}
