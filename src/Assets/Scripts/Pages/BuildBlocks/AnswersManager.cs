/*
 * Builds and scrolls rows of four letter answers. ShowAnswers instantiates a new AnswersSet at
 * NextSetOffset and fills it with the correct letter plus up to three shuffled distractors. It
 * slides the new set to x = 0 while the visible set slides out, and the completion callback
 * destroys the old set and makes the new one current. _isAnswerAnimating blocks ShowAnswers during
 * that scroll, and AnswersGoAwayAfterDelay slides the current set out 1.5 s later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using UnityEngine;

namespace Assets.Scripts.Pages.BuildBlocks
{
    public class AnswersManager : MonoBehaviour
    {
        private const string SoundSlideName = "first_letter_sound/first_letter_sound_new_items_slide";
        public GameObject AnswerContainer;
        public GameObject AnswersSetPrefab;

        public AnswersSet CurrentAnswers;
        /// <summary>
        /// Non-null only between ShowAnswers and the end of its scroll, when it becomes
        /// CurrentAnswers.
        /// </summary>
        public AnswersSet NextAnswers;

        /// <summary>
        /// A new set starts at this offset, and the outgoing set moves to the mirrored x,
        /// −NextSetOffset.x.
        /// </summary>
        public Vector2 NextSetOffset;

        private bool _isAnswerAnimating;

        /// <summary>
        /// The answer holding the correct letter, taken from the set that becomes current once the
        /// scroll completes.
        /// </summary>
        public CubeAnswer RightSticker { get; private set; }

        public void ShowAnswers(string currentLetter, int questionIndex, string nameFormat, string folderForegrounds, List<string> allLetters, Action onComplete)
        {
            // A call during a scroll is dropped, and its onComplete is never invoked.
            if (_isAnswerAnimating)
                return;
            var possibleLetters = new List<string>(allLetters);
            possibleLetters.Shuffle();
            // The pool is shuffled, the current letter and its confusable partner are removed, and
            // three are taken; a smaller pool yields fewer distractors.
            var letters =
                RemoveSameLetters(possibleLetters, currentLetter).Take(3).ToList();
            letters.Add(currentLetter);
            letters.Shuffle();
            var answerSet = Instantiate(AnswersSetPrefab) as GameObject;
            answerSet.transform.parent = AnswerContainer.transform;
            answerSet.transform.localScale = Vector2.one;
            answerSet.transform.localPosition = NextSetOffset;
            NextAnswers = answerSet.GetComponent<AnswersSet>();
            NextAnswers.SetAnswers(letters, questionIndex, nameFormat, folderForegrounds);
            NextAnswers.DownDepthAnswers();
            if (CurrentAnswers != null)
            {
                CurrentAnswers.DownDepthAnswers();
            }
            ScrollToNextAnswers(onComplete);
            RightSticker = NextAnswers.Answers.Find(a => a.Letter == currentLetter);
        }

        private void ScrollToNextAnswers(Action onComplete)
        {
            _isAnswerAnimating = true;
			Application.AppMediaPlayer.PlaySoundEffect(SoundSlideName);
            // On arrival at x = 0, onComplete runs first, then the old set is destroyed and the
            // new set becomes current.
            NextAnswers.MoveToAnimation(0, () =>
            {
                _isAnswerAnimating = false;
                if (onComplete != null)
                    onComplete();
				Application.AppMediaPlayer.StopSoundEffect(SoundSlideName);
                if (CurrentAnswers != null)
                    Destroy(CurrentAnswers.gameObject);
                CurrentAnswers = NextAnswers;
                NextAnswers = null;
            });
            // The outgoing set slides out at the same time only if it exists and is active.
            if (IsCurrentAnswersVisible)
            {
                CurrentAnswers.MoveToAnimation(-NextSetOffset.x, null);
            }
        }

        private void CurrentAnswersGoAway()
        {
            _isAnswerAnimating = true;
			Application.AppMediaPlayer.PlaySoundEffect(SoundSlideName);
            CurrentAnswers.MoveToAnimation(-NextSetOffset.x, () =>
            {
                _isAnswerAnimating = false;
				Application.AppMediaPlayer.StopSoundEffect(SoundSlideName);
                if (CurrentAnswers != null)
                    Destroy(CurrentAnswers.gameObject);
                CurrentAnswers = null;
            });
        }

        private Assets.FenvilorLib.Unity3D.Timer.DispatcherTimer _answersDelayTimer;
        public void AnswersGoAwayAfterDelay()
        {
            if (_answersDelayTimer != null)
            {
                // The earlier timer is destroyed so only the latest delay leads to a slide-out.
                Destroy(_answersDelayTimer);
            }
            _answersDelayTimer = gameObject.AddComponent<Assets.FenvilorLib.Unity3D.Timer.DispatcherTimer>();
            _answersDelayTimer.DestroyOnDisable = true;
            _answersDelayTimer.Interval = TimeSpan.FromMilliseconds(1500);
            _answersDelayTimer.Tick += (o, args) =>
            {
                // Visibility is checked when the timer ticks, not when the delay is requested.
                if (IsCurrentAnswersVisible)
                {
                    CurrentAnswersGoAway();
                }
            };
            _answersDelayTimer.Begin();
        }

        private bool IsCurrentAnswersVisible
        {
            get { return CurrentAnswers != null && CurrentAnswers.gameObject.activeSelf; }
        }

        private IEnumerable<string> RemoveSameLetters(IEnumerable<string> possibleLetters, string currentChar)
        {
            var letters = new List<string>(possibleLetters);
            // List.Remove drops only the first match. The pairs c/k and a/x never appear together,
            // so for "k" both "k" and "c" are removed.
            letters.Remove(currentChar);
            switch (currentChar)
            {
                case "c":
                    letters.Remove("k");
                    break;
                case "k":
                    letters.Remove("c");
                    break;
                case "a":
                    letters.Remove("x");
                    break;
                case "x":
                    letters.Remove("a");
                    break;
            }
            return letters;
        }

        public void RemoveAllAnswers()
        {
            if (CurrentAnswers != null)
            {
                Destroy(CurrentAnswers.gameObject);
                CurrentAnswers = null;
            }
            if (NextAnswers != null)
            {
                Destroy(NextAnswers.gameObject);
                NextAnswers = null;
            }
            // Resets the flag so the next ShowAnswers is accepted even if a scroll was cut off.
            _isAnswerAnimating = false;
        }
    }
}
