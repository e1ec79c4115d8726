using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Strip
{
    /// <summary> An item of a strip; BoxCollider is its tap area. </summary>
    public class StripItem : MonoBehaviour
    {
        public BoxCollider BoxCollider;
    }
}
