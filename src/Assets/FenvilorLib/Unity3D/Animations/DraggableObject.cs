using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Animations
{
    /// <summary> An object the finger drags; it reports the touch, the start of the drag and the release. </summary>
    public class DraggableObject : MonoBehaviour
    {
        private bool _dragging;

        public event EventHandler TouchBegan;

        public event EventHandler DragBegan;

        public event EventHandler TouchEnded;

        protected virtual void OnPress(bool isDown)
        {
            _dragging = false;
            Raise(isDown ? TouchBegan : TouchEnded);
        }

        protected virtual void OnDrag(Vector2 delta)
        {
            if (!_dragging)
            {
                _dragging = true;
                Raise(DragBegan);
            }
        }

        /// <summary> The world position moved by a screen delta, kept on the screen. </summary>
        protected Vector3 CorrectedPositionWithBorderControl(Vector2 delta)
        {
            var camera = UICamera.mainCamera;
            var screen = camera.WorldToScreenPoint(transform.position) + (Vector3)delta;
            screen = new Vector3(Mathf.Clamp(screen.x, 0, Screen.width), Mathf.Clamp(screen.y, 0, Screen.height), screen.z);
            return camera.ScreenToWorldPoint(screen);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
