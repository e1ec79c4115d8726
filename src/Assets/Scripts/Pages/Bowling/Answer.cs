/*
 * Drives one answer slot in the bowling game. It shows a picture loaded by word, covers it with a
 * shutter that slides between y 0 and OpenedShutterYPosition, answers hit tests, and plays the
 * word's sound. SetValueAndPicture sets Value, which VoiceAnswer also uses, and frees the previous
 * texture before loading the next one; OnDisable frees the current one. All shutter moves share
 * one Storyboard field, which each move replaces and CancelAnimations removes.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;

namespace Assets.Scripts.Pages.Bowling
{
    public class Answer : MonoBehaviour
    {
        [SerializeField]
        private UITexture View;

        [SerializeField]
        private BoxCollider _boxCollider;

        public UITexture Shutter;

        public float OpenedShutterYPosition;

        /// <summary>
        /// Milliseconds per unit of distance, so opening over 150 units takes 450 ms.
        /// </summary>
        private float _shutterAnimationSpeed = 3f; // millisec per px

        private Storyboard _shutterAnimation;

        private Texture2D texture;

        public string Value;

        private void OnDisable()
        {
            ResourcesWrapper.UnloadAsset(texture);
        }

        public void CloseShutter()
        {
            // Jumps straight to the closed position, the same y of 0 that AnimateShutterClosing
            // slides to.
            Shutter.transform.localPosition = Vector2.zero;
        }

        public void AnimateShutterOpening(Action onComplete)
        {
            AnimateShutter(OpenedShutterYPosition, onComplete);
        }

        public void AnimateShutterClosing(Action onComplete)
        {
            AnimateShutter(0, onComplete);
        }

        private void AnimateShutter(float yPosition, Action onComplete)
        {
            var shutterTransform = Shutter.transform;
            // Starting from the current y means a move begun halfway only takes the time for the
            // remaining distance.
            float from = shutterTransform.localPosition.y;
            TimeSpan duration = TimeSpan.FromMilliseconds(Mathf.Abs(yPosition - from) * _shutterAnimationSpeed);

            // Only the newest Storyboard component stays attached; the previous one is destroyed
            // first.
            if (_shutterAnimation != null)
            {
                Destroy(_shutterAnimation);
            }
            _shutterAnimation = gameObject.AddComponent<Storyboard>();

            DoubleAnimation slideAnimation = new DoubleAnimation();
            slideAnimation.From = from;
            slideAnimation.To = yPosition;
            slideAnimation.Duration = duration;
            slideAnimation.Tick += y =>
            {
                Vector3 sourcePosition = shutterTransform.localPosition;
                sourcePosition.y = (float)y;
                shutterTransform.localPosition = sourcePosition;
            };
            _shutterAnimation.Children.Add(slideAnimation);

            _shutterAnimation.Completed += (sender, args) =>
            {
                // onComplete may be null.
                if (onComplete != null)
                {
                    onComplete();
                }
            };

            _shutterAnimation.Begin();
        }

        public void SetValueAndPicture(string value)
        {
            Value = value;

            ResourcesWrapper.UnloadAsset(texture);

            // The picture path is the answer word appended to Images/Bowling/Answers/.
            texture = ResourcesWrapper.Load("Images/Bowling/Answers/" + Value, TextureFormat.RGBA32, FilterMode.Bilinear) as Texture2D;
            View.mainTexture = texture;
        }

        /// <summary>
        /// Collider bounds are in world space, so the point must be a world position.
        /// </summary>
        public bool ContainsPoint(Vector3 point)
        {
            return _boxCollider.bounds.Contains(point);
        }

        public void VoiceAnswer()
        {
            Application.AppMediaPlayer.PlaySound("words/" + Value);
        }

        public void CancelAnimations()
        {
            if (this._shutterAnimation != null)
            {
                Destroy(this._shutterAnimation);
            }
        }
    }
}
