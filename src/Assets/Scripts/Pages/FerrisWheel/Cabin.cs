/*
 * Shows a Ferris wheel cabin with a word prefix and a blank for the missing letter, plus a kid
 * sprite once it is solved. Init sets the word, resets animations and hides the kid; ShowKid fills
 * in the letter and marks the cabin solved. Animations are Storyboard and DispatcherTimer
 * components added to the GameObject and destroyed when replaced or stopped; StopAnimateText also
 * restores label scale, colour and effect. Tapping the collider speaks the word and raises
 * VoicedWordOnClick only while touches are enabled, IsDown is set and Word is not empty.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.FerrisWheel
{
	public class Cabin : MonoBehaviour
    {
        public UISprite Kid;
        public UILabel Prefix;
        public UILabel Letter;
        public BoxCollider BoxCollider;
        public string Word;
        public string CorrectLetter;
        public bool IsSolved;
        private Storyboard _textAnimation;
        private Storyboard _suffixAnimation;
        private DispatcherTimer _textAnimationTimer;

        public event Action VoicedWordOnClick;

        public bool EnableTouches { private get; set; }

        public bool IsDown { private get; set; }

        protected virtual void OnVoicedWordOnClick()
        {
	        var handler = VoicedWordOnClick;
	        if (handler != null) handler();
        }

        private void Awake()
        {
	        // Subscribed once; all three conditions are read at tap time, so callers toggle
	        // EnableTouches and IsDown freely.
	        UIEventListener.Get(BoxCollider.gameObject).onClick += go =>
		        {
			        if (EnableTouches && IsDown && !string.IsNullOrEmpty(Word))
			        {
						Application.AppMediaPlayer.PlaySound("words/"+Word);
						OnVoicedWordOnClick();
			        }
		        };
        }
        

        /// <summary>
        /// Word joins prefix and letter, e.g. "ca" and 't' give "cat"; the letter label shows "_"
        /// until ShowKid reveals CorrectLetter.
        /// </summary>
        public void Init(string prefix, char correctLetter)
        {
            Word = prefix + correctLetter;
            CorrectLetter = correctLetter.ToString();
            Prefix.text = prefix;
	        Letter.text = "_";
            
            StopAnimateText ();

            Kid.gameObject.SetActive(false);
            var letters = prefix + CorrectLetter;
			Debug.Log("$$$ "+letters);
	  
            IsSolved = false;
        }

        private void SetLabelInitialView()
        {
			Letter.transform.localScale = 1.2f * Vector3.one;
			Letter.transform.parent.localScale = Vector3.one;
			Prefix.effectStyle = Letter.effectStyle = UILabel.Effect.None;
			Letter.color = Prefix.color = Color.black;
        }
        
        /// <summary>
        /// After beginTime, the labels get an outline and a 700 ms storyboard scales the letter's
        /// parent from 1 to 1.5 while tinting both labels black to blue, each auto-reversing. Any
        /// previous storyboard and timer are destroyed first.
        /// </summary>
        public void AnimateText(TimeSpan beginTime,  Action onComplete)
        {
            if (_textAnimation != null)
            {
                Destroy(_textAnimation);
            }

            _textAnimation = gameObject.AddComponent<Storyboard>();
            var duration = TimeSpan.FromMilliseconds(700);
            var scaleAnimation = new DoubleAnimation
            {
                AutoReverse = true,
                From = 1,
                To = 1.5f,
                Duration = duration
            };
            scaleAnimation.Tick += s =>
            {
	            var scale = (float) s;
				Letter.transform.parent.localScale = Vector2.one*scale;
            };

			var colorAnimation = new Vector4Animation
			{
				AutoReverse = true,
				From = Color.black,
				To = Color.blue,
				Duration = duration
			};
			colorAnimation.Tick += value =>
			{
				var color = (Vector4) value;
				Prefix.color = Letter.color = color;
			};
	        _textAnimation.Children.Add(scaleAnimation);
			_textAnimation.Children.Add(colorAnimation);
            // StopAnimateText runs before onComplete, so the labels are back to their initial look
            // when the caller continues.
            _textAnimation.Completed += (sender, args) =>
            {
                StopAnimateText();

	            if (onComplete != null) onComplete();
            };

            if (_textAnimationTimer != null)
            {
                Destroy(_textAnimationTimer);
            }
            _textAnimationTimer = gameObject.AddComponent<DispatcherTimer>();
            _textAnimationTimer.Interval = beginTime;
            _textAnimationTimer.Tick += (sender, args) =>
            {
                Letter.effectStyle = Prefix.effectStyle = UILabel.Effect.Outline;
				_textAnimation.Begin ();
            };
            _textAnimationTimer.Begin();
        }

		/// <summary>
		/// Destroys the timer and both storyboards, each only when present, then restores scale,
		/// colour and effect.
		/// </summary>
		public void StopAnimateText()
        {

            if (_textAnimationTimer != null) 
            {
                Destroy(_textAnimationTimer);
            }

            if (_textAnimation != null) 
            {
				Destroy(_textAnimation);
            }

            if (_suffixAnimation != null)
            {
                Destroy(_suffixAnimation);
            }

            SetLabelInitialView();
        }

        public void ShowKid(int kidNumber)
        {
            Kid.gameObject.SetActive(true);
            Kid.spriteName = "Kids_" + kidNumber;
            Letter.text = CorrectLetter;
            IsSolved = true;
        }

        /// <summary>
        /// The letter's own pulse starts at once; the whole-word pulse starts after 1200 ms, once
        /// the 500 ms suffix pulse has grown and shrunk back.
        /// </summary>
        public void AnimateEnlargeWord(Action onComplete)
        {
            
            StopAnimateText();
            Letter.effectStyle = UILabel.Effect.Outline;

            RunSuffixAnimation();

            RunWholeWordAnimation(onComplete);
        }

        private void RunWholeWordAnimation(Action onComplete)
        {
			AnimateText(TimeSpan.FromMilliseconds(1200), onComplete);
        }

        /// <summary>
        /// Scales only the letter from 1.2 to 2 and back over 500 ms; on completion the letter
        /// returns to black without an outline.
        /// </summary>
        private void RunSuffixAnimation()
        {
            var animation = new DoubleAnimation
            {
                AutoReverse = true,
                Duration = TimeSpan.FromMilliseconds(500),
                From = 1.2f,
                To = 2f
            };
            animation.Tick += value =>
	            Letter.transform.localScale = Vector3.one*((float) value);
	            

            if (_suffixAnimation != null)
            {
                Destroy(_suffixAnimation);
            }
            _suffixAnimation = gameObject.AddComponent<Storyboard>();
            _suffixAnimation.Children.Add(animation);
            _suffixAnimation.Completed += (sender, args) =>
                {
                    UnificateColorOfWord();
                };
            _suffixAnimation.Begin();
        }

        private void UnificateColorOfWord()
        {
			Letter.color = Color.black;
			Letter.effectStyle = UILabel.Effect.None;
        }

        public void CancelAllAnimations()
        {
            StopAnimateText();
        }
	}
}
