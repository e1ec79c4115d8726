/*
 * Fills in the decorating and parade pages with their platform, tray, buttons, hints and
 * fireworks. It then reads the RewardsData text asset and builds one sticker atlas per platform
 * listed there, registering each with the Player under that platform's decorations path.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.HandHint.Drag;
using Assets.FenvilorLib.Unity3D.HandHint.Tap;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.Scripts;
using Assets.Scripts.Pages;
using Assets.Scripts.Pages.Rewards;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Host;

namespace Phonics.Example
{
    /// <summary> The decorating page, the parade and the platforms' sticker atlases. </summary>
    public partial class Scene
    {
        private void Rewards(DecoratingPlatformPage decorating, PlatformParadePage parade)
        {
            var go = decorating.gameObject;
            var platform = Texture(go, "Platform", null, 300, 0, 600, 420, 2);
            platform.gameObject.AddComponent<PolygonCollider2D>();
            // _currentPlatform and _selectionPanel are passed as strings, so a rename of those
            // members is not caught when compiling.
            Set(decorating, "_currentPlatform", platform);
            Set(decorating, "_selectionPanel", Node(go, "Tray", -100, 0));
            decorating.NextButton = Button(go, "NextButton", "next_normal", 560, -320, 120, 120, 30);
            decorating.NextButton.AddComponent<NavigationButton>();
            // ParadeButton takes the same spot as NextButton at (560, -320) and is 40 wider; only
            // its NavigationButton gets a target page, the parade.
            decorating.ParadeButton = Button(go, "ParadeButton", "parade_button", 560, -320, 160, 120, 30);
            decorating.ParadeButton.AddComponent<NavigationButton>().TargetPage = parade;
            decorating.AttachedItemsDisplay = Label(go, "AttachedItems", string.Empty, 500, 320, 30);
            decorating.DragDecorationHandHint = Hand<DragHandHint>(go, "DragHandHint");
            decorating.TapHandHint = Hand<TapHandHint>(go, "TapHandHint");
            // The sticker prefab is a UISprite with a 100 by 100 collider, and DecorationPrefab
            // holds its DecorationItem component, not the object.
            var sticker = Prefab("Decoration");
            sticker.AddComponent<UISprite>();
            Collider(sticker, 100, 100);
            decorating.DecorationPrefab = sticker.AddComponent<DecorationItem>();

            parade.PlatformWidget = Texture(parade.gameObject, "Platform", null, 0, -60, 600, 420, 2);
            parade.DecorationsContainer = Node(parade.PlatformWidget.gameObject, "Decorations");
            parade.KidsAnimator = Sprite(parade.gameObject, "Kids", "kids", 0, -300, 800, 200, 5).gameObject.AddComponent<Animator>();
            parade.Fireworks = new ParticleSystem[3];
            for (var i = 0; i < 3; i++)
            {
                parade.Fireworks[i] = Node(parade.gameObject, "Fireworks" + (i + 1), -400 + i * 400, 200).AddComponent<ParticleSystem>();
            }

            // RewardsData must be a JSON array whose entries each have a name string and a
            // decorations array of objects with an id string; if the asset is absent,
            // Resources.Load returns null and this line throws.
            foreach (var data in JSONArray.Parse(Resources.Load<TextAsset>("RewardsData").text))
            {
                var name = data.Obj["name"].Str;
                var atlas = Prefab(name + " Atlas").AddComponent<UIAtlas>();
                foreach (var decoration in data.Obj["decorations"].Array)
                {
                    // Every sprite entry is 100 by 100, matching the sticker collider; a platform
                    // with an empty decorations list still gets an atlas, just with no sprites.
                    atlas.spriteList.Add(new UISpriteData { name = decoration.Obj["id"].Str, width = 100, height = 100 });
                }
                Player.RegisterPrefab("Images/Rewards/Platforms/" + name + "/decorations/" + name + " Atlas", atlas.gameObject);
            }
        }
    }
}
