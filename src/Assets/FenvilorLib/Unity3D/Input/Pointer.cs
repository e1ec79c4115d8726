using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Input
{
    /// <summary> A finger (or the mouse) at a screen position, in pixels. </summary>
    public class Pointer
    {
        public Pointer(int id, PointerActionEnum action, Vector3 position)
        {
            Id = id;
            Action = action;
            Position = position;
        }

        public int Id { get; private set; }

        public PointerActionEnum Action { get; private set; }

        public Vector3 Position { get; private set; }
    }
}
