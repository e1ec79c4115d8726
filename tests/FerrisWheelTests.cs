/*
 * Plays the Ferris-wheel game. The cabin lowest on screen is the one in play, and tapping a kid
 * whose letter matches its correct letter should solve it and turn the wheel. Both the cabin and
 * the kid are recomputed from current positions on every access.
 */
using System.Linq;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.FerrisWheel;
using Phonics.Example;
using UnityEngine;
using Xunit;

namespace Phonics.Tests
{
    public class FerrisWheelTests
    {
        private static FerrisWheelPage Page
        {
            get { return Object.FindObjectsOfType<FerrisWheelPage>()[0]; }
        }

        /// <summary> The cabin at the bottom of the wheel, as the player sees it. </summary>
        private static Cabin Bottom
        {
            // The lowest world y wins, so after the wheel turns a different cabin becomes Bottom.
            get { return Page.Cabins.OrderBy(c => c.transform.position.y).First(); }
        }

        private static Kid KidWith(bool right)
        {
            // Gives the last active kid whose letter equals the bottom cabin's correct letter
            // (right true) or differs from it (right false). Last throws if no kid qualifies.
            return Page.Kids.Last(k => k.IsActive && (k.Letter == Bottom.CorrectLetter) == right);
        }

        private static Host Open()
        {
            var host = Game.AtHub(true);
            Game.Do(host, "tap FerrisWheelButton", "wait 5");
            return host;
        }

        [Fact]
        public void TheRightKidFillsTheBottomCabinAndTheWheelTurns()
        {
            var host = Open();
            // Captured before the tap, because Bottom changes once the wheel turns.
            var cabin = Bottom;
            Assert.Contains("sound Sounds/words/" + cabin.Word, host.Execute("look"));
            // Tapping the kid's Balloon child must solve the cabin just as tapping the kid itself
            // does.
            host.Execute("tap " + KidWith(true).name + "/Balloon");
            host.Execute("wait 8");
            Assert.True(cabin.IsSolved);
            Assert.NotSame(cabin, Bottom);
            var look = host.Execute("look");
            // The solved cabin shows its letter, and its word plays again.
            Assert.Contains("label FerrisWheelPage/Wheel/" + cabin.name + "/Text/Letter: " + cabin.CorrectLetter, look);
            Assert.Contains("sound Sounds/words/" + cabin.Word, look);
            Assert.Contains("markedStar", look);
            Game.NoErrors();
        }

        [Fact]
        public void AWrongKidFillsNothing()
        {
            var host = Open();
            var cabin = Bottom;
            host.Execute("tap " + KidWith(false).name);
            host.Execute("wait 3");
            Assert.False(cabin.IsSolved);
            Assert.Contains("sound Sounds/last_letter_sounds/last_letter_sounds_wrong_baloon2", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void TheBottomCabinIsTheLowestOneAsTheWheelTurns()
        {
            var host = Open();
            host.Execute("tap " + KidWith(true).name);
            host.Execute("wait 8");
            var bottom = Bottom;
            host.Execute("look");
            // Tapping the new bottom cabin replays its word, which shows it is now the one in
            // play.
            host.Execute("tap " + bottom.name);
            Assert.Contains("sound Sounds/words/" + bottom.Word, host.Execute("look"));
            host.Execute("tap " + KidWith(true).name);
            host.Execute("wait 8");
            Assert.True(bottom.IsSolved);
            Game.NoErrors();
        }
    }
}
