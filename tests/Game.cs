using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.Scripts;
using Phonics.Example;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Phonics.Tests
{
    /// <summary> Starts the game through the example's host, as a player would, on fresh or kept options. </summary>
    internal static class Game
    {
        /// <summary> A first start; paid: the store answers that the full version was bought. </summary>
        public static Host Start(bool paid = false)
        {
            // Every Start points the options at a new temp file so tests share no saved progress.
            // Restart keeps the same file.
            Environment.SetEnvironmentVariable("PHONICS_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "phonics-tests-" + Guid.NewGuid() + ".json"));
            // A static flag that stays set until the next Start.
            DesktopNativePlugin.Paid = paid;
            return Restart();
        }

        /// <summary> The program started again over the same options file. </summary>
        public static Host Restart()
        {
            // Clears the private static singleton so the new host builds it again from the options
            // file instead of keeping the last run's state.
            typeof(RewardsDataManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            var host = new Host();
            host.Start();
            return host;
        }

        /// <summary> From the start menu to the hub's strip, choosing the first platform on the way. </summary>
        public static Host AtHub(bool paid = false)
        {
            var host = Start(paid);
            ToStrip(host);
            return host;
        }

        /// <summary> From the start menu to the hub on its first visit: the activation dialog gets a code it refuses, then the first platform is chosen. </summary>
        public static void ToStrip(Host host)
        {
            ToHub(host);
            Do(host, "tap Platform1", "tap DoneButton", "wait 6");
        }

        /// <summary> From the start menu to the hub, where the activation dialog, asked once a launch, gets a code it refuses. </summary>
        public static void ToHub(Host host)
        {
            Do(host, "tap PlayButton", "wait 2", "code NOT-A-CODE", "tap OkButton", "wait 2");
        }

        public static void Do(Host host, params string[] commands)
        {
            foreach (var command in commands)
            {
                host.Execute(command);
            }
        }

        public static string Page
        {
            get { return ApplicationBase.NavigationController.ActivPage().name; }
        }

        public static bool Playing(string clip)
        {
            // Clip names carry the "Sounds/" prefix, so callers pass only the rest of the path.
            return ApplicationBase.Current.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == "Sounds/" + clip && s.isPlaying);
        }

        public static void NoErrors()
        {
            Assert.Empty(Player.Errors);
        }
    }
}
