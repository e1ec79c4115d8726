/*
 * Holds a ball target's design angle, its collider and its linked Answer slot.
 */
using UnityEngine;

namespace Assets.Scripts.Pages.Bowling
{
    public class BallTargetPosition : MonoBehaviour
    {
        public float BallAngle;

        public BoxCollider BoxCollider;

        public Answer Answer;
    }
}
