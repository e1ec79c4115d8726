/*
 * Tests the sound-learning cube. Horizontal drags on CubeRegion turn it one face at a time, and
 * each face plays its sound. Seeing all four faces of a letter unlocks the next letter, and Next
 * and Prev step through the unlocked letters. Progress is checked again after a restart over the
 * same options file.
 */
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class LearnSoundsTests
    {
        private static Phonics.Example.Host Open()
        {
            var host = Game.AtHub();
            Game.Do(host, "tap LearnSoundsButton", "wait 4", "drag CubeRegion -150 0", "wait 2");
            return host;
        }

        private static string Face(Phonics.Example.Host host)
        {
            var look = host.Execute("look");
            // 44 is the length of the searched prefix, so start lands on the face name, read up to
            // the next newline.
            var start = look.IndexOf("cube LearnSoundsPage/CubeLayout/Table/Cube: ") + 44;
            return look.Substring(start, look.IndexOf('\n', start) - start).Trim();
        }

        [Fact]
        public void SeeingTheFourFacesFinishesTheLetterAndItIsKept()
        {
            var host = Open();
            Assert.Equal("a_1", Face(host));
            for (var face = 2; face <= 4; face++)
            {
                Game.Do(host, "drag CubeRegion -150 0", "wait 2");
                var look = host.Execute("look");
                Assert.Contains("cube LearnSoundsPage/CubeLayout/Table/Cube: a_" + face, look);
                Assert.Contains("sound Sounds/a_" + face, look);
            }
            // The wait lets the finished letter show its star, balloon and Next button before the
            // look.
            Game.Do(host, "wait 4");
            var done = host.Execute("look");
            Assert.Contains("sprite LearnSoundsPage/ProgressBar/ProgressStar(Clone): markedStar", done);
            Assert.Contains("sprite LearnSoundsPage/Balloon_a: baloon_a", done);
            Assert.Contains("sprite LearnSoundsPage/NextButton: next_normal", done);
            Assert.Equal(1, Application.AppOptions.LearnSounds_LastUnlockedLetter);
            Game.NoErrors();

            // Restart keeps the options file, so only the activation dialog is answered again. The
            // cube now opens on b, with the earned star still shown.
            host = Game.Restart();
            Game.ToHub(host);
            Game.Do(host, "wait 6", "tap LearnSoundsButton", "wait 4", "drag CubeRegion -150 0", "wait 2");
            Assert.Equal("b_1", Face(host));
            Assert.Contains("markedStar", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void ASwipePast30DegreesTurnsAFaceAShortOneDoesNotAndATapReplays()
        {
            var host = Open();
            host.Execute("look");
            // A 40-unit drag is too short to turn the face; the later 80-unit drag turns it.
            Game.Do(host, "drag CubeRegion -40 0", "wait 2");
            Assert.Equal("a_1", Face(host));
            // A touch at (640, 400) replays the face's sound, while one at (200, 400) does not.
            Game.Do(host, "touch 640 400", "wait 1");
            Assert.Contains("sound Sounds/a_1", host.Execute("look"));
            Game.Do(host, "touch 200 400", "wait 1");
            Assert.DoesNotContain("sound Sounds/a_1", host.Execute("look"));
            Game.Do(host, "drag CubeRegion -80 0", "wait 2");
            Assert.Equal("a_2", Face(host));

            var hand = Player.Find("LearnSoundsPage/CubeHandHint");
            var shown = 0;
            // Polls 300 steps of 0.05 s, 15 s in all. Each time the hand hint is visible, its
            // screen point must lie on screen, and it must appear at least once.
            for (var i = 0; i < 300; i++)
            {
                host.Execute("wait 0.05");
                if (hand.activeInHierarchy)
                {
                    var point = UICamera.mainCamera.WorldToScreenPoint(hand.transform.position);
                    Assert.InRange(point.x, 0, Screen.width);
                    Assert.InRange(point.y, 0, Screen.height);
                    shown++;
                }
            }
            Assert.True(shown > 0);
            Game.NoErrors();
        }

        [Fact]
        public void NextAndPrevWrapWithinTheUnlockedLetters()
        {
            Game.Start();
            // Index 25 is z here, and all 26 letters are unlocked, so Next from z wraps to a and
            // Prev from a wraps back to z.
            Application.AppOptions.LearnSounds_LastUnlockedLetter = 26;
            Application.AppOptions.LearnSounds_CurrentLetterIndex = 25;
            var host = Game.Restart();
            Game.ToStrip(host);
            Game.Do(host, "tap LearnSoundsButton", "wait 4");
            Assert.Equal("z_2", Face(host));
            Game.Do(host, "tap NextButton", "wait 5");
            Assert.Equal("a_1", Face(host));
            Game.Do(host, "tap PrevButton", "wait 5");
            Assert.Equal("z_1", Face(host));
            Game.NoErrors();
        }
    }
}
