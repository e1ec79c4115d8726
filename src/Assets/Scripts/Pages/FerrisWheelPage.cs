/*
 * Runs the Ferris wheel letter game: each cabin is given a prefix and its correct letter, each kid
 * carries one letter, and the player taps the kid whose letter matches the cabin at the bottom.
 * Navigation resets the wheel and fills cabins and kids from the shuffled task pool, then a
 * two-step spin comes before the first question. A correct tap seats the kid, updates progress and
 * either turns the wheel to the next cabin or, once all cabins are solved, spins eight steps and
 * shows the achievement. A repeating hint timer replays the instructions and points at the correct
 * kid.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.HandHint.Tap;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.Scripts.Pages.FerrisWheel;

namespace Assets.Scripts.Pages
{
	public class FerrisWheelPage : RewardablePageBase
	{
		public Wheel Wheel;
		public List<Cabin> Cabins = new List<Cabin>();
		private Cabin _downCabin;
		public List<Kid> Kids = new List<Kid>();
		public int RoundNumber;
		public TapHandHint HintHand;
		private List<string> _incorrectSounds = new List<string> { "FerrisWheel/FerrisWheel_Incorrect1", "FerrisWheel/FerrisWheel_Incorrect2" };

		private List<Task> _tasks = new List<Task>();
		private int _countIncorrectAnswers;
		private DispatcherTimer _hintTimer;
		private int _countHints;
		private bool _handHintShowedOnce;
		private Cabin _introCabinAnimation;

		protected override void Awake()
		{
			base.Awake();

			// Copied and shuffled once per page instance; rounds then read this list in blocks of
			// Cabins.Count.
			_tasks = new List<Task>(Task.Tasks());
			_tasks.Shuffle();
			RoundNumber = 0;
			_countIncorrectAnswers = 0;
			foreach (var cabin in Cabins)
			{
				cabin.VoicedWordOnClick += StartHint;
			}
			foreach (var kid in Kids)
			{
				kid.OnClick += CheckCorrectLetter;
			}

		}

		public override void OnNavigatedTo(object arg)
		{
			base.OnNavigatedTo(arg);

			Wheel.SetStartPosition();
			ShowTask();
			ResetPassedLevels();
			_handHintShowedOnce = false;
			Application.AppMediaPlayer.BackgroundMusicTurnVolumeOff();
			Application.AppMediaPlayer.PlayParkAmbience();
		}

		public override void OnNavigatedToCompleted()
		{
			base.OnNavigatedToCompleted();

			SetEnableTouches(false);
			Wheel.ShowRotateAnimation(2, () =>
			{
				SetEnableTouches(true);
				// The lowest cabin must be chosen before PlayIntro reads its word, and StartHint
				// must run before PlayIntro because StopHintOrIntro stops the intro cabin's text
				// animation.
				SetDownCabinAndTouches();
				StartHint();
				PlayIntro(false);
			});
		}

		private void SetEnableTouches(bool state)
		{
			foreach (var cabin in Cabins)
			{
				cabin.EnableTouches = state;
			}
			foreach (var kid in Kids)
			{
				kid.EnableTouches = state;
			}
		}

		private void PlayIntro(bool isReminder)
		{
			var introSoundName = "FerrisWheel/" + (isReminder ? "FerrisWheel_Repeat_Instruction" : "FerrisWheel_Intro");
			var wordSoundName = "words/" + _downCabin.Word;

			Application.AppMediaPlayer.PlaySoundsLine(TimeSpan.FromSeconds(1), introSoundName, wordSoundName);
			var animationTime = Application.AppMediaPlayer.GetSoundDuration(introSoundName) + TimeSpan.FromMilliseconds(500);
			_downCabin.AnimateText(animationTime, null);

			_introCabinAnimation = _downCabin;
		}

		public override void OnNavigatedFrom()
		{
			CancelAllAnimations();

			StopHintOrIntro();
			Application.AppMediaPlayer.StopAllSounds();
			Application.AppMediaPlayer.StopAllSoundEffects();
			Application.AppMediaPlayer.Finalize();
			base.OnNavigatedFrom();
		}

		/// <summary>
		/// Restarts the reminder cycle; it runs after the first spin, on every kid tap and when a
		/// cabin voices its word. Every 12 s a tick replays the reminder and, once per navigation,
		/// shows the pointing hand; the third tick stops the timer.
		/// </summary>
		private void StartHint()
		{
			StopHintOrIntro();

			_countHints = 0;
			_hintTimer = gameObject.AddComponent<DispatcherTimer>();
			_hintTimer.Interval = TimeSpan.FromSeconds(12);
			_hintTimer.IsLooped = true;
			_hintTimer.Tick += (sender, args) =>
			{
				PlayIntro(true);
				// Throws if no active kid has the down cabin's letter; the hand's offset and tilt
				// mirror depending on which side of x = 0 the kid stands.
				var kid = Kids.First(candidate => candidate.IsActive && candidate.Letter == _downCabin.CorrectLetter);
				var kidIsLeft = (kid.transform.position.x < 0);
				if (!_handHintShowedOnce)
				{
					_handHintShowedOnce = true;
					HintHand.Init(kid.Label.transform.position + new Vector3(kidIsLeft ? .2f : -.2f, .2f), kid.Label.transform.position, TimeSpan.FromSeconds(1.25), false);
					HintHand.transform.parent.localEulerAngles = new Vector3(0, 0, kidIsLeft ? 75 : 335);
					HintHand.Play();
				}

				_countHints++;
				if (_countHints > 2)
					StopHintOrIntro();
			};
			_hintTimer.Begin();
		}

		private void StopHintOrIntro()
		{
			if (_hintTimer != null)
				Destroy(_hintTimer);
			if (_introCabinAnimation!=null)
				_introCabinAnimation.StopAnimateText();

			HintHand.Stop();
		}

		private void ShowTask()
		{
			// Blocks wrap modulo the pool size: with 33 tasks and, say, 6 cabins, round 5 starts
			// at 30 and cabin 3 takes index 33 % 33 = 0. Kids are shuffled so their order differs
			// from the cabins' order.
			var currentTaskIndex = RoundNumber*Cabins.Count;
			var kidsForInit = new List<Kid>(Kids);
			kidsForInit.Shuffle();
			for (int i = 0; i < Cabins.Count; i++)
			{
				var cabin = Cabins[i];
				var kid = kidsForInit[i];
				var index = (currentTaskIndex + i)%(_tasks.Count);
				var currentTask = _tasks[index];
				kid.Init(currentTask.Letter);
				cabin.Init(currentTask.Prefix, currentTask.Letter);
			}
		}

		private void GoToNextTask()
		{
			RoundNumber += 1;
		}

		private void CheckCorrectLetter(Kid kid)
		{
			// Taps during a wheel spin are ignored; any other tap restarts the hint cycle.
			if (Wheel.IsAnimationRan) return;
			StartHint();
			if (kid.Letter == _downCabin.CorrectLetter)
			{
				kid.HideView();
				_downCabin.ShowKid(kid.KidNumber);
				Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_baloon_click", true);
				Application.AppMediaPlayer.DeferredSoundPlay("words/" + _downCabin.Word, 1000, true);
				SetEnableTouches(false);
				_downCabin.AnimateEnlargeWord(FinishingCurrentCabin);
			}
			else
			{
				_countIncorrectAnswers++;
				// Every second miss adds a voiced line, alternating between the two: count 2 picks
				// index 1 and count 4 picks index 0. The count is reset only in Awake, so it
				// carries over between rounds.
				if (_countIncorrectAnswers%2 == 0)
				{
					var soundName = _incorrectSounds[(_countIncorrectAnswers/2)%_incorrectSounds.Count];
					Application.AppMediaPlayer.DeferredSoundPlay(soundName, 150, true);
					Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_wrong_baloon2", false);
				}
				else
				{
					Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_wrong_baloon2", false);
				}

			}
		}

		private void FinishingCurrentCabin()
		{
			IncreasePassedLevelCount();

			if (NeedShowAchivement)
			{
				MakeNavigationButtonsGray();
				RewardsDataManager.Instance.TryWinDecoration(GetType());
			}

			AnimateUpdateProgressBar(() =>
			{
				// The round ends only when no cabin is unsolved; otherwise one 60-degree turn
				// brings the next cabin down.
				var countNotSolvedCabin = Cabins.Count(c => c.IsSolved == false);
				var isRoundFinished = (countNotSolvedCabin == 0);
				if (isRoundFinished)
					FinishRound();
				else
					GoToNextCabin();
			}, TimeSpan.FromSeconds(.5));
		}

		private void GoToNextCabin()
		{
			Wheel.AnimateToNextCabine(() =>
			{
				SetEnableTouches(true);
				SetDownCabinAndTouches();
				var soundName = "words/" + _downCabin.Word;
				Application.AppMediaPlayer.PlaySound(soundName, true);

			});
			Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_carousel", false);
		}

		private void FinishRound()
		{
			StopHintOrIntro();
			Wheel.ShowRotateAnimation(8, () =>
			{
				SetEnableTouches(true);
				// Touches come back and RoundNumber advances only when the eight-step spin ends.
				GoToNextTask();
				ShowAchievement();
			});
			Application.AppMediaPlayer.PlaySoundEffect("last_letter_sounds/last_letter_sounds_carousel_MUSIC", false);
		}

		private void SetDownCabinAndTouches()
		{
			// Picks the cabin lowest in world y, so it is called from spin callbacks once the
			// wheel has stopped.
			_downCabin = Cabins.OrderBy(c => c.transform.position.y).First();
			Cabins.ForEach(c =>
			{
				c.IsDown = false;
			});
			_downCabin.IsDown = true;
		}

		private void CancelAllAnimations()
		{
			// Finds only components on the page's own object, such as the hint timer; cabins
			// cancel their own animations.
			var dispatcherTimers = gameObject.GetComponents<DispatcherTimer>();
			var storyboards = gameObject.GetComponents<Storyboard>();

			foreach (var dispatcherTimer in dispatcherTimers)
			{
				Destroy(dispatcherTimer);
			}

			foreach (var storyboard in storyboards)
			{
				Destroy(storyboard);
			}

			foreach (var cabin in Cabins)
			{
				cabin.CancelAllAnimations();
			}
		}

		public override void NextTask()
		{
		}

		public override void PrevTask()
		{
		}
	}
}
