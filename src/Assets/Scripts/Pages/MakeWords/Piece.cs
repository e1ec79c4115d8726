/*
 * Drives one letter puzzle piece: it builds the piece's layered sprites from a shared static atlas
 * according to a shape type, animates it on a stretching rope from an initial position to its
 * start position, keeps moves inside the visible screen, and snaps it onto an outline placed
 * elsewhere. LoadAtlas must run before Init, and Init before AddPlace, because AddPlace copies the
 * atlas and size that Init set. SnapOnTargetPosition uses the TargetPosition stored by AddPlace.
 * MoveTo and IsNearly both work in the parent's local coordinates, and the first far enough move
 * after AnimateToPlace retracts the rope.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using UnityEngine;

namespace Assets.Scripts.Pages.MakeWords
{
    public class Piece: MonoBehaviour
    {
        /// <summary>
        /// The rope draws at this fixed depth whatever base depth the piece has, so it keeps its
        /// place in the stack.
        /// </summary>
        private const int RopeDepth = 11;
        public string Letter;
        public int Type;
        public int BaseDepth;
        public UISprite ColoredLayer;
        public UISprite ShadowLayer;
        public UISprite ForegroundLayer;
        public UILabel Label;
        public BoxCollider BoxCollider;
        public UISprite Rope;
        public int Width;
        public int Height;

        public string ColoredLayerTemplate = "piece_{0}_color";
        public string ShadowLayerTemplate = "piece_{0}_shadow";
        public string ForegroundLayerTemplate = "piece_{0}_foreground";
        public string PlaceLayerTemplate = "piece_{0}_place";
        public Vector2 TargetPosition;
        public bool IsSnapped { get; private set; }
        public bool IsArrived { get; private set; }
        private Vector2 _initPosition;
        private Vector2 _startPosition;
        private bool _isRopeExtended;

        /// <summary>
        /// Shared by every piece; Init assigns it to the layers, so it is null until LoadAtlas
        /// runs.
        /// </summary>
        private static UIAtlas _atlas;

        /// <summary>
        /// Layout per shape type, indexed by Type - 1, so valid types are 1 to 7; any other type
        /// throws in Init. Omitted fields stay 0.
        /// </summary>
        public List<PieceModel> Configs = new List<PieceModel>
        {
            new PieceModel
            {
                BoxColliderCenterX = -40,
                BoxColliderWidth = 350,
                LabelXLocation = -40,
                Width = 434
            },
            new PieceModel
            {
                BoxColliderCenterX = -40,
                BoxColliderWidth = 350,
                Width = 436
            },
            new PieceModel
            {
                BoxColliderWidth = 350,
                Width = 360
            },
            new PieceModel
            {
                BoxColliderWidth = 350,
                LabelXLocation = 40,
                Width = 356
            },
            new PieceModel
            {
                BoxColliderCenterX = 40,
                BoxColliderWidth = 354,
                LabelXLocation = 50,
                Width = 432
            },
            new PieceModel
            {
                BoxColliderWidth = 356,
                Width = 512
            },
            new PieceModel
            {
                BoxColliderWidth = 354,
                LabelXLocation = -21,
                Width = 354
            }
        };
        public static void LoadAtlas()
        {
            _atlas = (Resources.Load("Images/MakeWords/PuzzlePieces/MakeWordsPieces Atlas") as GameObject).GetComponent<UIAtlas>();
        }
        /// <summary>
        /// Only the atlas texture is released; the static reference itself is kept.
        /// </summary>
        public static void UnloadAtlas()
        {
            if (_atlas != null)
                Resources.UnloadAsset(_atlas.texture);
        }
        public void Init(int type, Color color, char letter, int depth, Vector3 position)
        {
            ColoredLayer.atlas =
                ShadowLayer.atlas =
                    ForegroundLayer.atlas =
                        _atlas;

            Type = type;
            ColoredLayer.color = color;
            Letter = letter.ToString();
            Label.text = Letter;

            IsArrived = false;
            IsSnapped = false;
            ColoredLayer.spriteName = string.Format(ColoredLayerTemplate, Type);
            ShadowLayer.spriteName = string.Format(ShadowLayerTemplate, Type);
            ForegroundLayer.spriteName = string.Format(ForegroundLayerTemplate, Type);

            // For example, type 5 gives a collider centered at x = 40 that is 354 wide, a label at
            // x = 50 and a width of 432.
            var config = Configs[Type - 1];

            var center = BoxCollider.center;
            center.x = config.BoxColliderCenterX;
            BoxCollider.center = center;

            var size = BoxCollider.size;
            size.x = config.BoxColliderWidth;
            BoxCollider.size = size;

            var labelLocation = Label.transform.localPosition;
            labelLocation.x = config.LabelXLocation;
            Label.transform.localPosition = labelLocation;

            Width = ForegroundLayer.width = ShadowLayer.width = ColoredLayer.width = config.Width;
            Height = ColoredLayer.height;

            SetDepth(depth);

            // The y value is 1 plus half the piece height, turned into a world-space length by the
            // parent's transform; x comes from the given position.
            _initPosition = new Vector2(position.x, 1f + (transform.parent.TransformVector(0, Height, 0).y * 0.5f));
            _startPosition = position;
            // Shifts the piece by the initial offset; AnimateToPlace later animates from this
            // point to the start position.
            transform.Translate(_initPosition);
        }
        /// <summary>
        /// The layers stack upward from the base: color, then shadow, then foreground, then the
        /// label on top.
        /// </summary>
        public void SetDepth(int depth)
        {
            BaseDepth = depth;
            Rope.depth = RopeDepth;
            ColoredLayer.depth = BaseDepth + 1;
            ShadowLayer.depth = BaseDepth + 2;
            ForegroundLayer.depth = BaseDepth + 3;
            Label.depth = BaseDepth + 4;
        }
        public void MoveTo(Vector2 newPosition, float scaleCoeff)
        {
            // Half the room left once the piece is subtracted bounds each axis. For example, a
            // 1024-wide screen at scale 1 with a 434-wide piece gives 295, so x is clamped to the
            // range -295 to 295.
            var screenSize = Stretch.ScreenSize / scaleCoeff;
            var correctedPosition = newPosition;
            var xScreenOffset = (screenSize.x - Width) * 0.5f;
            var yScreenOffset = (screenSize.y - Height) * 0.5f;

            if (correctedPosition.x < -xScreenOffset)
                correctedPosition.x = -xScreenOffset;

            if (correctedPosition.y < -yScreenOffset)
                correctedPosition.y = -yScreenOffset;

            if (correctedPosition.x > xScreenOffset)
                correctedPosition.x = xScreenOffset;

            if (correctedPosition.y > yScreenOffset)
                correctedPosition.y = yScreenOffset;

            if (_isRopeExtended)
            {
                // The start position is converted into parent-local space so it can be compared
                // with the clamped local target.
                var ropeLength = (transform.parent.InverseTransformPoint(_startPosition) - (Vector3)correctedPosition).magnitude;

                // The first move more than 7 units away from the start retracts the rope.
                // MoveRopeBack clears the flag, so this happens only once per AnimateToPlace.
                if (ropeLength > 7)
                    MoveRopeBack();
            }

            transform.localPosition = correctedPosition;
        }
        public bool IsNearly(Vector2 position)
        {
            var myPosition = transform.localPosition;
            var h = Height * 0.5f;
            var w = Width * 0.5f;
            var minX = myPosition.x - w;
            var minY = myPosition.y - h;
            var maxX = myPosition.x + w;
            var maxY = myPosition.y + h;

            // The left and bottom edges are exclusive and the right and top edges inclusive. For a
            // 360-wide piece at x = 0, x must be above -180 and at most 180.
            return minX < position.x && minY < position.y && position.x <= maxX && position.y <= maxY;
        }
        public void SnapOnTargetPosition(Action<Piece> onComplete)
        {
            transform.localPosition = TargetPosition;
            IsSnapped = true;
            Application.AppMediaPlayer.StopAllSounds();
            Application.AppMediaPlayer.PlaySound("click1");
            // onComplete runs only from this deferred letter sound's callback, not right away.
            Application.AppMediaPlayer.DeferredSoundPlay("MakeWords/letters/" + Letter, 200, false, () => onComplete(this));
            // The click handler on the collider replays the letter sound; each call adds another
            // handler component.
            var colliderClickController = BoxCollider.gameObject.AddComponent<UIButtonSimple>();
            colliderClickController.Click += delegate
            {
                Application.AppMediaPlayer.StopAllSounds();
                Application.AppMediaPlayer.SoundLetter("MakeWords/letters/" + Letter);
            };
            // Puts the snapped piece at a fixed base depth, so its layers take depths 6 to 9,
            // above the depth-4 outlines.
            SetDepth(5);
        }
        public void AddPlace(GameObject placesLayout, Vector2 targetPosition)
        {
            // The outline shares the piece's atlas, type and size, so it matches the piece's
            // shape.
            var place = NGUITools.AddChild<UISprite>(placesLayout);
            place.atlas = ColoredLayer.atlas;
            place.spriteName = string.Format(PlaceLayerTemplate, Type);
            place.width = ColoredLayer.width;
            place.height = ColoredLayer.height;
            place.depth = 4;
            TargetPosition = targetPosition;
            place.transform.localPosition = TargetPosition;
        }
        public void AnimateToPlace(TimeSpan beginTime)
        {
            IsArrived = false;
            _isRopeExtended = true;
            var animation = new Vector3Animation
            {
                BeginTime = -beginTime,
                Duration = TimeSpan.FromSeconds(1.2),
                From = _initPosition,
                To = _startPosition
            };

            animation.Tick += delegate (object value)
            {
                transform.position = (Vector3)value;
                // The rope grows by the vertical distance from the initial position, measured in
                // the piece's local units.
                var delta = transform.position - (Vector3)_initPosition;
                var localDelta = transform.InverseTransformVector(delta);
                Rope.height = (int)Math.Abs(localDelta.y);
            };

            var storyboard = gameObject.AddComponent<Storyboard>();
            storyboard.Children.Add(animation);
            storyboard.Begin();
            storyboard.Completed += delegate
            {
                IsArrived = true;
                // Reparenting leaves the rope behind, so it stays put when the piece is dragged.
                Rope.transform.parent = transform.parent;
            };
        }
        private void MoveRopeBack()
        {
            _isRopeExtended = false;
            // With a top pivot, lowering the height shortens the rope from the bottom while its
            // top edge stays fixed.
            Rope.pivot = UIWidget.Pivot.Top;
            var animation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(1.5),
                From = Rope.height,
                To = 2f
            };

            animation.Tick += delegate (object value)
            {
                Rope.height = (int)(float)value;
            };

            var storyboard = gameObject.AddComponent<Storyboard>();
            storyboard.Children.Add(animation);
            storyboard.Completed += delegate
            {
                // Once it has shrunk to 2 units, the rope is hidden.
                Rope.gameObject.SetActive(false);
            };
            storyboard.Begin();
        }
    }
    /// <summary>
    /// A plain holder for one shape's label offset, collider center and width, and sprite width.
    /// </summary>
    public class PieceModel
    {
        public float LabelXLocation;
        public float BoxColliderWidth;
        public float BoxColliderCenterX;
        public int Width;
    }
}
