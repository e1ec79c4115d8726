/*
 * Supplies the fixed pool of prefix-and-letter pairs for the Ferris wheel game. Each call to Tasks
 * builds a new list of 33 entries in a fixed order. The page copies and shuffles that list once on
 * Awake, then each round hands one entry per cabin, giving the prefix and letter to a cabin and
 * the same letter to a kid.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Pages.FerrisWheel
{
	public class Task
	{
		public string Prefix;
		public char Letter;

		/// <summary>
		/// Returns a new list on every call, so callers can shuffle or edit it without changing
		/// what later calls return.
		/// </summary>
		public static List<Task> Tasks()
		{
			var returnList = new List<Task>();

			returnList.Add(new Task { Prefix = "an", Letter = 't' });
			returnList.Add(new Task { Prefix = "bal", Letter = 'l' });
			// A prefix can appear more than once with different letters, as "ca" here and below
			// and "pi" further down, so a prefix alone does not identify an entry.
			returnList.Add(new Task { Prefix = "ca", Letter = 'r' });
			returnList.Add(new Task { Prefix = "do", Letter = 'g' });
			returnList.Add(new Task { Prefix = "eg", Letter = 'g' });
			returnList.Add(new Task { Prefix = "fro", Letter = 'g' });
			returnList.Add(new Task { Prefix = "goa", Letter = 't' });
			returnList.Add(new Task { Prefix = "ha", Letter = 't' });
			returnList.Add(new Task { Prefix = "ja", Letter = 'm' });
			returnList.Add(new Task { Prefix = "su", Letter = 'n' });
			returnList.Add(new Task { Prefix = "bea", Letter = 'r' });
			returnList.Add(new Task { Prefix = "ba", Letter = 't' });
			returnList.Add(new Task { Prefix = "be", Letter = 'd' });
			returnList.Add(new Task { Prefix = "bel", Letter = 't' });
			returnList.Add(new Task { Prefix = "ca", Letter = 't' });
			returnList.Add(new Task { Prefix = "fa", Letter = 'n' });
			returnList.Add(new Task { Prefix = "fla", Letter = 'g' });
			returnList.Add(new Task { Prefix = "han", Letter = 'd' });
			returnList.Add(new Task { Prefix = "he", Letter = 'n' });
			returnList.Add(new Task { Prefix = "lo", Letter = 'g' });
			returnList.Add(new Task { Prefix = "ma", Letter = 'p' });
			returnList.Add(new Task { Prefix = "mil", Letter = 'k' });
			returnList.Add(new Task { Prefix = "mo", Letter = 'p' });
			returnList.Add(new Task { Prefix = "cu", Letter = 'p' });
			returnList.Add(new Task { Prefix = "nes", Letter = 't' });
			returnList.Add(new Task { Prefix = "pe", Letter = 'n' });
			returnList.Add(new Task { Prefix = "pi", Letter = 'g' });
			returnList.Add(new Task { Prefix = "pi", Letter = 'n' });
			returnList.Add(new Task { Prefix = "ra", Letter = 't' });
			returnList.Add(new Task { Prefix = "san", Letter = 'd' });
			returnList.Add(new Task { Prefix = "te", Letter = 'n' });
			returnList.Add(new Task { Prefix = "va", Letter = 'n' });
			returnList.Add(new Task { Prefix = "bo", Letter = 'x' });
			return returnList;
		}
	}
}
