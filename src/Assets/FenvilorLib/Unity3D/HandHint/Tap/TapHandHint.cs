using System;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.HandHint.Tap
{
    /// <summary> The hand comes to a target (a position or an object) and taps it. </summary>
    public class TapHandHint : HandHintBase
    {
        private GameObject _targetObject;

        public Vector3 TargetPosition
        {
            set
            {
                _targetObject = null;
                From = To = value;
                Duration = TimeSpan.Zero;
            }
        }

        public GameObject TargetObject
        {
            set
            {
                _targetObject = value;
                Duration = TimeSpan.Zero;
            }
        }

        /// <summary> Moves from one point to another over the duration, then taps; moveOnly leaves out the tap. </summary>
        public void Init(Vector3 from, Vector3 to, TimeSpan duration, bool moveOnly)
        {
            _targetObject = null;
            From = from;
            To = to;
            Duration = duration;
            Tail = moveOnly ? 0 : 1;
        }

        public override void Play()
        {
            if (_targetObject != null)
            {
                From = To = _targetObject.transform.position;
            }
            base.Play();
        }
    }
}
