using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Layout
{
    public static class Stretch
    {
        /// <summary> The screen size in pixels, z = 0. </summary>
        public static Vector3 ScreenSize
        {
            get { return new Vector3(Screen.width, Screen.height, 0); }
        }
    }
}
