/*
 * Plays the bowling game through the host. It reads the current card task from the page's private
 * fields by reflection, rolls to a lane whose picture does or does not rhyme with the card, and
 * then checks the sounds, stars, saved counter and ball. The last test calls the task generator
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.Bowling;
using Phonics.Example;
using UnityEngine;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class BowlingTests
    {
        private static BowlingPage Page
        {
            get { return Object.FindObjectsOfType<BowlingPage>()[0]; }
        }

        private static BowlingCardTask Task
        {
            get
            {
                // Both private fields are read again on every access, so Task always names the
                // current task. A caller that compares before and after must keep the earlier
                // object itself.
                var tasks = (List<BowlingCardTask>)typeof(BowlingPage).GetField("_cardTasks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Page);
                return tasks[(int)typeof(BowlingPage).GetField("_currentTaskIndex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Page)];
            }
        }

        /// <summary> The lane whose picture rhymes with the card, or another one. </summary>
        private static string Lane(bool rhymes)
        {
            // Gives the name of the first target whose answer Task.Match accepts (rhymes true) or
            // rejects (false), ready for a tap command.
            return Page.TargetPositions.First(t => Task.Match(t.Answer.Value) == rhymes).name;
        }

        private static Host Open()
        {
            var host = Game.AtHub(true);
            Game.Do(host, "tap BowlingButton", "wait 3");
            return host;
        }

        [Fact]
        public void RollingToTheRhymingPictureFillsAStarAndBringsTheNextCard()
        {
            var host = Open();
            // Kept before the roll, because Task moves on once the answer is accepted, and the
            // NotSame check relies on that.
            var task = Task;
            var card = task.WordForCard;
            host.Execute("tap Cards");
            Assert.Contains("sound Sounds/words/" + card, host.Execute("look"));

            host.Execute("tap " + Lane(true));
            host.Execute("wait 8");
            var look = host.Execute("look");
            Assert.Contains("sound Sounds/Bowling/rhyme_", look);
            Assert.Contains("markedStar", look);
            Assert.Contains("sprite BowlingPage/GameDisplay: 1", look);
            Assert.Equal(1, Application.AppOptions.Bowling_PassedLevelsToReward);
            Assert.NotSame(task, Task);
            Assert.Equal(4, Page.Cards.Count(c => c.gameObject.activeSelf));
            Game.NoErrors();
        }

        [Fact]
        public void AWrongPictureBringsTheBallBackAndFillsNothing()
        {
            var host = Open();
            var card = Task.WordForCard;
            host.Execute("tap " + Lane(false));
            host.Execute("wait 5");
            // After a wrong roll the ball must be back at its start, (0, -300, 0) in local units.
            Assert.Equal(new Vector3(0, -300, 0), Page.CurrentBall.transform.localPosition);
            Assert.Contains("sound Sounds/shared/incorrect_", host.Execute("look"));
            Assert.Equal(0, Application.AppOptions.Bowling_PassedLevelsToReward);
            Assert.Equal(card, Task.WordForCard);
            Game.NoErrors();
        }

        [Fact]
        public void AnUpwardSwipeRollsTheBallAndADownwardOneDoesNot()
        {
            var host = Open();
            // A drag with negative y must leave the ball still, while the later positive-y drag
            // must set it rolling.
            host.Execute("drag Ball 0 -200");
            Assert.False(Page.CurrentBall.IsAnimated);
            host.Execute("drag Ball 0 250");
            Assert.True(Page.CurrentBall.IsAnimated);
            Game.NoErrors();
        }

        [Fact]
        public void TheRightAnswerNeverStandsInThePreviousTasksSlot()
        {
            // Never reset between batches, so the slot must also change from the last task of one
            // batch to the first of the next. For example, slots 0, 2, 1 pass, but 1 followed by 1
            // fails.
            var previous = -1;
            for (var i = 0; i < 50; i++)
            {
                foreach (var task in BowlingCardTask.GenerateTasks(6))
                {
                    // Index of the first answer word that Match accepts; it is -1 when none does,
                    // which InRange rejects.
                    var slot = System.Array.FindIndex(task.WordsForAnswers, task.Match);
                    Assert.InRange(slot, 0, 2);
                    Assert.NotEqual(previous, slot);
                    previous = slot;
                }
            }
        }
    }
}
