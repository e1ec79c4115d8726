/*
 * Turns Unity input into one list of Pointer values per frame and raises Manipulated with it.
 * Touches are read first, and the left mouse button is read only when there are no touches,
 * reported under id -1. A frame with nothing to report raises no event.
 */
using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.Input
{
    public delegate void ManipulatedEventHandler(object sender, List<Pointer> args);
}

namespace Assets.FenvilorLib.Unity3D.Input
{
    /// <summary> Each frame, reports the current touches (or the mouse, as pointer -1) as pointers. </summary>
    public class PointerManipulationReporter : UnityEngine.MonoBehaviour
    {
        public event ManipulatedEventHandler Manipulated;

        private void Update()
        {
            var pointers = new List<Pointer>();
            for (var i = 0; i < UnityEngine.Input.touchCount; i++)
            {
                var touch = UnityEngine.Input.GetTouch(i);
                // Began maps to Down, Ended and Canceled map to Up, and any other phase, such as
                // Moved or Stationary, maps to Move, so a held finger is reported every frame.
                var action = touch.phase == UnityEngine.TouchPhase.Began
                    ? PointerActionEnum.Down
                    : (touch.phase == UnityEngine.TouchPhase.Ended || touch.phase == UnityEngine.TouchPhase.Canceled ? PointerActionEnum.Up : PointerActionEnum.Move);
                pointers.Add(new Pointer(touch.fingerId, action, touch.position));
            }
            if (pointers.Count == 0)
            {
                var mouse = UnityEngine.Input.mousePosition;
                // Checked in the order down, up, held: GetMouseButton is also true on the frame
                // the button goes down, so that frame reports only Down.
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    pointers.Add(new Pointer(-1, PointerActionEnum.Down, mouse));
                }
                else if (UnityEngine.Input.GetMouseButtonUp(0))
                {
                    pointers.Add(new Pointer(-1, PointerActionEnum.Up, mouse));
                }
                else if (UnityEngine.Input.GetMouseButton(0))
                {
                    pointers.Add(new Pointer(-1, PointerActionEnum.Move, mouse));
                }
            }
            // Each frame's handlers receive a new list, and the null check skips raising the event
            // when nobody has subscribed.
            if (pointers.Count > 0 && Manipulated != null)
            {
                Manipulated(this, pointers);
            }
        }
    }
}
