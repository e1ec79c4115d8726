/*
 * Supplies the fixed word list for the word-building pages: 23 three-letter words followed by 13
 * four-letter words, all lowercase.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Pages.MakeWords
{
    public class Tasks
    {
        /// <summary>
        /// Each call builds a new list, so callers may shuffle or remove entries without affecting
        /// later calls.
        /// </summary>
        public static List<string> GetWords()
        {
            return new List<string>
            {
                "ant",
                "bat",
                "bed",
                "box",
                "cat",
                "cup",
                "dog",
                "fan",
                "fox",
                "hen",
                "jam",
                "log",
                "map",
                "mop",
                "mug",
                "pen",
                "pig",
                "pin",
                "pot",
                "rat",
                "sun",
                "ten",
                "van",
                "belt",
                "desk",
                "drop",
                "flag",
                "frog",
                "hand",
                "lamp",
                "mask",
                "milk",
                "mint",
                "nest",
                "plum",
                "sand"
            };
        }
    }
}
