using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.HandHint.Swipe
{
    /// <summary> A looping swipe from where the hand stands across SwipeOffset (world units), until Stop. </summary>
    public class SwipeHandHint : HandHintBase
    {
        public Vector3 SwipeOffset = new Vector3(-0.5f, 0);
        private bool _placed;
        private Vector3 _home;

        public override void Play()
        {
            if (!_placed)
            {
                _home = transform.position;
                _placed = true;
            }
            From = _home;
            To = _home + SwipeOffset;
            Loop = true;
            base.Play();
        }
    }
}
