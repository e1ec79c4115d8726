using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.MoreGames
{
    /// <summary> One of the publisher's apps: its short name, title and an id in each build's store. </summary>
    public class AppInfo
    {
        public AppInfo(string shortName, string title, IDictionary<string, StoreData> storeDatas)
        {
            ShortName = shortName;
            Title = title;
            StoreDatas = storeDatas;
        }

        public string ShortName { get; private set; }

        public string Title { get; private set; }

        public IDictionary<string, StoreData> StoreDatas { get; private set; }
    }

    /// <summary> An app's id in one store, and the id the store page redirects to, if any. </summary>
    public class StoreData
    {
        public StoreData(string id, string redirectId)
        {
            Id = id;
            RedirectId = redirectId;
        }

        public string Id { get; private set; }

        public string RedirectId { get; private set; }
    }

    /// <summary> The full and the free build of one store. </summary>
    public class BuildPair
    {
        public BuildPair(string full, string free)
        {
            Full = full;
            Free = free;
        }

        public string Full { get; private set; }

        public string Free { get; private set; }
    }
}
