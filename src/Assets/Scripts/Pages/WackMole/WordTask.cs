/*
 * Holds one word puzzle as a prefix, a single hidden letter and a suffix, and provides the fixed
 * pool of puzzles for the word mode. GetWord joins the three parts, so ("st",'o',"p") gives
 * "stop".
 */
namespace Assets.Scripts.Pages.WackMole
{
	using System.Collections.Generic;

	public class WordTask
	{
		public string Prefix;
		/// <summary>
		/// This is the letter shown as a blank and the one the player must hit. It is a vowel in
		/// every listed task.
		/// </summary>
		public char Letter;
		public string Sufix;

		public WordTask(string prefix, char letter, string sufix)
		{
			Prefix = prefix;
			Letter = letter;
			Sufix = sufix;
		}

		public string GetWord()
		{
			return Prefix + Letter + Sufix;
		}

		/// <summary>
		/// A new list is built on every call, so a caller can shuffle its copy without affecting
		/// later results. The 50 entries are grouped by vowel (12 a, 10 e, 6 i, 10 o, 12 u), and a
		/// prefix or suffix can be more than one letter. "map" and "ten" each appear twice, so
		/// either can come up twice in one pass.
		/// </summary>
		public static List<WordTask> GetTasks()
		{return new List<WordTask>{                new WordTask("b",'a',"t"),                new WordTask("c",'a',"t"),                new WordTask("f",'a',"n"),                new WordTask("j",'a',"m"),                new WordTask("m",'a',"n"),                new WordTask("m",'a',"p"),                new WordTask("r",'a',"t"),                new WordTask("v",'a',"n"),                new WordTask("r",'a',"m"),                new WordTask("m",'a',"p"),                new WordTask("m",'a',"sk"),                new WordTask("p",'a',"n"),                new WordTask("n",'e',"t"),                new WordTask("p",'e',"n"),                new WordTask("t",'e',"n"),                new WordTask("v",'e',"st"),                new WordTask("w",'e',"nt"),                new WordTask("w",'e',"t"),                new WordTask("b",'e',"d"),                new WordTask("h",'e',"n"),                new WordTask("t",'e',"n"),                new WordTask("w",'e',"b"),                new WordTask("p",'i',"g"),                new WordTask("p",'i',"n"),                new WordTask("b",'i',"g"),                new WordTask("h",'i',"d"),                new WordTask("l",'i',"d"),                new WordTask("s",'i',"t"),                new WordTask("b",'o',"x"),                new WordTask("d",'o',"g"),                new WordTask("l",'o',"g"),                new WordTask("m",'o',"p"),                new WordTask("p",'o',"t"),                new WordTask("h",'o',"p"),                new WordTask("m",'o',"m"),                new WordTask("s",'o',"ng"),                new WordTask("st",'o',"p"),                new WordTask("t",'o',"p"),                new WordTask("c",'u',"p"),                new WordTask("r",'u',"g"),                new WordTask("s",'u',"n"),                new WordTask("b",'u',"g"),                new WordTask("b",'u',"mp"),                new WordTask("b",'u',"s"),                new WordTask("d",'u',"st"),                new WordTask("h",'u',"t"),                new WordTask("j",'u',"g"),                new WordTask("j",'u',"mp"),                new WordTask("m",'u',"g"),                new WordTask("p",'u',"p"),
			};
		}
	}
}
