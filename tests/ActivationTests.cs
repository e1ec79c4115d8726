/*
 * Drives the promo-code dialog through the example host and checks that a refused code leaves the
 * copy unactivated. One test types an unknown code; the other writes a promo-code table holding
 * only an expired entry, then puts the shipped table back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Assets.FenvilorLib.Unity3D.Application;
using UnityEngine;
using Xunit;

namespace Phonics.Tests
{
    public class ActivationTests
    {
        [Fact]
        public void AnUnknownCodeIsRefusedAndTheCopyStaysUnactivated()
        {
            var host = Game.Start();
            Game.Do(host, "tap PlayButton", "wait 2");
            Assert.Contains("device: promo-code dialog", host.Execute("look"));
            Game.Do(host, "code HELLO-123");
            var look = host.Execute("look");
            Assert.Contains("label SelectGamePage/TextPopUp(Clone)/Header/Title: Invalid activation code", look);
            Game.Do(host, "tap OkButton", "wait 1");
            Assert.DoesNotContain("pop-up:", host.Execute("look"));
            // Both flags are read after the pop-up is closed, so neither the refusal nor its
            // dismissal activates the game.
            Assert.False(ApplicationBase.Options.IsActivated);
            Assert.False(ApplicationBase.Current.IsFullVersion);

            // A trip into a game and back must not bring the dialog up again.
            Game.Do(host, "tap Platform1", "tap DoneButton", "wait 6", "tap LearnSoundsButton", "wait 4", "tap HomeButton", "wait 6");
            var hub = host.Execute("look");
            Assert.Contains("page: SelectGamePage", hub);
            Assert.DoesNotContain("device: promo-code dialog", hub);
            Game.NoErrors();
        }

        [Fact]
        public void AnExpiredCodeIsRefusedWithItsMessage()
        {
            var file = Path.Combine(Resources.Root, "promo_codes.json");
            // Read before the try so the finally can restore the shipped table even when an
            // assertion fails.
            var shipped = File.ReadAllText(file);
            try
            {
                // Entries are keyed by the lowercase hex SHA-1 of the code's Latin-1 bytes. The
                // code is typed in lower case below, so the expired message also shows that input
                // is brought to this form before hashing.
                var hash = BitConverter.ToString(SHA1.HashData(Encoding.Latin1.GetBytes("SCHOOL-2015"))).Replace("-", string.Empty).ToLower();
                File.WriteAllText(file, "{\"" + hash + "\": \"2015-12-31\"}");
                var host = Game.Start();
                Game.Do(host, "tap PlayButton", "wait 2", "code school-2015");
                Assert.Contains("label SelectGamePage/TextPopUp(Clone)/Header/Title: Activation code has expired", host.Execute("look"));
                Assert.False(ApplicationBase.Options.IsActivated);
                Game.NoErrors();
            }
            finally
            {
                File.WriteAllText(file, shipped);
            }
        }
    }
}
