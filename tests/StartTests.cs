/*
 * Covers the start menu and the first trip to the hub: the music toggle survives a restart,
 * choosing a platform is stored and reveals the activity strip, and free activities open while
 * locked ones bring up a pop-up. State that must persist is checked by calling Game.Restart and
 * looking again.
 */
using Assets.FenvilorLib.Unity3D.Popup;
using Application = Assets.Scripts.Application;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Phonics.Tests
{
    public class StartTests
    {
        [Fact]
        public void MusicChoiceIsKeptAcrossARestart()
        {
            var host = Game.Start();
            Assert.Equal("StartMenuPage", Game.Page);
            Assert.True(Game.Playing("music/background_music"));
            // With one argument the host answers with a usage message for touch, since it needs X
            // and Y.
            Assert.Equal("touch takes X Y", host.Execute("touch 5"));
            Assert.Contains("sound_on_normal", host.Execute("look"));

            host.Execute("tap MusicButton");
            Assert.Contains("sprite StartMenuPage/MusicButton: sound_off_normal", host.Execute("look"));
            Assert.False(Game.Playing("music/background_music"));

            // The music-off sprite and the silent background after Restart show that the choice
            // was stored. The FullVersionButton stays because Game.Start was called without
            // payment.
            host = Game.Restart();
            Assert.Contains("sprite StartMenuPage/MusicButton: sound_off_normal", host.Execute("look"));
            Assert.False(Game.Playing("music/background_music"));
            Assert.Contains("FullVersionButton", host.Execute("look"));
            Game.NoErrors();
        }

        [Fact]
        public void ChoosingAPlatformStoresItAndShowsTheStrip()
        {
            var host = Game.Start();
            Game.Do(host, "tap PlayButton", "wait 2");
            Assert.Equal("SelectGamePage", Game.Page);
            Assert.True(Player.Find("SelectPlatformMenu").activeInHierarchy);
            // Until a platform is chosen, the hub shows the platform menu in place of the strip.
            Assert.False(Player.Find("StripGamesButtons").activeInHierarchy);
            // An invalid code entry leaves the menu up and plays the float-select prompt again.
            Game.Do(host, "code NOT-A-CODE", "tap OkButton", "wait 2");
            Assert.Contains("sound Sounds/Rewards/Rewards_Float_Select", host.Execute("look"));

            // Confirming Platform2 stores id "2" and clears the need-to-choose flag, which is why
            // the strip shows again after the restart.
            Game.Do(host, "tap Platform2", "tap DoneButton", "wait 6");
            Assert.Equal("2", Application.AppOptions.Rewards_CurrentPlatformId);
            Assert.False(Application.AppOptions.Rewards_NeedChoosePlatform);
            Assert.True(Player.Find("StripGamesButtons").activeInHierarchy);
            Assert.False(Player.Find("SelectPlatformMenu").activeInHierarchy);

            host = Game.Restart();
            Game.ToHub(host);
            Assert.True(Player.Find("StripGamesButtons").activeInHierarchy);
            Game.NoErrors();
        }

        [Fact]
        public void AFreeActivityOpensAndALockedOneOffersTheFullVersion()
        {
            var host = Game.AtHub();
            var hub = host.Execute("look");
            // Without the full version, the bubbles button shows the locked texture and tapping it
            // stays on the hub with one image pop-up; back closes it.
            Assert.Contains("texture SelectGamePage/StripGamesButtons/Strip/PopLetterBubblesButton: Images/SelectGame/locked", hub);
            Assert.Contains("animator SelectGamePage/StripGamesButtons/Strip/LearnSoundsButton: on", hub);

            host.Execute("tap PopLetterBubblesButton");
            Assert.Equal("SelectGamePage", Game.Page);
            Assert.Single(Object.FindObjectsOfType<ImagePopUp>());

            Game.Do(host, "back", "wait 1");
            Assert.Empty(Object.FindObjectsOfType<ImagePopUp>());

            Game.Do(host, "tap LearnSoundsButton", "wait 1");
            Assert.Equal("LearnSoundsPage", Game.Page);
            Game.Do(host, "back", "wait 1");
            Assert.Equal("SelectGamePage", Game.Page);
            Game.NoErrors();
        }
    }
}
