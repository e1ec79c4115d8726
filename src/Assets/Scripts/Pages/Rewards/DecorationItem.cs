/*
 * Draggable sprite for one placed decoration, built from a DecorationModel by Init. While being
 * dragged it raises its sprite depth to a fixed high value, and on release it restores the
 * previous depth. AnimateToPlace slides it back to its stored position. When dragging is disabled,
 * press and drag input is ignored and the sprite is drawn half transparent.
 */
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using UnityEngine;

namespace Assets.Scripts.Pages.Rewards
{
    public class DecorationItem : DraggableObject
    {
        #region Fields

        /// <summary>
        /// Depth used while dragging and during the return animation, so the item draws above the
        /// others.
        /// </summary>
        private int _dragDepth = 400;
        private bool _enableDrag;
        private Vector2 _initialPosition;
        private UISprite _sprite;
        private int _usualDepth;

        #endregion

        #region Properties
        public bool EnableDrag
        {
            get { return _enableDrag; }
            // Needs _sprite, so it is first set in Awake after the sprite has been fetched.
            set
            {
                _enableDrag = value;
                _sprite.alpha = _enableDrag ? 1.0f : 0.5f;
            }
        }

        public bool AnimateToInitialPositionWhenRelease { get; set; }
        public DecorationModel Model { get; private set; }

        #endregion

        #region Event Handlers
        protected virtual void Awake()
        {
            _sprite = GetComponent<UISprite>();
            EnableDrag = true;
            AnimateToInitialPositionWhenRelease = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Depth is model.Depth plus depthCorrection. The size is the pixel-perfect size divided by
        /// GraphicCoefficient, so a 200-pixel-wide sprite with coefficient 2 becomes 100 wide. The
        /// model position becomes both the current local position and the return target.
        /// </summary>
        public void Init(DecorationModel model, UIAtlas atlas, float scale = 1, int depthCorrection = 0)
        {
            Model = model;

            _sprite.atlas = atlas;
            _sprite.spriteName = model.Id;

            _usualDepth = depthCorrection + model.Depth;
            SetDepth(_usualDepth);
            _sprite.MakePixelPerfect();

            _sprite.width = (int)(_sprite.width / GraphicCoefficient.GetCoefficient());
            _sprite.height = (int)(_sprite.height /GraphicCoefficient.GetCoefficient());

            transform.localPosition = model.Position;
            _initialPosition = model.Position;
            transform.localScale = scale * Vector3.one;
        }

        /// <summary>
        /// Takes the model's position as the new return target and applies Model.Depth as the
        /// sprite depth.
        /// </summary>
        public void UpdateWithModel()
        {
            _initialPosition = Model.Position;
            SetDepth(Model.Depth);
        }

        private void SetDepth(int depth)
        {
            _sprite.depth = depth;
            _sprite.CreatePanel();
        }

        /// <summary>
        /// Returns two points: the midpoint of the edge between world corners 0 and 3 at corner 3's
        /// y (corners at x 1 and 3 give x 2), and the item's world position.
        /// </summary>
        public Vector2[] GetTargetPoints()
        {
            var targets = new Vector2[2];
            float width = _sprite.worldCorners[3].x - _sprite.worldCorners[0].x;
            targets[0] = new Vector2(_sprite.worldCorners[0].x + 0.5f*width, _sprite.worldCorners[3].y);
            targets[1] = new Vector2(transform.position.x, transform.position.y);
            return targets;
        }

        protected override void OnPress(bool isDown)
        {
            if (!EnableDrag)
            {
                return;
            }
            if (isDown)
            {
                // The depth at press time is saved, so release restores whatever depth the item
                // had then, not the one set by Init.
                _usualDepth = _sprite.depth;
                SetDepth(_dragDepth);
            }
            else
            {
                SetDepth(_usualDepth);
            }
            base.OnPress(isDown);
        }

        protected override void OnDrag(Vector2 delta)
        {
            if (!EnableDrag)
            {
                return;
            }
            base.OnDrag(delta);
            // The base handler runs first; the position is then taken from
            // CorrectedPositionWithBorderControl.
            transform.position = CorrectedPositionWithBorderControl(delta);
        }
    
        /// <summary>
        /// Moves from the current local position to the stored initial position over 0.7 s at drag
        /// depth. When the storyboard completes, it drops back to the saved usual depth.
        /// </summary>
        public void AnimateToPlace()
        {
            SetDepthForDrag();
            Vector3Animation animateToPlace = new Vector3Animation
                {
                    Duration = System.TimeSpan.FromSeconds(.7),
                    From = transform.localPosition,
                    To = _initialPosition,
                };
            animateToPlace.Tick += value => { transform.localPosition = (Vector3) value;

                                            };

            Storyboard storyboard = gameObject.AddComponent<Storyboard>();
            storyboard.Children.Add(animateToPlace);

            storyboard.Begin();
            storyboard.Completed += (sender, args) =>
                {
                    SetDepth(_usualDepth);
                };
        }

        public void SetDepthForDrag()
        {
            SetDepth(_dragDepth);
        }

        #endregion
    }
}
