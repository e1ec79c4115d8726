/*
 * Checks how the start menu's store, rating, promotion and quit paths show up in the host's device
 * log. The store stub never completes a purchase, so tapping Yes on the buy offer leaves the full
 * version locked. Only a test started with payment, through Game.AtHub(true), has locks lifted and
 * the FullVersionButton removed. Several steps read the look report for "store:" and "pop-up:"
 * entries to see what reached the device.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Phonics.Tests
{
    public class StoreTests
    {
        [Fact]
        public void TheStoreAnswersUnpaidSoLocksStayUnlessATestPays()
        {
            var host = Game.Start();
            Game.Do(host, "tap FullVersionButton", "wait 1");
            Assert.Single(Object.FindObjectsOfType<ImagePopUp>());
            Game.Do(host, "tap YesButton", "wait 1");
            var look = host.Execute("look");
            Assert.Contains("store: buy full version", look);
            // After Yes, the buy request reaches the store and the pop-up closes, but
            // IsFullVersion stays false.
            Assert.DoesNotContain("pop-up:", look);
            Assert.Contains("sprite StartMenuPage/FullVersionButton: full_version", look);
            Assert.False(ApplicationBase.Current.IsFullVersion);

            Game.ToStrip(host);
            Game.Do(host, "tap BowlingButton", "wait 1");
            Assert.Equal("SelectGamePage", Game.Page);
            Assert.Single(Object.FindObjectsOfType<ImagePopUp>());
            Game.NoErrors();

            // Starting with payment flips IsFullVersion, so the same Bowling button opens its page
            // without a pop-up.
            host = Game.AtHub(true);
            Assert.True(ApplicationBase.Current.IsFullVersion);
            Game.Do(host, "tap BowlingButton", "wait 1");
            Assert.Equal("BowlingPage", Game.Page);
            Game.Do(host, "back", "wait 1", "back", "wait 1");
            Assert.DoesNotContain("FullVersionButton", host.Execute("look"));
        }

        [Fact]
        public void RateUsNextStepAndMoreGamesReachTheDevice()
        {
            var host = Game.Start();
            host.Execute("look");
            host.Execute("tap RateUsButton");
            // One tap on rate-us sends nothing to the store; the request appears after three taps
            // in all.
            Assert.DoesNotContain("store: rate this app", host.Execute("look"));
            Game.Do(host, "tap RateUsButton", "tap RateUsButton");
            Assert.Contains("store: rate this app", host.Execute("look"));

            Game.Do(host, "tap NextStepButton", "wait 1");
            Assert.Contains("pop-up: NextStepPopUp(Clone)", host.Execute("look"));
            Game.Do(host, "tap YesButton", "wait 1");
            var look = host.Execute("look");
            // Yes on the next-step pop-up asks the store to show the reading app and closes the
            // pop-up. The cross button closes it without a store request.
            Assert.Contains("store: show kids.reading.free", look);
            Assert.DoesNotContain("pop-up:", look);
            Game.Do(host, "tap NextStepButton", "wait 1", "tap CancelCrossButton", "wait 1");
            Assert.DoesNotContain("pop-up:", host.Execute("look"));

            Game.Do(host, "tap MoreGamesButton", "wait 1");
            look = host.Execute("look");
            Assert.Equal("MoreGamesPage", Game.Page);
            Assert.Contains("label MoreGamesPage/MoreGames(Clone)/Items/reading: Reading", look);
            Assert.Contains("label MoreGamesPage/MoreGames(Clone)/Items/counting: Counting", look);
            // Tapping a more-games item by name sends that app's store request.
            Game.Do(host, "tap spelling");
            Assert.Contains("store: show kids.spelling.free", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void BackOnTheStartMenuPromotesAnAppNotShownBeforeThenQuits()
        {
            var host = Game.Start();
            // Back on the start menu doesn't quit at first; it shows a promotion image.
            Game.Do(host, "back", "wait 1");
            Assert.False(Player.QuitRequested);
            Assert.Contains("texture StartMenuPage/ImagePopUp(Clone)/Image: Promotion/reading", host.Execute("look"));
            Assert.Contains("the game quit", host.Execute("tap CancelButton"));

            host = Game.Restart();
            Game.Do(host, "back", "wait 1");
            // After the restart the promotion shown is a different app, spelling, so apps shown
            // before are skipped. Either cancel or a second back then quits.
            Assert.Contains("texture StartMenuPage/ImagePopUp(Clone)/Image: Promotion/spelling", host.Execute("look"));
            Game.Do(host, "back", "wait 1");
            Assert.Contains("the game quit", host.Execute("back"));
            Game.NoErrors();
        }
    }
}
