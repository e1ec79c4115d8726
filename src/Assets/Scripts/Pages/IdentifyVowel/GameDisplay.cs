/*
 * Drives a two-digit score readout made of a units sprite and a tens sprite whose names are digit
 * strings. UpdateDisplay refreshes either at once or after a delay on a DispatcherTimer,
 * optionally restarting the score sound. Either way it forces both digits visible, which also
 * overrides a blink in progress.
 */
using System;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages.IdentifyVowel
{
	public class GameDisplay : MonoBehaviour
	{
		public UISprite Units;
		public UISprite Tens;
		private DispatcherTimer _animationTimer;

		public int DisplayCount { get; set; }

		public void Reset(int initValue = 0)
		{
			DisplayCount = initValue;
			UpdateDisplay(false);
		}

		public void UpdateDisplay(TimeSpan delay, bool withSoundEffect, Action callback)
		{
			Units.gameObject.SetActive(true);
			Tens.gameObject.SetActive(true);
			if (delay == TimeSpan.Zero)
			{
				UpdateDisplay(withSoundEffect);
				if (callback != null)
					callback();
				return;
			}

			var dispatcherTimer = gameObject.AddComponent<DispatcherTimer>();
			dispatcherTimer.DestroyOnDisable = true;
			dispatcherTimer.Interval = delay;

			dispatcherTimer.Tick += (sender, args) =>
			{
				UpdateDisplay(withSoundEffect);
				if (callback != null)
					callback();
			};

			dispatcherTimer.Begin();
		}

		private void UpdateDisplay(bool withSoundEffect)
		{
			if (withSoundEffect)
			{
				Application.AppMediaPlayer.StopSoundEffect("identify_vowels/identify_vowels_score2");
				Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_score2", false);
			}
			
			Units.spriteName = (DisplayCount%10).ToString();
			// For 47 the units sprite is "7" and the tens sprite is "4"; values from 0 to 9 show a
			// leading "0".
			Tens.spriteName = (DisplayCount/10).ToString();
		}

		public void ShowBlinkingAnimation()
		{
			if (_animationTimer != null)
				Destroy(_animationTimer);
			_animationTimer = gameObject.AddComponent<DispatcherTimer>();
			_animationTimer.DestroyOnDisable = true;
			_animationTimer.IsLooped = true;
			_animationTimer.Interval = TimeSpan.FromMilliseconds(400);
			var index = 0;
			_animationTimer.Tick += (sender, args) =>
			{
				// Even ticks hide the digits and odd ticks show them; the timer stops when index
				// reaches 6 and leaves both digits visible, so the blink lasts about 2.4 s with
				// three off phases.
				var setActive = (index%2 != 0);
				Units.gameObject.SetActive(setActive);
				Tens.gameObject.SetActive(setActive);
				index += 1;
				if (index == 6)
				{
					_animationTimer.Stop();
					Units.gameObject.SetActive(true);
					Tens.gameObject.SetActive(true);
				}
			};
			_animationTimer.Begin();
		}
	}
}
