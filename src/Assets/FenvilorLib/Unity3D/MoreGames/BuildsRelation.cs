using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.MoreGames
{
    public static class BuildsRelation
    {
        /// <summary> Each build name with the full and free build names of its store. </summary>
        public static readonly Dictionary<string, BuildPair> AllBuilds = new Dictionary<string, BuildPair>
        {
            { "AndroidFull", new BuildPair("AndroidFull", "AndroidFree") },
            { "AndroidFree", new BuildPair("AndroidFull", "AndroidFree") }
        };
    }
}
