/*
 * Creates the more-games list the first time the page is navigated to: it adds the application's
 * more-games prefab as a child, initializes it and repositions its items. Later visits reuse the
 * same list.
 */
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Application;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class MoreGamesPage : PageBase
    {
        private UIMoreGames _moreGames;

        public override void OnNavigatedTo(object arg)
        {
            if (_moreGames == null)
            {
                _moreGames = NGUITools.AddChild(gameObject, ApplicationBase.Current.MoreGamesPrefab).GetComponent<UIMoreGames>();
                _moreGames.Init(true);
                _moreGames.ItemsList.OnReposition();
            }

            base.OnNavigatedTo(arg);
        }
    }
}
