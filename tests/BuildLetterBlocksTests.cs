/*
 * Exercises the letter-cube builder. Stickers are dragged from the tray onto the cube's facing
 * side, the cube turns on horizontal drags over CubeRegion, and the facing side is read back from
 * the host's "look" text. The tests check which drops fill a face, that four filled faces finish
 * and save a letter, and that the tray's answer manager keeps confusable letters apart.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.BuildBlocks;
using Phonics.Example;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class BuildLetterBlocksTests
    {
        private static Host Open()
        {
            var host = Game.AtHub();
            Game.Do(host, "tap BuildLetterBlocksButton", "wait 6", "touch 640 460", "wait 2");
            return host;
        }

        private static string Face(Host host)
        {
            return Face(host.Execute("look"));
        }

        private static string Face(string look)
        {
            // 50 is the length of the searched prefix, so start lands on the face name, which runs
            // to the next newline.
            var start = look.IndexOf("cube BuildLetterBlocksPage/CubeLayout/Table/Cube: ") + 50;
            return look.Substring(start, look.IndexOf('\n', start) - start).Trim();
        }

        /// <summary> Drags the tray's sticker with that picture onto the cube. </summary>
        private static void DragToCube(Host host, string picture)
        {
            // The sticker is found by its picture Name, but the drag command needs its GameObject
            // name.
            var answer = Object.FindObjectsOfType<CubeAnswer>().First(a => a.Name == picture);
            var x = answer.transform.localPosition.x;
            // Dragging by -x cancels the sticker's horizontal offset and lifts it 386 onto the
            // cube. The invariant culture keeps the decimal point in x a dot in any locale.
            host.Execute(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} 386", answer.name, -x));
            host.Execute("wait 3");
        }

        private static string Wrong(string picture)
        {
            return Object.FindObjectsOfType<CubeAnswer>().First(a => a.Name != picture).Name;
        }

        [Fact]
        public void TheRightStickerFillsTheEmptyFace()
        {
            var host = Open();
            // cube_bg is what an empty face shows.
            Assert.Equal("cube_bg", Face(host));
            DragToCube(host, "a_2");
            var look = host.Execute("look");
            Assert.Equal("a_2", Face(look));
            Assert.Contains("sound Sounds/first_letter_sound/first_letter_sound_item_place_to_cube_CORRECTED", look);
            Game.NoErrors();
        }

        [Fact]
        public void AWrongStickerAndAFilledFaceSendTheStickerBack()
        {
            var host = Open();
            var wrong = Wrong("a_2");
            DragToCube(host, wrong);
            Assert.Equal("cube_bg", Face(host));
            // The sticker's world y, scaled by 400 and compared at zero decimal places, must be
            // back at -290.
            Assert.Equal(-290f, Object.FindObjectsOfType<CubeAnswer>().First(a => a.Name == wrong).transform.position.y * 400, 0);

            DragToCube(host, "a_2");
            Assert.Equal("a_2", Face(host));
            host.Execute("look");
            // Dropped on the face already holding a_2, a_3 must not replace it. The hint sound
            // plays instead, and no letter is unlocked.
            DragToCube(host, "a_3");
            var look = host.Execute("look");
            Assert.Equal("a_2", Face(look));
            Assert.Contains("sound Sounds/BuildLetterBlocks/empty_side_hint", look);
            Assert.Equal(0, Application.AppOptions.BuildBlocks_LastUnlockedLetter);
            Game.NoErrors();
        }

        [Fact]
        public void FourFilledFacesFinishTheLetter()
        {
            var host = Open();
            DragToCube(host, "a_2");
            Assert.Contains("sound Sounds/BuildLetterBlocks/turn_the_letter_cube", host.Execute("look"));
            // A right drag turns to the side showing a_1 and plays its sound. Two left drags then
            // pass a_2 and reach the next empty face.
            Game.Do(host, "drag CubeRegion 150 0", "wait 2");
            var turned = host.Execute("look");
            Assert.Equal("a_1", Face(turned));
            Assert.Contains("sound Sounds/a_1", turned);
            Game.Do(host, "drag CubeRegion -150 0", "wait 2", "drag CubeRegion -150 0", "wait 2");
            DragToCube(host, "a_3");
            Game.Do(host, "drag CubeRegion -150 0", "wait 2");
            DragToCube(host, "a_4");
            // The wait lets the letter finish before the check: lamp_a is on, lamp_b is still off,
            // and both saved counters are at 1.
            Game.Do(host, "wait 4");

            var look = host.Execute("look");
            Assert.Contains("sprite BuildLetterBlocksPage/Lamps/Lamp_a: lamp_on", look);
            Assert.Contains("sprite BuildLetterBlocksPage/Lamps/Lamp_b: lamp_off", look);
            Assert.Contains("markedStar", look);
            Assert.Equal(1, Application.AppOptions.BuildBlocks_LastUnlockedLetter);
            Assert.Equal(1, Application.AppOptions.BuildBlocks_PassedLettersCountToReward);
            Game.NoErrors();
        }

        [Fact]
        public void TheTrayNeverOffersConfusableLettersTogether()
        {
            var host = Game.AtHub();
            // Looked up before the page opens and then called directly, with no sticker dropped.
            var manager = Player.Find("BuildLetterBlocksPage/GameLayout/Answers").GetComponent<AnswersManager>();
            Game.Do(host, "tap BuildLetterBlocksButton", "wait 6");
            var letters = Enumerable.Range('a', 26).Select(c => ((char)c).ToString()).ToList();
            var pairs = new Dictionary<string, string> { { "c", "k" }, { "k", "c" }, { "a", "x" }, { "x", "a" } };
            for (var i = 0; i < 40; i++)
            {
                // i % 4 walks the four pairs in turn, so each one is tried ten times over the 40
                // rounds.
                var pair = pairs.ElementAt(i % 4);
                manager.ShowAnswers(pair.Key, 2, "{0}_{1}", "Images/LearnSounds/Cube/", letters, null);
                host.Execute("wait 1.2");
                var offered = manager.CurrentAnswers.Answers.Select(a => a.Letter).ToList();
                Assert.Contains(pair.Key, offered);
                // The key letter must always be offered, and its confusable partner never
                // alongside it.
                Assert.DoesNotContain(pair.Value, offered);
            }
        }
    }
}
