/*
 * Adds an extension that removes every child of a GameObject.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.StandardClassesExtended
{
    public static class GameObjectExtensions
    {
        /// <summary> Detaches and destroys every child of the object. </summary>
        public static void RemoveAllChild(this GameObject gameObject)
        {
            var transform = gameObject.transform;
            while (transform.childCount > 0)
            {
                var child = transform.GetChild(0);
                // Destroy only takes effect at the end of the frame, so without unparenting the
                // same child would stay at index 0 and the loop would never end.
                child.parent = null;
                Object.Destroy(child.gameObject);
            }
        }
    }
}
