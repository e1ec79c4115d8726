/*
 * Shows the picture card in the bowling game and can throw it away with an animation. Awake
 * records CardLayout's local position and rotation, so MoveToStartPosition can put the card back
 * after GoAwayAnimation has moved it. GoAwayAnimation plays a sound, flies and spins the layout
 * for one second, then deactivates the whole GameObject and calls the callback. Deactivating fires
 * OnDisable, which unloads the texture, so SetValueAndPicture has to be called again before the
 * card is shown.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using UnityEngine;

namespace Assets.Scripts.Pages.Bowling
{
    public class Card : MonoBehaviour
    {
        [SerializeField]
        private UITexture View;

        [SerializeField]
        private UITexture Background;

        [SerializeField]
        public int Depth;

        [SerializeField]
        private GameObject CardLayout;

        /// <summary>
        /// Serialized, but Awake overwrites it with the layout's position in the scene.
        /// </summary>
        [SerializeField]
        private Vector3 NormalPosition;

        [SerializeField]
        private Vector3 NormalRotation;

        private Storyboard _cardAnimation;

        [SerializeField]
        private string _value;

        private Texture2D texture;

        /// <summary>
        /// Awake runs once, before any GoAwayAnimation, so the recorded pose is the layout's
        /// starting one.
        /// </summary>
        private void Awake()
        {
            this.NormalPosition = this.CardLayout.transform.localPosition;
            this.NormalRotation = this.CardLayout.transform.localEulerAngles;
        }

        private void OnDisable()
        {
            ResourcesWrapper.UnloadAsset(texture);
        }

        public void MoveToStartPosition()
        {
            var cardTransform = this.CardLayout.transform;

            cardTransform.localPosition = this.NormalPosition;
            cardTransform.localEulerAngles = this.NormalRotation;
        }

        public void SetValueAndPicture(string value)
        {
            this._value = value;

            // Frees the previous picture before loading the new one.
            ResourcesWrapper.UnloadAsset(texture);

            texture = ResourcesWrapper.Load("Images/Bowling/Answers/" + this._value, TextureFormat.RGBA32, FilterMode.Bilinear) as Texture2D;
            View.mainTexture = texture;
        }

        public void GoAwayAnimation(Vector2 targetPosition, Action callback)
        {
            Application.AppMediaPlayer.PlaySoundEffect("rhyming_words/rhyming_words_paper_card_CORRECTED2", false);

            if (this._cardAnimation != null)
            {
                Destroy(this._cardAnimation);
            }

            // The Storyboard goes on CardLayout's GameObject, and only one is kept at a time.
            this._cardAnimation = this.CardLayout.gameObject.AddComponent<Storyboard>();

            Transform cardTransform = this.CardLayout.transform;
            Vector3 localStartPosition = cardTransform.localPosition;

            TimeSpan duration = TimeSpan.FromSeconds(1.0);

            var positionAnimation = new Vector2Animation
                {
                    Duration = duration,
                    From = localStartPosition,
                    To = targetPosition
                };

            positionAnimation.Tick += position =>
             {
                 cardTransform.localPosition = (Vector2)position;
             };

            float localStartAngle = cardTransform.localEulerAngles.z;

            // Spins from the current z angle up to 1000 degrees. Starting from 10, that is 990
            // degrees, about 2.75 turns, in one second.
            var rotationAnimation = new DoubleAnimation
                {
                    Duration = duration,
                    From = localStartAngle,
                    To = 1000
                };

            rotationAnimation.Tick += angle =>
            {
                cardTransform.localEulerAngles = new Vector3(0, 0, (float)angle);
            };

            _cardAnimation.Children.Add(positionAnimation);
            _cardAnimation.Children.Add(rotationAnimation);

            this._cardAnimation.Completed += (sender, args) =>
                {
                    // Deactivating triggers OnDisable, so the texture is already unloaded when
                    // callback runs.
                    gameObject.SetActive(false);

                    if (callback != null)
                    {
                        callback();
                    }
                };

            _cardAnimation.Begin();
        }

        public void Voice()
        {
            // Plays the same word whose picture the card shows.
            Application.AppMediaPlayer.PlaySound("words/" + _value);
        }

        public void CancelAnimations()
        {
            if (this._cardAnimation != null)
            {
                Destroy(this._cardAnimation);
            }
        }
    }
}
