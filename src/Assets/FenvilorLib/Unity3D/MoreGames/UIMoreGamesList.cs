using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.MoreGames
{
    /// <summary> Lays out its children in a column, Spacing apart. </summary>
    public class UIMoreGamesList : MonoBehaviour
    {
        public float Spacing = 120;

        public void OnReposition()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).localPosition = new Vector3(0, -i * Spacing);
            }
        }
    }
}
