/*
 * Plays the letter-bubbles round through the scripted host with the full version unlocked.
 * OnScreen picks the live bubbles in a band around the screen's middle that do or don't carry the
 * page's current letter, and the tests tap those by name. They check how the round ends either
 * way: by popping the letter's bubbles, which earns a star and a reward count, or by running out
 * of time, which doesn't. They also check that a wrong tap scores nothing and vibrates the device,
 * and that pausing stops spawning.
 */
using System.Linq;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.PopLetterBubbles;
using Phonics.Example;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class PopLetterBubblesTests
    {
        private static Host Open()
        {
            var host = Game.AtHub(true);
            // Eight seconds lets the intro finish before bubbles are counted or tapped.
            Game.Do(host, "tap PopLetterBubblesButton", "wait 8");
            return host;
        }

        private static Bubble[] OnScreen(bool target)
        {
            // Equality binds left to right here, so the test is (bubble letter equals current
            // letter) == target, which lets one helper return either the right or the wrong
            // bubbles. Popped and round bubbles are excluded, and only bubbles within 0.9 world
            // units of y = 0 count, so taps land on bubbles that are in view.
            return Object.FindObjectsOfType<Bubble>().Where(b => !b.IsPopped && !b.IsRoundBubble
                && b.Letter == PopLetterBubblesPage.CurrentLetter.ToString() == target
                && Mathf.Abs(b.transform.position.y) < 0.9f).ToArray();
        }

        private static PopLetterBubblesPage Page
        {
            get { return Object.FindObjectsOfType<PopLetterBubblesPage>()[0]; }
        }

        [Fact]
        public void PoppingTheLettersBubblesEndsTheRoundWithAStar()
        {
            var host = Open();
            var popped = 0;
            // Polls every 0.1 s for at most 400 steps, about 40 s, and stops early once the page
            // turns the round off.
            for (var i = 0; i < 400 && Page.EnablePopLetterBubbles; i++)
            {
                foreach (var bubble in OnScreen(true))
                {
                    host.Execute("tap " + bubble.name);
                    popped++;
                }
                host.Execute("wait 0.1");
            }
            Assert.True(popped > 0);
            Game.Do(host, "wait 3");
            var look = host.Execute("look");
            Assert.Contains("sprite PopLetterBubblesPage/ProgressBar/ProgressStar(Clone): markedStar", look);
            Assert.Contains("sound Sounds/pop", look);
            Assert.Equal(1, Application.AppOptions.Bubbles_PassedLevelsToReward);
            // A round bubble shows up after a won round, which OnScreen always leaves out.
            Assert.Contains(Object.FindObjectsOfType<Bubble>(), b => b.IsRoundBubble);
            Game.NoErrors();
        }

        [Fact]
        public void AWrongLetterDoesNotCount()
        {
            var host = Open();
            host.Execute("look");
            // Waits up to about 10 s for a wrong-letter bubble to come into the band before
            // tapping it.
            for (var i = 0; i < 100 && OnScreen(false).Length == 0; i++)
            {
                host.Execute("wait 0.1");
            }
            host.Execute("tap " + OnScreen(false)[0].name);
            // The wrong tap neither raises the correct count nor pops silently; the host reports a
            // 200 ms vibration.
            Assert.Equal(0, Page.CountCorrectAnswers);
            Assert.Contains("device: vibrate 200 ms", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void TheRoundEndsWhenTheBottleIsEmpty()
        {
            var host = Open();
            Assert.True(Page.EnablePopLetterBubbles);
            // After 8 s of opening plus 27 s the round is still on; four more seconds end it, so
            // the timeout falls between those two checks.
            host.Execute("wait 27");
            Assert.True(Page.EnablePopLetterBubbles);
            host.Execute("look");
            host.Execute("wait 4");
            Assert.False(Page.EnablePopLetterBubbles);
            Assert.Contains("sound Sounds/shared/got0", host.Execute("look"));
            // A round lost on time plays the zero-result sound and adds no level toward the
            // reward.
            Assert.Equal(0, Application.AppOptions.Bubbles_PassedLevelsToReward);
            Game.NoErrors();
        }

        [Fact]
        public void APausedGameSpawnsNoBubblesUntilItResumes()
        {
            var host = Open();
            host.Execute("tap PauseButton");
            // Pausing sets Unity's timeScale to 0, which freezes spawning, so the bubble count
            // stays the same across five seconds of waiting.
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("sprite PopLetterBubblesPage/PauseButton: button_play_normal", host.Execute("look"));
            var count = Object.FindObjectsOfType<Bubble>().Length;
            host.Execute("wait 5");
            Assert.Equal(count, Object.FindObjectsOfType<Bubble>().Length);

            host.Execute("tap PauseButton");
            // Resuming restores timeScale to 1, and within three seconds new bubbles exist again.
            Assert.Equal(1f, Time.timeScale);
            host.Execute("wait 3");
            Assert.True(Object.FindObjectsOfType<Bubble>().Length > count);

            // Leaves from the paused state through Home. The learn-sounds page must still start
            // normally, with its opening sound and without its curtain.
            Game.Do(host, "tap PauseButton", "tap HomeButton", "wait 3", "tap LearnSoundsButton", "wait 6");
            var look = host.Execute("look");
            Assert.Contains("sound Sounds/LearnSounds/turnabcblock", look);
            Assert.DoesNotContain("LearnSoundsPage/Curtain", look);
            Game.NoErrors();
        }
    }
}
