/*
 * Adds an extension that shuffles any IList in place, using one shared Random.
 */
using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.StandardClassesExtended
{
    public static class ListExtensions
    {
        private static readonly System.Random Random = new System.Random();

        /// <summary> Shuffles the list in place (Fisher-Yates). </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                // j runs from 0 to i inclusive, so an item may stay where it is; for three items i
                // takes 2, then 1.
                var j = Random.Next(i + 1);
                var item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
