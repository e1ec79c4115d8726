/*
 * Steps the engine frame by frame to check the timing of DispatcherTimer and Storyboard: when
 * ticks and completions fire, how looped and restarted timers count, and that stopped or destroyed
 * storyboards stay silent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Phonics.Tests
{
    public class LibraryTests
    {
        public LibraryTests()
        {
            // xUnit builds a new instance for each test, so every test starts from a reset Player.
            Player.Reset();
        }

        private static void Run(float seconds)
        {
            // Advances in 0.02 s frames until t reaches seconds. Float accumulation can add one
            // frame.
            for (var t = 0f; t < seconds; t += 0.02f)
            {
                Player.Frame(0.02f);
            }
        }

        [Fact]
        public void TimerFiresOnceLoopsAndRestartsFromItsTick()
        {
            var go = new GameObject("timers");
            var once = go.AddComponent<DispatcherTimer>();
            var looped = go.AddComponent<DispatcherTimer>();
            var restarted = go.AddComponent<DispatcherTimer>();
            int onceTicks = 0, loopedTicks = 0, restartedTicks = 0;
            once.Interval = looped.Interval = restarted.Interval = TimeSpan.FromSeconds(0.5);
            looped.IsLooped = true;
            once.Tick += (s, a) => onceTicks++;
            looped.Tick += (s, a) => loopedTicks++;
            // Stopping and beginning again inside its own Tick restarts the count from each tick,
            // so this timer fires when the looped one does.
            restarted.Tick += (s, a) =>
            {
                restartedTicks++;
                restarted.Stop();
                restarted.Begin();
            };
            once.Begin();
            looped.Begin();
            restarted.Begin();

            Run(0.4f);
            Assert.Equal(0, onceTicks);
            // About 2.1 s in all, so the 0.5 s interval passes four times; the one-shot timer
            // ticks once and disables itself.
            Run(1.7f);

            Assert.Equal(1, onceTicks);
            Assert.False(once.IsEnabled);
            Assert.Equal(4, loopedTicks);
            Assert.Equal(4, restartedTicks);
            Assert.True(restarted.IsEnabled);
        }

        [Fact]
        public void StoryboardWaitsItsDelayReversesCompletesOnceAndCancelsSilently()
        {
            var go = new GameObject("animated");
            var values = new List<float>();
            var delayed = new DoubleAnimation { From = 0, To = 10, Duration = TimeSpan.FromSeconds(0.5), BeginTime = TimeSpan.FromSeconds(-0.5), AutoReverse = true };
            delayed.Tick += v => values.Add((float)v);
            var storyboard = go.AddComponent<Storyboard>();
            storyboard.Children.Add(delayed);
            var completed = 0;
            storyboard.Begin();
            // Subscribed after Begin, yet still counted when completion comes.
            storyboard.Completed += (s, a) => completed++;

            Run(0.45f);
            Assert.Empty(values);
            Run(0.6f);
            Assert.Equal(0, completed);
            // Near 10 but not complete, since AutoReverse still has the way back to run. After 0.5
            // s more it completes once, ending at 0.
            Assert.True(values.Max() > 9.5f);
            Run(0.5f);
            Assert.Equal(1, completed);
            Assert.Equal(0f, values[values.Count - 1], 3);

            var stopped = go.AddComponent<Storyboard>();
            var destroyed = go.AddComponent<Storyboard>();
            var silent = 0;
            foreach (var board in new[] { stopped, destroyed })
            {
                board.Children.Add(new DoubleAnimation { From = 0, To = 1, Duration = TimeSpan.FromSeconds(0.2) });
                board.Completed += (s, a) => silent++;
                board.Begin();
            }
            stopped.Stop();
            UnityEngine.Object.Destroy(destroyed);
            Run(1);
            // Neither cancelled storyboard raises Completed, and the first one does not complete
            // again.
            Assert.Equal(0, silent);
            Assert.Equal(1, completed);
        }
    }
}
