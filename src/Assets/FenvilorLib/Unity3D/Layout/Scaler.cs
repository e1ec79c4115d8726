/*
 * Sets this object's uniform x/y scale from how the screen compares with the design size, once in
 * Awake and again whenever Scale is called.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Layout
{
    /// <summary> Scales a layout made for DesignWidth x DesignHeight pixels to fit the screen. </summary>
    public class Scaler : MonoBehaviour
    {
        public global::ScaleMode Mode = global::ScaleMode.MinOfWidthAndHeight;
        public float DesignWidth = 1280;
        public float DesignHeight = 800;

        private void Awake()
        {
            Scale();
        }

        public void Scale()
        {
            // Example: a 1920x1080 screen gives 1.5 by width and 1.35 by height. The default mode
            // picks 1.35 so the whole layout fits; Max picks 1.5 so it covers the screen and
            // overflows one side.
            var byWidth = Screen.width / DesignWidth;
            var byHeight = Screen.height / DesignHeight;
            float scale;
            switch (Mode)
            {
                case global::ScaleMode.ScreenWidth:
                    scale = byWidth;
                    break;
                case global::ScaleMode.ScreenHeight:
                    scale = byHeight;
                    break;
                case global::ScaleMode.MaxOfWidthAndHeight:
                    scale = System.Math.Max(byWidth, byHeight);
                    break;
                default:
                    scale = System.Math.Min(byWidth, byHeight);
                    break;
            }
            // Z stays 1, so depth is untouched.
            transform.localScale = new Vector3(scale, scale, 1);
        }
    }
}
