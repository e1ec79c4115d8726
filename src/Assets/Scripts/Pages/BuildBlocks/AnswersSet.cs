/*
 * Holds one row of CubeAnswer items that move as a unit. Awake records the row's starting x for
 * MoveToStart. MoveToAnimation slides the row horizontally with a Storyboard and calls back when
 * done, and SetAnswers fills the items in order.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.BuildBlocks
{
    public class AnswersSet : MonoBehaviour
    {
        public List<CubeAnswer> Answers;
        /// <summary>
        /// Captured in Awake, before any animation moves the row; MoveToStart snaps x back to it.
        /// </summary>
        public float StartPositionX;

        private Storyboard _setAnimation;

        private void Awake()
        {
            StartPositionX = gameObject.transform.localPosition.x;
        }

        public void DownDepthAnswers()
        {
            foreach (var answer in Answers)
            {
                // Every item in the row gets Depth −1.
                answer.Depth = -1;
            }
        }

        public void MoveToAnimation(float targetXPosition, Action callback)
        {
            var setTransform = gameObject.transform;
            // Any running storyboard is replaced, so only one animation drives the row's x.
            if (_setAnimation != null)
            {
                Destroy(_setAnimation);
            }
            _setAnimation = gameObject.AddComponent<Storyboard>();
            // Runs 1000 ms from the current x to the target. The Tick handler writes only x, so y
            // and z keep their values.
            var positionAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromMilliseconds(1000),
                From = setTransform.localPosition.x,
                To = targetXPosition
            };
            positionAnimation.Tick += o =>
            {
                var currentPosition = setTransform.localPosition;
                currentPosition.x = (float)o;
                setTransform.localPosition = currentPosition;
            };
            _setAnimation.Children.Add(positionAnimation);
            _setAnimation.Completed += (sender, args) =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
            _setAnimation.Begin();
        }

        public void SetAnswers(List<string> letterAnswers, int questionIndex, string nameFormat, string folderForegrounds)
        {
            // letterAnswers.Count must not exceed Answers.Count; items beyond the letter count
            // keep their previous letters.
            for (int i = 0; i < letterAnswers.Count; i++)
            {
                var letter = letterAnswers[i];
                Answers[i].SetLetter(letter, questionIndex.ToString(), nameFormat, folderForegrounds);
            }
        }

        public void MoveToStart()
        {
            var currentPosition = gameObject.transform.localPosition;
            currentPosition.x = StartPositionX;
            gameObject.transform.localPosition = currentPosition;
        }
    }
}
