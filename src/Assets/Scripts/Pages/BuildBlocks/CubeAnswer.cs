/*
 * A draggable letter tile: SetLetter shows it with a texture loaded by name, Hook and MoveTo drag
 * it, ContainPoint hit-tests taps, and Hide or MoveToStartAnimation send it back to where it sat
 * at Awake. Every texture loaded by any tile goes into one static list, so UnloadTexture frees the
 * textures of all tiles at once.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using UnityEngine;

namespace Assets.Scripts.Pages.BuildBlocks {
    public class CubeAnswer : MonoBehaviour {
        /// <summary>
        /// Shared by all instances; the Contains check in SetLetter keeps each texture object here
        /// only once, so UnloadTexture unloads it only once.
        /// </summary>
        private static readonly List<Texture2D> LoadedTexturesPool = new List<Texture2D>();

        public UITexture View;
        public Vector2 StartPosition;
        public string Letter;
        public string Name;
        public BoxCollider BoxCollider;
        private Transform _localTransform;
        private Storyboard _answerAnimation;

        public int Depth {
            set {
                View.depth = value;
                View.CreatePanel();
            }
        }

        private void Awake() {
            // StartPosition is overwritten here with the view's local position, replacing any
            // inspector value; Hide and MoveToStartAnimation return to this point.
            _localTransform = View.transform;
            StartPosition = _localTransform.localPosition;
        }

        public void Hide() {
            _localTransform.localPosition = StartPosition;
            View.gameObject.SetActive(false);
        }

        public static void UnloadTexture() {
            if (LoadedTexturesPool != null) {
                foreach (var texture in LoadedTexturesPool) {
                    ResourcesWrapper.UnloadAsset(texture);
                }
                // Emptying the list after unloading lets later SetLetter calls track newly loaded
                // textures from scratch.
                LoadedTexturesPool.Clear();
            }
        }

        public void SetLetter(string letter, string sufix, string nameFormat, string folderForegrounds) {
            View.gameObject.SetActive(true);

            Letter = letter;
            // With nameFormat "{0}_{1}", letter "a" and sufix "x", Name is "a_x"; the folder is
            // joined by plain concatenation, so it must end with its separator.
            Name = string.Format(nameFormat, letter, sufix);
            
            var texturePath = folderForegrounds + Name;
            var texture = ResourcesWrapper.Load(texturePath, TextureFormat.RGBA32, FilterMode.Bilinear) as Texture2D;
            View.mainTexture = texture;

            if (!LoadedTexturesPool.Contains(texture)) {
                LoadedTexturesPool.Add(texture);
            }
        }
        

        /// <summary>
        /// Position saved by Hook; MoveTo offsets from it, so Hook must be called when a drag
        /// starts.
        /// </summary>
        private Vector2 _hookPosition;

        public void MoveToStartAnimation(bool needRotate) {
            // Destroying the previous storyboard keeps two animations from writing the position at
            // once when the tile is sent back again.
            if (_answerAnimation != null)
                Destroy(_answerAnimation);

            _answerAnimation = gameObject.AddComponent<Storyboard>();
            var animPosition = new Vector2Animation {
                Duration = TimeSpan.FromMilliseconds(700),
                From = _localTransform.localPosition,
                To = StartPosition
            };
            animPosition.Tick += delegate(object position) {
                _localTransform.localPosition = (Vector2) position;
            };

            // Built on every call but only added to the storyboard when needRotate is true.
            var animRotation = new Vector2Animation {
                Duration = TimeSpan.FromMilliseconds(700),
                From = _localTransform.eulerAngles,
                To = new Vector2(360, 360)
            };
            animRotation.Tick += delegate(object rotation) {
                _localTransform.eulerAngles = (Vector2)rotation;
            };
            
            _answerAnimation.Children.Add(animPosition);
            if (needRotate)
                _answerAnimation.Children.Add(animRotation);
            
            _answerAnimation.Begin();
            Application.AppMediaPlayer.PlaySoundEffect("first_letter_sound/first_letter_sound_item_fall_CORRECTED2", false);
        }

        public bool ContainPoint(Vector3 tapPosition) {
            // The tap is converted with the UI camera to world space, because the collider bounds
            // are in world coordinates.
            var wp = UICamera.mainCamera.ScreenToWorldPoint(tapPosition);
            return BoxCollider.bounds.Contains(wp);
        }

        /// <summary>
        /// delta is the total offset since Hook, not a per-frame step: hook (10,20) with delta
        /// (5,-3) puts the tile at (15,17).
        /// </summary>
        public void MoveTo(Vector2 delta) {
            _localTransform.localPosition = _hookPosition + delta;
        }

        public void Hook() {
            _hookPosition = _localTransform.localPosition;
        }
    }
}
