using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ResourcesHelpers
{
    public static class GraphicCoefficient
    {
        /// <summary> The art's resolution factor: HD art (2) above 1000 pixels of screen height, else SD (1). </summary>
        public static float GetCoefficient()
        {
            return Screen.height > 1000 ? 2f : 1f;
        }
    }
}
