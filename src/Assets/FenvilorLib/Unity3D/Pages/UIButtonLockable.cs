using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages
{
    /// <summary> A button behind a child lock: with UseChildLock, a second tap within LockSeconds opens it. </summary>
    public class UIButtonLockable : UIButtonSimple
    {
        public bool UseChildLock;
        public bool ShowBanner;
        public float LockSeconds = 1.5f;
        private float _firstTapTime = float.MinValue;

        protected override void OnClick()
        {
            if (!UseChildLock)
            {
                RaiseClick();
                return;
            }
            if (UnityEngine.Time.time - _firstTapTime <= LockSeconds)
            {
                _firstTapTime = float.MinValue;
                RaiseClick();
                return;
            }
            _firstTapTime = UnityEngine.Time.time;
        }
    }
}
