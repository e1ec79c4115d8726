using Assets.FenvilorLib.Unity3D.Application;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages
{
    /// <summary> A tap on its collider opens TargetPage, or goes back when it has none. </summary>
    public class NavigationButton : MonoBehaviour
    {
        public PageBase TargetPage;

        private void OnClick()
        {
            if (TargetPage != null)
            {
                ApplicationBase.NavigationController.NavitageTo(TargetPage);
            }
            else
            {
                ApplicationBase.NavigationController.GoBack();
            }
        }
    }
}
