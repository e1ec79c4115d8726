/*
 * Plays the duck game. The water gun is dragged under a duck and released; a vowel duck should
 * fall and count toward the reward, while a consonant plays a mistake sound. The last test seeds
 * the saved counter and restarts over the same options to check how many vowels a row holds.
 */
using System.Globalization;
using System.Linq;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.IdentifyVowel;
using Phonics.Example;
using UnityEngine;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class IdentifyVowelTests
    {
        private static IdentifyVowelPage Page
        {
            get { return Object.FindObjectsOfType<IdentifyVowelPage>()[0]; }
        }

        private static bool Vowel(Duck duck)
        {
            // A duck is a vowel when its Letter is one of a, e, i, o, u, and a consonant
            // otherwise.
            return "aeiou".Contains(duck.Letter);
        }

        private static Host Open()
        {
            var host = Game.AtHub(true);
            Game.Do(host, "tap IdentifyVowelButton", "wait 7");
            return host;
        }

        /// <summary> Drags the gun under the duck and lets go. </summary>
        private static void Shoot(Host host, Duck duck)
        {
            // The gun moves sideways by the gap between the two local x positions.
            var dx = duck.transform.localPosition.x - Page.WaterGun.transform.localPosition.x;
            // The invariant culture keeps dx's decimal point a dot, so the command reads the same
            // in any locale.
            host.Execute(string.Format(CultureInfo.InvariantCulture, "drag WaterGun {0} 0", dx));
            host.Execute("wait 3");
        }

        [Fact]
        public void SquirtingAVowelDuckDropsItAndFillsAStar()
        {
            var host = Open();
            Assert.Equal(7, Page.DuckSet.Ducks.Count);
            var duck = Page.DuckSet.Ducks.First(Vowel);
            Shoot(host, duck);
            Assert.True(duck.IsDown);
            var look = host.Execute("look");
            Assert.Contains("sprite IdentifyVowelPage/GameDisplay/Units: 1", look);
            Assert.Contains("markedStar", look);
            Assert.Equal(1, Application.AppOptions.Ducks_PassedLevelsToReward);
            Game.NoErrors();
        }

        [Fact]
        public void AConsonantDoesNotCount()
        {
            var host = Open();
            var duck = Page.DuckSet.Ducks.First(d => !Vowel(d));
            host.Execute("look");
            Shoot(host, duck);
            Assert.False(duck.IsDown);
            var mistake = host.Execute("look");
            Assert.Contains("sound Sounds/IdentifyVowel/Ducks_4", mistake);
            Assert.Equal(0, Application.AppOptions.Ducks_PassedLevelsToReward);
            Game.NoErrors();
        }

        [Fact]
        public void ARowHoldsTheVowelsStillNeededForTheCycle()
        {
            Game.Start(true);
            // Set between Start and Restart so that the restarted game loads 10 from the same
            // options file.
            Application.AppOptions.Ducks_PassedLevelsToReward = 10;
            var host = Game.Restart();
            Game.ToStrip(host);
            Game.Do(host, "tap IdentifyVowelButton", "wait 7");
            // With 10 levels already counted, the row must hold exactly 2 vowel ducks.
            Assert.Equal(2, Page.DuckSet.Ducks.Count(Vowel));
            Game.NoErrors();
        }
    }
}
