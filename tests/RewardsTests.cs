/*
 * Covers the sticker rewards: winning an activity gives a sticker that is dragged onto the current
 * platform, then saved, moved, refused or completed. WithStickers sets the stored options directly
 * before a restart, so each test starts with platform "1" chosen and a known set of stickers
 * already attached. WinLearnSounds then earns the learn-sounds sticker, whose activity id is "1",
 * and DropOnPlatform drags a tray sticker to a fixed point on the platform. The tests read the
 * result both from the host's look report and from RewardsDataManager's in-memory platform.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Pages.Rewards;
using Phonics.Example;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using Application = Assets.Scripts.Application;

namespace Phonics.Tests
{
    public class RewardsTests
    {
        /// <summary> A fresh game whose first platform already holds stickers won by these activities; paid: the full version was bought. </summary>
        private static Host WithStickers(bool paid, params int[] activities)
        {
            Game.Start(paid);
            // Skipping platform choice and fixing the id means the hub opens straight to the
            // activity strip with platform "1" active.
            Application.AppOptions.Rewards_NeedChoosePlatform = false;
            Application.AppOptions.Rewards_CurrentPlatformId = "1";
            // Preset so that the single letter WinLearnSounds finishes brings the player to the
            // decorating page.
            Application.AppOptions.LearnSounds_PassedLettersCountToReward = 4;
            var ids = new[] { "castle_flag", "castle_tower", "castle_gate", "castle_window", "castle_knight", "castle_dragon", "castle_crown", "castle_shield" };
            // Builds the stored JSON by hand. For activity a, the sticker is ids[a - 1], placed at
            // x = a*40 - 200 with depth a + 3; for example, a = 2 gives castle_tower at (-120, 0),
            // depth 5. With no activities the list is empty, so the platform starts bare. The ids
            // array holds eight entries, so a must be 1 to 8.
            Application.AppOptions.Rewards_Decorations = "[{\"id\":\"1\",\"decorations\":[" + string.Join(",", activities.Select(a =>
                "{\"id\":\"" + ids[a - 1] + "\",\"attachedPosition\":[" + (a * 40 - 200) + ",0],\"depth\":" + (a + 3) + ",\"activityId\":\"" + a + "\"}").ToArray()) + "]}]";
            var host = Game.Restart();
            Game.ToHub(host);
            Game.Do(host, "wait 6");
            return host;
        }

        /// <summary> Finishes a letter that completes the learn-sounds cycle and waits on the decorating page. </summary>
        private static void WinLearnSounds(Host host)
        {
            Game.Do(host, "tap LearnSoundsButton", "wait 4");
            for (var i = 0; i < 4; i++)
            {
                // Each of the four drags flips the cube once, with two seconds to animate.
                Game.Do(host, "drag CubeRegion -150 0", "wait 2");
            }
            Game.Do(host, "wait 8");
        }

        private static void DropOnPlatform(Host host, string sticker, float dy)
        {
            var item = Player.Find("Tray/decoration" + sticker);
            // The drag end is computed from the sticker's world position scaled by 400, aiming at
            // x = 300 and the given dy. For example, a sticker at world x 0.5 is dragged by 300 -
            // 200 = 100.
            var dx = 300 - item.transform.position.x * 400;
            host.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag Tray/decoration{0} {1} {2}", sticker, dx, dy - item.transform.position.y * 400));
            host.Execute("wait 2");
        }

        [Fact]
        public void AWonStickerDroppedOnThePlatformStaysThereAcrossARestart()
        {
            var host = WithStickers(false);
            WinLearnSounds(host);
            Assert.Equal("DecoratingPlatformPage", Game.Page);
            // Learn sounds is activity "1", so its sticker is the first id, castle_flag.
            Assert.Equal("1", RewardsDataManager.Instance.DemoActivityId);
            var first = host.Execute("look");
            Assert.Contains("sound Sounds/Rewards/Rewards_Instruction_FIRST", first);
            DropOnPlatform(host, "castle_flag", 40);
            var look = host.Execute("look");
            // The label counts stickers attached out of the eight a platform holds.
            Assert.Contains("label DecoratingPlatformPage/AttachedItems: 1/8", look);
            Assert.Contains("sound Sounds/Rewards/drop_item", look);
            Assert.Contains("sprite DecoratingPlatformPage/Platform/decorationcastle_flag: castle_flag", look);
            Assert.Contains("sprite DecoratingPlatformPage/NextButton: next_normal", look);
            Game.NoErrors();

            host.Execute("tap NextButton");
            host.Execute("wait 6");
            Assert.Equal("SelectGamePage", Game.Page);
            Assert.True(Player.Find("LearnSoundsButton/Checkmark").activeSelf);

            // After a real restart, the checkmark and the attached sticker must come back from
            // storage. The y of 40 is the dy used in the drop.
            host = Game.Restart();
            Game.ToHub(host);
            Game.Do(host, "wait 6");
            Assert.True(Player.Find("LearnSoundsButton/Checkmark").activeSelf);
            var attached = RewardsDataManager.Instance.CurrentPlatform.AttachedDecorations.Single();
            Assert.Equal("1", attached.ActivityId);
            Assert.Equal(40f, attached.Position.y, 0);
            Game.NoErrors();
        }

        [Fact]
        public void ADropOutsideTheAreaIsRefusedAndAnAttachedStickerMoves()
        {
            var host = WithStickers(false);
            WinLearnSounds(host);
            host.Execute("wait 3");
            // A drop 350 units below the target falls outside the platform area, so nothing is
            // attached and the sticker stays in the tray.
            DropOnPlatform(host, "castle_flag", -350);
            Assert.Empty(RewardsDataManager.Instance.CurrentPlatform.AttachedDecorations);
            Assert.NotNull(Player.Find("Tray/decorationcastle_flag"));

            DropOnPlatform(host, "castle_flag", 0);
            // An attached sticker can be dragged again, and its stored y follows the drag from 0
            // to 50.
            host.Execute("drag Platform/decorationcastle_flag 100 50");
            host.Execute("wait 1");
            Assert.Equal(50f, RewardsDataManager.Instance.CurrentPlatform.AttachedDecorations.Single().Position.y, 0);
            // Dragging it 400 units down would take it out of the area, so the move is refused and
            // it stays at y 50.
            host.Execute("drag Platform/decorationcastle_flag 0 -400");
            host.Execute("wait 2");
            Assert.Equal(50f, Player.Find("Platform/decorationcastle_flag").transform.localPosition.y, 0);
            Game.NoErrors();
        }

        [Fact]
        public void ASecondWinOfAnActivityAttachesNothing()
        {
            // The player already holds the sticker for activity "1", so winning learn sounds again
            // plays the already-got sound, returns to the hub and leaves a single attached
            // sticker.
            var host = WithStickers(false, 1);
            WinLearnSounds(host);
            Assert.Contains("sound Sounds/Rewards/Rewards_Sticker_already_got", host.Execute("look"));
            host.Execute("wait 4");
            Assert.Equal("SelectGamePage", Game.Page);
            Assert.Single(RewardsDataManager.Instance.CurrentPlatform.AttachedDecorations);
            Game.NoErrors();
        }

        [Fact]
        public void TheEighthStickerFinishesThePlatformAndItGoesOnParade()
        {
            // Activities 2 to 8 are already attached, so castle_flag is the eighth sticker.
            // Dropping it completes the platform and sets the flag that asks the player to choose
            // a new platform.
            var host = WithStickers(true, 2, 3, 4, 5, 6, 7, 8);
            WinLearnSounds(host);
            host.Execute("wait 3");
            DropOnPlatform(host, "castle_flag", 0);
            Assert.True(Application.AppOptions.Rewards_NeedChoosePlatform);
            Assert.Contains("sprite DecoratingPlatformPage/ParadeButton: parade_button", host.Execute("look"));

            host.Execute("tap ParadeButton");
            host.Execute("wait 20");
            Assert.Equal("PlatformParadePage", Game.Page);
            var look = host.Execute("look");
            Assert.Contains("sound Sounds/Rewards/parade_music (loop)", look);
            Assert.Contains("animation Kids: GoToMarch=True", look);
            Assert.Contains("sprite PlatformParadePage/Platform/Decorations/decorationcastle_flag: castle_flag", look);

            // Going back from the parade lands on the hub with the platform menu open, because
            // that flag is set.
            Game.Do(host, "back", "wait 3");
            Assert.Equal("SelectGamePage", Game.Page);
            Assert.True(Player.Find("SelectPlatformMenu").activeInHierarchy);
            Game.NoErrors();
        }
    }
}
