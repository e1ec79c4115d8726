/*
 * Plays the mole game with the full version and drives it through the host. Up polls the page's
 * moles in 0.1 s steps until enough of them are raised showing, or not showing, a letter, and
 * Whack taps the first such mole. Open reads the vowel named at the start from the look report and
 * then waits ten seconds. The tests check that only the named vowel scores in the timed game and
 * that the missing letter fills the word game.
 */
using System.Linq;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.WackMole;
using Phonics.Example;
using UnityEngine;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class WackMoleTests
    {
        private static WackMolePage Page
        {
            get { return Object.FindObjectsOfType<WackMolePage>()[0]; }
        }

        /// <summary> The moles up showing (or not) the letter, waiting up to tries tenths of a second until there are count of them. </summary>
        private static Mole[] Up(Host host, string letter, bool right, int count, int tries)
        {
            // Each try waits 0.1 s, so tries = 100 allows about 10 s and tries = 600 about 60 s.
            // It returns whatever matches at the end, which may be fewer than count.
            for (var i = 0; i < tries && Page.Moles.Count(m => Showing(m, letter, right)) < count; i++)
            {
                host.Execute("wait 0.1");
            }
            return Page.Moles.Where(m => Showing(m, letter, right)).ToArray();
        }

        private static bool Showing(Mole mole, string letter, bool right)
        {
            // A mole counts as up when it is active and its local y is above -10. The letter test
            // is compared with right, so the same helper finds matching or non-matching moles.
            return mole.IsActive && mole.transform.localPosition.y > -10 && (mole.Letter == letter) == right;
        }

        /// <summary> Taps the first mole that is up showing (or not) the letter, waiting for one. </summary>
        private static void Whack(Host host, string letter, bool right)
        {
            host.Execute("tap " + Up(host, letter, right, 1, 100)[0].name);
        }

        private static Host Open(out string vowel)
        {
            var host = Game.AtHub(true);
            Game.Do(host, "tap WackMoleButton", "wait 3");
            var look = host.Execute("look");
            // 29 is the length of "sound Sounds/WackMole/letter_", so the character right after
            // that prefix is the named vowel.
            var at = look.IndexOf("sound Sounds/WackMole/letter_") + 29;
            vowel = look.Substring(at, 1);
            host.Execute("wait 10");
            return host;
        }

        [Fact]
        public void TheTimeGameCountsOnlyTheNamedVowelUntilTheLampsAreOut()
        {
            string vowel;
            var host = Open(out vowel);
            // A hit on the named vowel raises the middle score to 1, and a hit on another letter
            // leaves it there.
            Whack(host, vowel, true);
            Assert.Equal("1", Page.MiddleLabel.text);
            Whack(host, vowel, false);
            Assert.Equal("1", Page.MiddleLabel.text);
            Assert.Contains(Page.Timer.Lamps, l => l.IsOn);
            host.Execute("look");
            // The timer's lamps all go out within ten more seconds, and the end of the time game
            // plays wam_8.
            host.Execute("wait 10");
            Assert.DoesNotContain(Page.Timer.Lamps, l => l.IsOn);
            Assert.Contains("sound Sounds/WackMole/wam_8", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void TheMissingLetterFillsTheWordAndAWrongOneCountsNothing()
        {
            string vowel;
            var host = Open(out vowel);
            // Waiting 25 s more, after the 10 s in Open, reaches the word game, whose middle label
            // shows "_" for the gap.
            host.Execute("wait 25");
            Assert.Equal("_", Page.MiddleLabel.text);
            var word = Page.PrefixLabel.text + "?" + Page.SuffixLabel.text;
            var look = host.Execute("look");
            // 19 is the length of "sound Sounds/words/". Adding the prefix length lands on the gap
            // letter; for example, prefix "c" and the sound for "cat" give 19 + 1, the "a".
            var missing = look.Substring(look.IndexOf("sound Sounds/words/") + 19 + Page.PrefixLabel.text.Length, 1);

            // A wrong letter leaves the gap empty and plays wam_12.
            Whack(host, missing, false);
            Assert.Equal("_", Page.MiddleLabel.text);
            Assert.Contains("sound Sounds/WackMole/wam_12", host.Execute("look"));

            // Waits up to about 60 s for two moles showing the missing letter and taps both. The
            // gap then shows that letter, a star follows, and one level is counted toward the
            // reward.
            var both = Up(host, missing, true, 2, 600);
            host.Execute("tap " + both[0].name);
            host.Execute("tap " + both[1].name);
            host.Execute("wait 1");
            Assert.Equal(missing, Page.MiddleLabel.text);
            host.Execute("wait 3");
            Assert.Contains("markedStar", host.Execute("look"));
            Assert.Equal(1, Application.AppOptions.Moles_PassedLevelsToReward);
            Game.NoErrors();
        }
    }
}
