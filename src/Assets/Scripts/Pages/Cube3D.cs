using Assets.FenvilorLib.Unity3D.Animations;
using System;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    /// <summary>
    /// Rotates the table that holds the cube and moves it and its stand out of view. Each animation
    /// is a Storyboard component added to this object, and it is destroyed before a replacement is
    /// made.
    /// </summary>
    public class Cube3D : MonoBehaviour
    {
        /// <summary>
        /// Параметр, отвечающий за общую скорость анимации вращения куба к ближайшей грани: чем больше это значение, тем медленнее будет вращаться.
        /// </summary>
        public float RotationSpeed = 5f;
        public GameObject RootLayout;
        public GameObject Table;
        /// <summary>
        /// Подставка для круга, на которой находится стол с кубиком.
        /// </summary>
        public Transform Stand;
        /// <summary>
        /// Признак того, что сейчас выполняется анимация угла поворота стола с кубиком.
        /// </summary>
        public bool AnimationRan = false;
        /// <summary>
        /// Анимация угла поворота.
        /// </summary>
        private Storyboard _angleStoryboard = null;
        public Camera Camera = null;
        /// <summary>
        /// Передняя грань.
        /// </summary>
        public CubeFace NearFace;
        /// <summary>
        /// Левая грань.
        /// </summary>
        public CubeFace LeftFace;
        /// <summary>
        /// Задняя грань.
        /// </summary>
        public CubeFace FarFace;
        /// <summary>
        /// Правая грань.
        /// </summary>
        public CubeFace RightFace;
        /// <summary>
        /// Начальная позиция, в которой находится стол с кубиком.
        /// </summary>
        private Vector3 _initPosition;
        /// <summary>
        /// Начальная позиция подставки, на которой находится стол с кубиком.
        /// </summary>
        private Vector3 _initStandPosition;
        private Storyboard _moveDownStoryboard;
        private Storyboard _moveUpStoryboard;
        private Storyboard _turnCubeStoryboard;

        private void Start()
        {
            // The rest positions are read once, here. MoveDownAndUp and SetInitPosition return to
            // them, so until Start has run they are zero vectors.
            _initPosition = transform.parent.position;
            _initStandPosition = Stand.localPosition;
        }

        /// <summary>
        /// Метод, возвращающий true, если на кубике все грани открытые, и false - в противном случае.
        /// </summary>
        public bool IsUnlocked()
        {
            // Only the four side faces count, and all four must be assigned.
            return NearFace.IsUnlocked && LeftFace.IsUnlocked && FarFace.IsUnlocked && RightFace.IsUnlocked;
        }
        /// <summary>
        /// Анимация поворота кубика к ближайшему заранее определённому углу.
        /// </summary>
        /// <param name="callback">Обратный вызов после завершения анимации.</param>
        public void AnimateToNearestAngle(Action callback)
        {
            AnimationRan = true;

            // A newer call replaces the running rotation. AnimationRan stays true because it is
            // set again above.
            if (_angleStoryboard != null)
            {
                Destroy(_angleStoryboard);
            }

            _angleStoryboard = gameObject.AddComponent<Storyboard>();

            var cubeTransform = Table.transform;
            var fromAngle = cubeTransform.localEulerAngles.y;
            // A reading of 350 rounds to 360, not 0. The tween then covers 10 degrees instead of
            // spinning back 350.
            var toAngle = NormalizeAngle(fromAngle, 90);

            // The duration grows with the distance: with RotationSpeed 5, going from 40 to 0 takes
            // 5 * 40 = 200 ms. If the angle already sits on a target, the duration is 0.
            var duration = TimeSpan.FromMilliseconds(RotationSpeed * Mathf.Abs(toAngle - fromAngle));

            var animation = new DoubleAnimation
            {
                Duration = duration,
                From = fromAngle,
                To = toAngle
            };

            // Only Y is written, so any tilt in X and Z is kept.
            animation.Tick += delegate (object angle)
            {
                var localEulerAngles = cubeTransform.localEulerAngles;
                localEulerAngles.y = (float)angle;
                cubeTransform.localEulerAngles = localEulerAngles;
            };

            _angleStoryboard.Children.Add(animation);
            // AnimationRan goes back to false only here. A storyboard that is destroyed before it
            // completes never calls its callback.
            _angleStoryboard.Completed += delegate (object sender, EventArgs args)
            {
                AnimationRan = false;
                if (callback != null)
                {
                    callback();
                }
            };

            _angleStoryboard.Begin();
        }

        /// <summary>
        /// Анимация поворота кубика на заранее установленный угол.
        /// </summary>
        /// <param name="callback">Обратный вызов после завершения анимации.</param>
        public void AnimateToAngle(float targetAngle, Action callback)
        {
            AnimationRan = true;

            if (_angleStoryboard != null)
            {
                Destroy(_angleStoryboard);
            }

            _angleStoryboard = gameObject.AddComponent<Storyboard>();

            var cubeTransform = Table.transform;
            var fromAngle = cubeTransform.localEulerAngles.y;

            // targetAngle is used as given, with no rounding or wrapping. Going from 350 to 0
            // turns back through 350 degrees and takes 1750 ms at the default speed.
            var duration = TimeSpan.FromMilliseconds(RotationSpeed * Mathf.Abs(targetAngle - fromAngle));

            var animation = new DoubleAnimation
            {
                Duration = duration,
                From = fromAngle,
                To = targetAngle
            };

            animation.Tick += delegate (object angle)
            {
                var localEulerAngles = cubeTransform.localEulerAngles;
                localEulerAngles.y = (float)angle;
                cubeTransform.localEulerAngles = localEulerAngles;
            };

            _angleStoryboard.Children.Add(animation);
            _angleStoryboard.Completed += delegate (object sender, EventArgs args)
            {
                AnimationRan = false;
                if (callback != null)
                {
                    callback();
                }
            };

            _angleStoryboard.Begin();
        }

        /// <summary>
        /// Метод, устанавливающий угол поворота стола с кубиком.
        /// </summary>
        public void SetAngle(float angle)
        {
            var localEulerAngles = Table.transform.localEulerAngles;
            localEulerAngles.y = angle;
            Table.transform.localEulerAngles = localEulerAngles;
        }

        /// <summary>
        /// Метод, вовзращающий угол поворота стола с кубиком.
        /// </summary>
        public float GetAngle()
        {
            return Table.transform.localEulerAngles.y;
        }

        /// <summary>
        /// Метод, возвращающий видимую грань кубика.
        /// </summary>
        public CubeFace GetVisibleFace()
        {
            var angleY = GetAngleY();

            // Only exact multiples of 90 match. A result of 360, or an angle that NormalizeAngle
            // left unchanged such as 45, falls to the default and gives NearFace.
            switch (angleY)
            {
                case 0:
                    return NearFace;
                case 90:
                    return RightFace;
                case 180:
                    return FarFace;
                case 270:
                    return LeftFace;
                default:
                    return NearFace;
            }
        }

        /// <summary>
        /// Метод, возвращающий нормализованный целочисленный угол, на который был повёрнут стол с кубиком.
        /// </summary>
        private int GetAngleY()
        {
            var tableTransform = Table.transform;

            // The cast truncates, so 89.9 becomes 89, which then rounds to 90.
            var angleY = (int)tableTransform.localEulerAngles.y;
            if (angleY < 0)
            {
                angleY = angleY + 360;
            }

            angleY = (int)NormalizeAngle(angleY, 90);

            return angleY;
        }

        /// <summary>
        /// Метод, возвращающий нормализованный угол поворота.
        /// </summary>
        /// <param name="rotateAngle">Входящий угол поворота.</param>
        /// <param name="normalizeBy">Угол, к которому приводить.</param>
        private float NormalizeAngle(float rotateAngle, int normalizeBy)
        {
            // The angle is snapped by its remainder r = |angle % normalizeBy|. For 90, r below
            // 29.7 or between 45 and 60.3 rounds down (20 -> 0, 50 -> 0), and r between 29.7 and
            // 45 or above 60.3 rounds up (40 -> 90, 70 -> 90). When r equals 29.7, 45 or 60.3
            // exactly, no branch matches and the angle is returned unchanged.
            float modAngle = rotateAngle % normalizeBy;
            float absModAngle = Math.Abs(modAngle);
            float normalizedAngle = rotateAngle;
            // These formulas expect a non-negative angle: -20 would give -40.
            if (absModAngle < normalizeBy * 0.5f && absModAngle > normalizeBy * 0.33f)
            {
                normalizedAngle = normalizedAngle + normalizeBy - absModAngle;
            }
            else if (absModAngle > normalizeBy * 0.5f && absModAngle < normalizeBy * 0.67f)
            {
                normalizedAngle = normalizedAngle - absModAngle;
            }
            else if (absModAngle < normalizeBy * 0.33f)
            {
                normalizedAngle = normalizedAngle - absModAngle;
            }
            else if (absModAngle > normalizeBy * 0.67f)
            {
                normalizedAngle = normalizedAngle + normalizeBy - absModAngle;
            }
            return normalizedAngle;
        }

        /// <summary>
        /// Метод, показывающий анимацию на кубике, для объяснения игроку, что кубик можно поворачивать.
        /// </summary>
        public void ShowTurnCubeHandHint()
        {
            var cubeTransform = Table.transform;
            var rotateAngle = cubeTransform.localEulerAngles;
            // The hint turns the table 44 degrees forward and then back to the angle it started
            // from.
            var toAngle = rotateAngle + new Vector3(0f, 44f);

            var animation1 = new Vector3Animation
            {
                BeginTime = TimeSpan.FromSeconds(-1.0 / 1.5),
                Duration = TimeSpan.FromSeconds(1.0),
                From = rotateAngle,
                To = toAngle
            };

            animation1.Tick += delegate (object value)
            {
                Table.transform.localEulerAngles = (Vector3)value;
            };

            var animation2 = new Vector3Animation
            {
                BeginTime = TimeSpan.FromSeconds(-5.0 / 3),
                Duration = TimeSpan.FromSeconds(0.4),
                From = toAngle,
                To = rotateAngle
            };

            animation2.Tick += delegate (object value)
            {
                Table.transform.localEulerAngles = (Vector3)value;
            };

            // A second call adds another storyboard and overwrites this field, so Stop reaches
            // only the latest one.
            _turnCubeStoryboard = gameObject.AddComponent<Storyboard>();
            _turnCubeStoryboard.Children.Add(animation1);
            _turnCubeStoryboard.Children.Add(animation2);
            _turnCubeStoryboard.Begin();
        }

        /// <summary>
        /// Метод, останавливающий отображение анимации на кубике, с объяснением игроку, что кубик можно поворачивать.
        /// </summary>
        public void StopTurnCubeHandHint()
        {
            if (_turnCubeStoryboard != null)
            {
                // Stop comes first because Destroy takes effect only at the end of the frame, and
                // the storyboard should not write the angle again before then.
                _turnCubeStoryboard.Stop();
                Destroy(_turnCubeStoryboard);
            }
        }

        /// <summary>
        /// Метод, опускающий и поднимающий стол с кубиком.
        /// </summary>
        /// <param name="onMovedDown">Обратный вызов после завершения анимации опускания стола с кубиком.</param>
        /// <param name="onMovedUp">Обратный вызов после завершения анимации поднятия стола с кубиком.</param>
        public void MoveDownAndUp(Action onMovedDown, Action onMovedUp)
        {
            // The table moves in world space to Y -1.75 and the stand moves in local space to Y
            // -361. Both keep their X and Z.
            var hidePosTop = new Vector3(_initPosition.x, -1.75f, _initPosition.z);
            var initPosTop = _initPosition;

            var initPosBottom = _initStandPosition;
            var hidePosBottom = new Vector3(_initStandPosition.x, -361f, _initStandPosition.z);

            // This keeps the storyboards from an earlier call from writing to the same transforms.
            DestroyMoveUpDownAnimations();

            var tableDownAnimation = new Vector3Animation
            {
                Duration = TimeSpan.FromSeconds(0.75),
                From = initPosTop,
                To = hidePosTop
            };

            tableDownAnimation.Tick += delegate(object value)
            {
                Table.transform.position = (Vector3)value;
            };

            var standDownAnimation = new Vector3Animation
            {
                Duration = TimeSpan.FromSeconds(0.75),
                From = initPosBottom,
                To = hidePosBottom
            };

            standDownAnimation.Tick += delegate(object value)
            {
                Stand.localPosition = (Vector3)value;
            };

            _moveDownStoryboard = gameObject.AddComponent<Storyboard>();
            _moveDownStoryboard.Children.Add(tableDownAnimation);
            _moveDownStoryboard.Children.Add(standDownAnimation);
            // onMovedDown runs while the table and stand are at their hidden positions, before the
            // rise starts.
            _moveDownStoryboard.Completed += delegate
            {
                if (onMovedDown != null)
                {
                    onMovedDown();
                }
                // This reads the field when the descent completes. By then the up storyboard
                // created further down in this call has been assigned.
                _moveUpStoryboard.Begin();
            };
            _moveDownStoryboard.Begin();

            // The rise is not started here. Only the completion of the descent begins it.
            var tableUpAnimation = new Vector3Animation
            {
                BeginTime = TimeSpan.FromSeconds(-0.75),
                Duration = TimeSpan.FromSeconds(0.75),
                From = hidePosTop,
                To = initPosTop
            };

            tableUpAnimation.Tick += delegate(object value)
            {
                Table.transform.position = (Vector3)value;
            };

            var standUpAnimation = new Vector3Animation
            {
                BeginTime = TimeSpan.FromSeconds(-0.75),
                Duration = TimeSpan.FromSeconds(0.75),
                From = hidePosBottom,
                To = initPosBottom
            };

            standUpAnimation.Tick += delegate(object value)
            {
                Stand.localPosition = (Vector3)value;
            };
            _moveUpStoryboard = gameObject.AddComponent<Storyboard>();
            _moveUpStoryboard.Completed += delegate
            {
                if (onMovedUp != null)
                {
                    onMovedUp();
                }
            };

            _moveUpStoryboard.Children.Add(tableUpAnimation);
            _moveUpStoryboard.Children.Add(standUpAnimation);
        }

        /// <summary>
        /// Метод, устанавливающий изначальные параметры для позиции стола с кубиком и позиции подставки к столу.
        /// </summary>
        public void SetInitPosition()
        {
            // Positions snap back at once, and the storyboards are then removed so they cannot
            // move the table again.
            Table.transform.position = _initPosition;
            Stand.localPosition = _initStandPosition;

            DestroyMoveUpDownAnimations();
        }

        private void DestroyMoveUpDownAnimations()
        {
            if (_moveDownStoryboard != null)
            {
                Destroy(_moveDownStoryboard);
            }
            if (_moveUpStoryboard != null)
            {
                Destroy(_moveUpStoryboard);
            }
        }
    }
}
