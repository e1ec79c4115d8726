/*
 * Pointer event kind: pressed this frame, released, or still held down.
 */
namespace Assets.FenvilorLib.Unity3D.Input
{
    public enum PointerActionEnum
    {
        Down,
        Up,
        Move,
    }
}
