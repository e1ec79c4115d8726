using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup
{
    /// <summary> A pop-up opened over a page; the navigation's back closes it. </summary>
    public class PopUpBase : MonoBehaviour
    {
        public static bool AnimateOpenClose = true;

        public UIWidget Background;
        public GameObject EnableProtection;

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
        }

        public virtual void Close(Action onComplete)
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
