/*
 * Spawns letter bubbles on a self-rescheduling timer and creates single round bubbles on demand.
 * Progress-bar handlers tune the spawn rate, rise speed, share of correct letters and bubble size.
 * Run starts the timer. Each tick stops it, picks the current page letter or a different letter,
 * places and initialises a new bubble, then restarts the timer with a random delay. Stop clears
 * FactoryRun, so a pending tick does nothing.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Layout;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Pages.PopLetterBubbles
{
    public class BubbleFactory : MonoBehaviour
    {
        public int MaxAmplitude = 200;
        public int MinAmplitude = 50;

        public int MaxXSpeed = 8;
        public int MinXSpeed = 3;

        public int MaxYSpeed = 18;
        public int MinYSpeed = 14;

        public int MinTimeCretaBubble = 800;
        public int MaxTimeCretaBubble = 1200;

        public float MarginLeftRight = 0.1f;

        public int ColorIndex;
        public int BubbleTypeMaxIndex = 3;

        public GameObject BubblesLayout;
        public GameObject BubblePrefab;
        public Scaler GameLayout;

        public bool FactoryRun;

        private readonly List<char> _allIncorrectAnswers = new List<char>
        {
            'b','d','e','f','g','h','i','j','l','m','n','o','p','q','r','s','t','u','v','w','y','z'
        };

        private readonly List<string> _bubbleSplashSprites = new List<string>();

        private DispatcherTimer _factoryTimer;
        private List<char> _incorrectAnswers = new List<char>();
        private readonly Random _random = new Random();
        private long _bubbleIndex;

        public Action<Bubble> OnCreatedBubble;
        public Action<Bubble> OnDestroyBubble;
        public Action<Bubble> OnTapBubble;
        public float _scaleCoeff;

        public UILabel Rate;
        public UILabel Speed;
        public UILabel Correct;
        public int correctRateDEBUG;
        public UILabel Size;
        public float BubbleSize;

        public UIButtonLockable ShowSlidersButton;

        public void SetRate()
        {
            // Slider value 1 gives a 100 ms minimum delay and value 0 gives 1600 ms. The maximum
            // is always 100 ms higher, which keeps the random range in the tick positive.
            MinTimeCretaBubble = 100 + (int)((1f - UIProgressBar.current.value) * 1500);
            MaxTimeCretaBubble = MinTimeCretaBubble + 100;
            Rate.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
        }
        public void SetSpeed()
        {
            // Slider value 0.5 gives a rise speed of 370 to 420.
            MinYSpeed = 170 + (int)(UIProgressBar.current.value * 400);
            MaxYSpeed = MinYSpeed + 50;
            Speed.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
        }

        public void SetCorrectRate()
        {
            // Slider value 0.3 gives 3, so about 3 in 10 spawned bubbles carry the target letter.
            correctRateDEBUG = 0 + (int)(UIProgressBar.current.value * 10);
            Correct.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
        }
        public void SetBubbleSize()
        {
            Size.text = Mathf.Round(UIProgressBar.current.value * 100).ToString();
            // Slider values 0 to 1 map to a scale of 0.9 to 1.9.
            BubbleSize = 0.9f + UIProgressBar.current.value;
        }

        /// <summary>
        /// The field is static, so the toggle state is shared by every factory instance.
        /// </summary>
        private static bool ShowSliders = false;
        public void ShowMoreSliders()
        {
            ShowSliders = !ShowSliders;
            Correct.transform.parent.gameObject.SetActive(ShowSliders);
            Speed.transform.parent.gameObject.SetActive(ShowSliders);
            Rate.transform.parent.gameObject.SetActive(ShowSliders);
        }

        private void Start()
        {
            ShowSlidersButton.Click+=(sender, args) => { ShowMoreSliders(); };
            _bubbleIndex = 0;
            for (int i = 1; i <= 3; i++)
            {
                _bubbleSplashSprites.Add("bubble_splash_" + i);
            }
            // This assigns the shared list rather than a copy, which is why the tick copies it
            // before removing a letter.
            _incorrectAnswers = _allIncorrectAnswers;
        }

        public void Run()
        {
            // The scale is cached here so CreateBubble can convert screen pixels into layout
            // units.
            _scaleCoeff = GameLayout.transform.localScale.x;
            if (!FactoryRun)
            {
                FactoryRun = true;
                if (_factoryTimer != null)
                {
                    Destroy(_factoryTimer);
                }
                _factoryTimer = gameObject.AddComponent<DispatcherTimer>();
                // The first bubble appears after 400 ms; later delays are set in the tick.
                _factoryTimer.Interval = TimeSpan.FromMilliseconds(400);
                _factoryTimer.Tick += OnFactoryTimerOnTick;
                _factoryTimer.IsLooped = true;
                _factoryTimer.Begin();
            }
        }

        public void Stop()
        {
            FactoryRun = false;
            if (_factoryTimer != null)
            {
                _factoryTimer.Stop();
            }
        }

        private void OnFactoryTimerOnTick(object sender, EventArgs args)
        {
            // The timer is stopped on every tick and restarted only after a bubble is created, so
            // a cleared FactoryRun leaves it stopped.
            _factoryTimer.Stop();
            if (!FactoryRun) return;
            var letter = PopLetterBubblesPage.CurrentLetter;
            char answerLetter;
            // Random.Next(10) returns 0..9, so the target letter is chosen with probability
            // correctRateDEBUG / 10.
            if (_random.Next(10) < correctRateDEBUG)
                answerLetter = letter;
            else
            {
                // A copy is used so that removing the target letter does not shrink the shared
                // list.
                var incorrect = new List<char>(_incorrectAnswers);
                if (incorrect.Contains(letter))
                    incorrect.Remove(letter);

                answerLetter = incorrect[_random.Next(incorrect.Count)];
            }
            CreateBubble(answerLetter);
            // Next's upper bound is exclusive. With 800 and 1200, the delay falls in 800..1199 ms.
            var ms = MinTimeCretaBubble + _random.Next(MaxTimeCretaBubble - MinTimeCretaBubble);
            _factoryTimer.Interval = TimeSpan.FromMilliseconds(ms);
            _factoryTimer.Begin();
        }

        private Bubble CreateBubble(char letter)
        {
            _bubbleIndex++;
            var bubble = CreateBubble("Bubble" + _bubbleIndex);

            var screenWidth = (int) (Screen.width / _scaleCoeff);
            var screenHeight = (int) (Screen.height / _scaleCoeff);
            var amplitude = MinAmplitude + _random.Next(MaxAmplitude - MinAmplitude);
            // Example with screenWidth 1000, amplitude 100, bubble width 100 and margin 0.1: the
            // base is 100 + 50 - 500 = -350 and the random span is 800 - 200 - 100 = 500, so x
            // falls in -350..150.
            var xStartPosition = amplitude + bubble.Background.width * 0.5f - screenWidth * 0.5f +
                                 (float)_random.NextDouble() * (screenWidth * (1f - MarginLeftRight * 2) - 2 * amplitude - bubble.Background.width);
            // The bubble starts one bubble width below the bottom edge, out of view.
            var yStartPosition = -screenHeight * 0.5f - bubble.Background.width;

            var startPosition = new Vector2(xStartPosition, yStartPosition);
            bubble.BubbleLayout.localPosition = startPosition;

            var xSpeed = MinXSpeed + _random.Next(MaxXSpeed - MinXSpeed);
            xSpeed *= _random.Next(2) < 1 ? 1 : -1;

            var speed = new Vector2(xSpeed, MinYSpeed + _random.Next(MaxYSpeed - MinYSpeed));

            // a = -v²/(2A) brings the sideways speed to zero after exactly the amplitude distance.
            // With speed 5 and amplitude 100, a = -0.125.
            var xAcceleration = -(xSpeed * xSpeed) / (2 * (float)amplitude);

            // Next(max + 1) makes the type range 0..BubbleTypeMaxIndex inclusive.
            var typeIndex = _random.Next(BubbleTypeMaxIndex + 1);
            bubble.Init(letter, typeIndex, ColorIndex, speed, xAcceleration, startPosition, OnDestroyBubble, OnTapBubble);
            // OnCreatedBubble must be assigned, because it is invoked without a null check.
            OnCreatedBubble(bubble);
            return bubble;
        }

        public Bubble CreateBubble(Action<Bubble> onTapBubble)
        {
            // The scale is refreshed here because this can be called without Run.
            _scaleCoeff = GameLayout.transform.localScale.x;
            var bubble = CreateBubble("Bubble round!");

            var speed = new Vector2(0, MinYSpeed);

            var screenHeight = (int) (Screen.height / _scaleCoeff);
            // The round bubble starts further down than letter bubbles, centred horizontally, and
            // rises straight up at MinYSpeed.
            var yStartPosition = -screenHeight * 0.6f - bubble.Background.width;

            var startPosition = new Vector2(0, yStartPosition);
            bubble.BubbleLayout.localPosition = startPosition;

            var typeIndex = _random.Next(BubbleTypeMaxIndex + 1);
            bubble.Init(ColorIndex, typeIndex, speed, startPosition, onTapBubble);
            return bubble;
        }

        private Bubble CreateBubble(string bubbleName)
        {
            // The bubble is parented to BubblesLayout, and its local scale is set to BubbleSize
            // after parenting.
            var newBubbleLayout = Instantiate(BubblePrefab) as GameObject;
            newBubbleLayout.name = bubbleName;
            newBubbleLayout.transform.parent = BubblesLayout.transform;
            newBubbleLayout.transform.localScale = Vector3.one;
            newBubbleLayout.transform.localScale = BubbleSize * Vector3.one;

            var bubble = newBubbleLayout.GetComponent<Bubble>();
            return bubble;
        }
    }
}
