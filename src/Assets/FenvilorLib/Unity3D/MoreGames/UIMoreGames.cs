using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.MoreGames
{
    /// <summary> The list of the publisher's other apps; a tap on one shows it in the store. </summary>
    public class UIMoreGames : MonoBehaviour
    {
        public UIMoreGamesList ItemsList;
        public string CurrentApp = "phonics";

        /// <summary> Fills the list; without showAll, the apps already installed are left out. </summary>
        public void Init(bool showAll)
        {
            var plugin = new NativePluginFactory().GetNativePlugin();
            // The running app is left out by matching its short name against CurrentApp.
            foreach (var app in AppData.GetAllApps().Where(a => a.ShortName != CurrentApp))
            {
                var id = AppData.GetFreeVersionId(app.ShortName);
                // An app counts as installed if either its free or its full version is present. A
                // tap always opens the free version.
                if (!showAll && (plugin.IsAppInstalled(id) || plugin.IsAppInstalled(AppData.GetFullVersionId(app.ShortName))))
                {
                    continue;
                }
                var label = NGUITools.AddChild<UILabel>(ItemsList.gameObject);
                label.name = app.ShortName;
                label.text = app.Title;
                // The collider is sized to the label so the label can receive taps.
                label.gameObject.AddComponent<BoxCollider>().size = new Vector3(label.width, label.height, 1);
                label.gameObject.AddComponent<UIButtonSimple>().Click += (sender, args) => plugin.ShowOtherApp(id);
            }
        }
    }
}
