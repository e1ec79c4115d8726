/*
 * Moves one rising bubble that shows either a letter or, in round mode, a star. The bubble moves
 * itself every frame in Update, deflects off other bubbles, and plays a short splash animation
 * when popped. Both public Init overloads first call the private Init, which sets the sprites, the
 * colour and the tap handler. The letter overload then sets the sway and the end height, while the
 * round overload stops the bubble at y = 0. OnDestroyBubble fires when a letter bubble reaches its
 * end height or when the pop animation ends.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.PopLetterBubbles
{
    public class Bubble : MonoBehaviour
    {
        public string Letter;
        public Vector2 Speed;
        public float XAcceleration;
        public Vector2 StartPosition;
        public float YEndPosition;
        public Transform BubbleLayout;
        public UISprite Background;
        public UILabel Label;
        public CircleCollider2D CircleCollider2D;
        public UIEventListener EventListener;
        public UISprite Star;
        public int ColorIndex;
        public int TypeIndex;
        public float PopFrameDuration = 0.3f;
        public bool IsPopped;
        public string SpriteNameTemplate = "bubble_{0}_{1}";
        public string StarNameTemplate = "star_{0}";
        public Action<Bubble> OnDestroyBubble;
        public Action<Bubble> OnTapBubble;
        public bool IsRoundBubble;

        public List<UISprite> SplashLayers;
        public UISprite ColoredSplashLayer;
        public List<Color32> Colors = new List<Color32>
        {
            new Color32(255, 255, 255,255),
            new Color32(0, 000, 191,255),
            new Color32(0, 249, 000,255),
            new Color32(161, 000, 186,255),
            new Color32(255, 096, 000,255),
            new Color32(255, 216, 000,255),
            new Color32(255, 000, 000,255)
        };                                             //White	Blue	Green	Pink	Orange	Yellow	Red

        private DispatcherTimer _popAnimation;
        private bool IsEndPosition;
        private string _bubbleSplash = "bubble_splash_{0}_{1}";
        private Vector2 _speedAfterCollision;
        private Vector2 _resultSpeed;
        private float _timerAfterCollision;

        public void Init(char letter, int typeIndex, int colorIndex, Vector2 speed, float xAcceleration,
            Vector2 startPosition, Action<Bubble> destroyBubble, Action<Bubble> onTapBubble)
        {
            Init(colorIndex, typeIndex, speed, startPosition, onTapBubble, false);
            Letter = letter.ToString();
            XAcceleration = xAcceleration;
            // The private Init has already stored StartPosition, so the end height mirrors the
            // start. A bubble starting at y = -700 stops once its bottom edge passes y = 700.
            YEndPosition = -StartPosition.y;
            OnDestroyBubble = destroyBubble;
            Label.text = Letter;
        }

        public void Init(int colorIndex, int typeIndex, Vector2 speed, Vector2 startPosition, Action<Bubble> onTapBubble)
        {
            Init(colorIndex, typeIndex, speed, startPosition, onTapBubble, true);
            YEndPosition = 0;
            // This reads ColorIndex, so it must follow the private Init call that assigns it.
            Star.spriteName = string.Format(StarNameTemplate, ColorIndex);
        }

        private void Init(int colorIndex, int typeIndex, Vector2 speed, Vector2 startPosition, Action<Bubble> onTapBubble, bool isRoundBubble)
        {
            TypeIndex = typeIndex;
            IsRoundBubble = isRoundBubble;
            Star.gameObject.SetActive(isRoundBubble);
            Label.gameObject.SetActive(!isRoundBubble);
            Speed = speed;
            StartPosition = startPosition;
            ColorIndex = colorIndex;
            OnTapBubble = onTapBubble;
            foreach (var sprite in SplashLayers)
            {
                sprite.gameObject.SetActive(false);
            }
            // ColorIndex indexes this seven-entry list, so it must be in the range 0..6.
            ColoredSplashLayer.color = Colors[ColorIndex];
            Background.spriteName = string.Format(SpriteNameTemplate, typeIndex, ColorIndex);
            EventListener.onPress += (go, state) =>
            {
                if (state && OnTapBubble != null)
                {
                    OnTapBubble(this);
                }
            };
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.GetComponent<Bubble>() != null)
            {
                // Hitting another bubble sets a push along the contact normal at 75% of the
                // current speed. That push is then blended out over 0.75 s. Any collision also
                // reverses the horizontal speed.
                _speedAfterCollision = collision.contacts[0].normal * Speed.magnitude * 0.75f;
                _timerAfterCollision = 0.75f;
            }
            Speed.x = -Speed.x;
        }

        /// <summary>
        /// Converts the screen point through NGUI's main UI camera and tests it against the
        /// collider's axis-aligned bounding box, so points in the box corners outside the circle
        /// also count.
        /// </summary>
        public bool IsContainsPoint(Vector3 clickPosition)
        {
            var position = UICamera.mainCamera.ScreenToWorldPoint(clickPosition);
            return CircleCollider2D.bounds.Contains(position);
        }

        private void Update()
        {
            // A popped bubble, or one that has reached its end height, no longer moves.
            if (IsPopped || IsEndPosition) return;

            var deltaTime = Time.deltaTime;

            if (_timerAfterCollision > 0)
            {
                // The blend weight is the time left. At 0.75 the result is 0.25·Speed plus
                // 0.75·push, and the weight shifts back to Speed as the timer counts down to 0.
                _resultSpeed = Speed * (1 - _timerAfterCollision) + _speedAfterCollision * _timerAfterCollision;
            }
            else
            {
                _resultSpeed = Speed;
            }
            _timerAfterCollision -= deltaTime;
            var deltaSpeedY = _resultSpeed.y * deltaTime;

            var pos = BubbleLayout.localPosition;
            // The sign flips on each side of StartPosition.x. With the negative XAcceleration from
            // BubbleFactory, this always pulls the bubble back toward its start column, so it
            // sways around that column.
            var directionAcc = XAcceleration * (pos.x < StartPosition.x ? -1 : 1);
            var speedAccelerationX = _resultSpeed.x + (_timerAfterCollision > 0 ? 0 : directionAcc * deltaTime);
            // Horizontal step from constant acceleration: v·dt + a·dt²/2.
            var positionX = (float) (_resultSpeed.x * deltaTime + directionAcc * deltaTime * deltaTime * 0.5);

            var nextPosition = new Vector3(pos.x +  positionX, pos.y + deltaSpeedY);
            _resultSpeed.x = speedAccelerationX;
            // Uses the bottom edge, which is the centre minus half the background height, to test
            // the end height.
            var concreteYEndPosition = nextPosition.y  - Background.height * 0.5;
            if (concreteYEndPosition > YEndPosition)
            {
                IsEndPosition = true;
                // Round bubbles stop here but are not reported as destroyed.
                if(OnDestroyBubble != null && IsRoundBubble == false)
                    OnDestroyBubble(this);
            }
            else
            {
                BubbleLayout.localPosition = nextPosition;
            }
        }

        public void Pop()
        {
            // The IsPopped guard makes repeated pops do nothing, and disabling the collider stops
            // further collisions.
            if(IsPopped) return;
            IsPopped = true;
            CircleCollider2D.enabled = false;
            Label.gameObject.SetActive(false);
            Application.AppMediaPlayer.PlaySound("pop",false);
            Background.gameObject.SetActive(false);
            foreach (var sprite in SplashLayers)
            {
                sprite.gameObject.SetActive(true);
            }
            var frameIndex = 0;
            if (_popAnimation != null)
            {
                Destroy(_popAnimation);
            }
            _popAnimation = gameObject.AddComponent<DispatcherTimer>();
            _popAnimation.Interval = TimeSpan.FromSeconds(PopFrameDuration);
            _popAnimation.IsLooped = true;
            // The first two ticks switch the splash layers to frames 1 and 2. The third tick,
            // after 3 × PopFrameDuration (0.9 s by default), reports destruction and stops the
            // looping timer.
            _popAnimation.Tick += (sender, args) =>
            {
                frameIndex++;
                if (frameIndex >= 3)
                {
                    if(OnDestroyBubble != null)
                        OnDestroyBubble(this);
                    _popAnimation.Stop();
                }
                else
                {
                    for (var i = 0; i < SplashLayers.Count; i++)
                    {
                        SplashLayers[i].spriteName = string.Format(_bubbleSplash, frameIndex, i);
                    }
                }
            };
            _popAnimation.Begin();
        }
    }
}
