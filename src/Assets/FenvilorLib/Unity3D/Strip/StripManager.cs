/*
 * Lays StripItems out in a row and lets touches drag the Strip object sideways. Redraw sets each
 * item's x to its index times ItemSpacing. Update moves the strip by each moving touch's delta
 * divided by the drag coefficient, clamped between 0, where the first item sits at the origin, and
 * −ItemSpacing × (count − 1), where the last one does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Strip
{
    /// <summary> A horizontal strip of items, laid out ItemSpacing apart, that a finger drags sideways. </summary>
    public class StripManager : MonoBehaviour
    {
        public GameObject Strip;
        public Behaviour LeftSpring;
        public Behaviour RightSpring;
        public float ItemSpacing = 300;
        private float _scaleCoeffForDrag = 1;

        public float ScaleCoeffForDrag
        {
            set { _scaleCoeffForDrag = value; }
        }

        public IEnumerable<StripItem> Items
        {
            // The true argument includes inactive items, so hidden items still take a slot in
            // Redraw and in the clamp.
            get { return Strip.GetComponentsInChildren<StripItem>(true); }
        }

        public void Redraw()
        {
            var x = 0f;
            foreach (var item in Items)
            {
                item.transform.localPosition = new Vector3(x, item.transform.localPosition.y);
                x += ItemSpacing;
            }
        }

        private void Update()
        {
            for (var i = 0; i < UnityEngine.Input.touchCount; i++)
            {
                var touch = UnityEngine.Input.GetTouch(i);
                if (touch.phase != TouchPhase.Moved)
                {
                    continue;
                }
                var count = 0;
                foreach (var item in Items)
                {
                    count++;
                }
                var position = Strip.transform.localPosition;
                // Example: 4 items 300 apart keep x within −900..0, and a delta of 50 with a
                // coefficient of 2 moves the strip by 25.
                var x = Mathf.Clamp(position.x + touch.deltaPosition.x / _scaleCoeffForDrag, -ItemSpacing * (count - 1), 0);
                Strip.transform.localPosition = new Vector3(x, position.y, position.z);
            }
        }
    }
}
