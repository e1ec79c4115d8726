/*
 * Base tap button: OnClick, which UICamera sends as a message, raises Click, and subclasses
 * override OnClick to filter taps before calling RaiseClick.
 */
using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages
{
    /// <summary> Raises Click when its collider is tapped. </summary>
    public class UIButtonSimple : MonoBehaviour
    {
        public event EventHandler Click;

        protected virtual void OnClick()
        {
            RaiseClick();
        }

        protected void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }
}
