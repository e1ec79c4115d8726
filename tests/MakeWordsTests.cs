/*
 * Exercises the make-words page through a scripted host that takes text commands such as tap,
 * drag, wait and look, where look returns a text report of sounds, sprites and textures. Each test
 * opens the page from the hub with the full version, reads the live page object through Page, and
 * checks snapping, word sounds, the reward counters and word-list navigation. DragToSlot turns a
 * piece's slot position into a relative drag command, so the tests can drop pieces exactly on
 * their slots or a set distance from them.
 */
using System.Globalization;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.MakeWords;
using Phonics.Example;
using UnityEngine;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class MakeWordsTests
    {
        private static MakeWordsPage Page
        {
            // Takes the first page found, so it throws unless the page is already open.
            get { return Object.FindObjectsOfType<MakeWordsPage>()[0]; }
        }

        private static Host Open(string wait)
        {
            var host = Game.AtHub(true);
            // The wait command passed in sets how long the page may settle after opening; a short
            // wait leaves the pieces still moving in.
            Game.Do(host, "tap MakeWordsButton", wait);
            return host;
        }

        /// <summary> Drags the N-th piece by an offset from its own slot. </summary>
        private static void DragToSlot(Host host, int index, float offsetX)
        {
            var piece = Page.Pieces[index];
            var position = piece.transform.localPosition;
            // The host numbers pieces from 1, so index 0 becomes "#1". The drag is relative:
            // target minus current local position, plus offsetX. For example, a target x of 100, a
            // current x of 40 and an offset of 0 give a drag of 60. InvariantCulture keeps the
            // decimal point a dot in the command text.
            host.Execute(string.Format(CultureInfo.InvariantCulture, "drag Pieces/Piece(Clone)#{0} {1} {2}", index + 1,
                piece.TargetPosition.x + offsetX - position.x, piece.TargetPosition.y - position.y));
        }

        [Fact]
        public void DraggingEveryPieceOntoItsSlotFinishesTheWord()
        {
            var host = Open("wait 4");
            Assert.Equal("ant", Page.CurrentWord);
            for (var i = 0; i < 3; i++)
            {
                DragToSlot(host, i, 0);
                // A snap is checked one second after each drop, so the first word, "ant", needs
                // three pieces.
                host.Execute("wait 1");
                Assert.True(Page.Pieces[i].IsSnapped);
            }
            // Eight seconds lets the completion sequence finish, so the last letter's sound, the
            // word sound, the star and the answer picture all appear in one report.
            host.Execute("wait 8");
            var look = host.Execute("look");
            Assert.Contains("sound Sounds/MakeWords/letters/t", look);
            Assert.Contains("sound Sounds/words/ant", look);
            Assert.Contains("markedStar", look);
            Assert.Contains("texture MakeWordsPage/GameLayout/Answer: Images/MakeWords/Answers/ant", look);
            Assert.DoesNotContain("sprite MakeWordsPage/Curtain", look);
            Assert.Equal(1, Application.AppOptions.MakeWords_PassedLevelsToReward);
            // A fresh OptionsProvider reads the stored value, so this checks that the next word
            // index was saved and not only held in memory.
            Assert.Equal(1, new Assets.Scripts.OptionsProvider().MakeWords_WordToOpenIndex);

            host.Execute("tap Answer");
            Assert.Contains("sound Sounds/words/ant", host.Execute("look"));
            // Once the word is done, tapping a piece still plays that piece's own letter sound.
            host.Execute("tap Pieces/Piece(Clone)#1");
            host.Execute("wait 0.5");
            Assert.Contains("sound Sounds/MakeWords/letters/a", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void APieceIsNotTakenBeforeItArrivesAndStaysWhereItIsDroppedOffItsSlot()
        {
            // Opening with only half a second to wait catches the pieces before they reach their
            // places.
            var host = Open("wait 0.5");
            var early = Page.Pieces[2].transform.position;
            // A drag during the arrival animation is ignored, so the piece is not snapped, and
            // after four seconds it has moved on anyway.
            DragToSlot(host, 2, 0);
            Assert.False(Page.Pieces[2].IsSnapped);
            host.Execute("wait 4");
            Assert.NotEqual(early, Page.Pieces[2].transform.position);
            Assert.False(Page.Pieces[2].IsSnapped);

            // Dropping 420 units right of the slot leaves the piece where it landed. The precision
            // of 0 compares x rounded to whole units.
            DragToSlot(host, 0, 420);
            host.Execute("wait 1");
            Assert.False(Page.Pieces[0].IsSnapped);
            Assert.Equal(Page.Pieces[0].TargetPosition.x + 420, Page.Pieces[0].transform.localPosition.x, 0);
            Assert.Contains("NextButton", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void NextWrapsAtTheEndOfTheWordList()
        {
            Game.Start(true);
            // The stored index is written before Restart so the page opens at index 35, which is
            // "sand". The test treats it as the end of the list, so Next wraps to "ant" and Prev
            // wraps back.
            new Assets.Scripts.OptionsProvider().MakeWords_WordToOpenIndex = 35;
            var host = Game.Restart();
            Game.ToStrip(host);
            Game.Do(host, "tap MakeWordsButton", "wait 4");
            Assert.Equal("sand", Page.CurrentWord);
            Game.Do(host, "tap NextButton", "wait 4");
            Assert.Equal("ant", Page.CurrentWord);
            Game.Do(host, "tap PrevButton", "wait 4");
            Assert.Equal("sand", Page.CurrentWord);
            Game.NoErrors();
        }
    }
}
