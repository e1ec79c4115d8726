using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages
{
    /// <summary> Shows the pressed sprite while its collider is pressed. </summary>
    public class UIImageButtonSimple : MonoBehaviour
    {
        public UISprite TargetUiSprite;
        public string NormalSpriteName;
        public string PressedSpriteName;

        private void OnPress(bool isPressed)
        {
            TargetUiSprite.spriteName = isPressed ? PressedSpriteName : NormalSpriteName;
        }
    }
}
