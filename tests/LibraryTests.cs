using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.Scripts;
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
            Environment.SetEnvironmentVariable("PHONICS_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "phonics-tests-" + Guid.NewGuid() + ".json"));
            Player.Reset();
        }

        private static void Run(float seconds)
        {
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
            storyboard.Completed += (s, a) => completed++;

            Run(0.45f);
            Assert.Empty(values);
            Run(0.6f);
            Assert.Equal(0, completed);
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
            Assert.Equal(0, silent);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void NavigationGoesForwardAndBackAndBackClosesAPopUpFirst()
        {
            var first = Page("First");
            var second = Page("Second");
            var popUpPrefab = new GameObject("PopUp");
            popUpPrefab.AddComponent<SimpleImagePopUp>();
            Player.MakeAsset(popUpPrefab);
            var app = new GameObject("Application");
            app.SetActive(false);
            app.AddComponent<Assets.Scripts.Application>().StartPage = first;
            app.SetActive(true);
            Run(0.1f);
            Assert.Same(first, ApplicationBase.NavigationController.ActivPage());

            ApplicationBase.NavigationController.NavitageTo(second);
            Assert.False(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);
            var popUp = second.CreateSimpleImagePopUp(popUpPrefab);
            Run(0.1f);

            ApplicationBase.NavigationController.GoBack();
            Run(0.1f);
            Assert.True(popUp == null);
            Assert.Same(second, ApplicationBase.NavigationController.ActivPage());

            ApplicationBase.NavigationController.GoBack();
            Run(0.1f);
            Assert.Same(first, ApplicationBase.NavigationController.ActivPage());
            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);
            Assert.Single(NavigationController.Pages);
        }

        [Fact]
        public void OptionsAreKeptAcrossARestart()
        {
            var options = new OptionsProvider();
            Assert.True(options.PlayBackgroundSound);
            options.PlayBackgroundSound = false;
            options.Rewards_CurrentPlatformId = "2";
            options.LearnSounds_CurrentLetterIndex = 5;

            Player.Reset();
            var restarted = new OptionsProvider();

            Assert.False(restarted.PlayBackgroundSound);
            Assert.Equal("2", restarted.Rewards_CurrentPlatformId);
            Assert.Equal(5, restarted.LearnSounds_CurrentLetterIndex);
        }

        private static PageBase Page(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<PageBase>();
        }
    }
}
