/*
 * Moves a row of Duck objects across the screen by sliding this container rather than each duck.
 * AddDucks creates a new set to the right of the current ducks and slides the container left until
 * the new set's middle reaches where the container's origin was. GoAwayDucks slides everything a
 * fixed 1680 units and then removes it. Each slide starts the looping sliding sound after a
 * one-second timer and stops it on completion, and Stop tears both down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;

namespace Assets.Scripts.Pages.IdentifyVowel
{
	public class DuckSet : MonoBehaviour
	{
		private readonly TimeSpan _delayBeforeDucksMove = TimeSpan.FromMilliseconds(1000);
		public GameObject DuckPrefab;

		public List<Duck> Ducks = new List<Duck>();
		public float Distance = 200;
		private Storyboard _ducksAnimation;
		public bool IsAnimationRun;
		private DispatcherTimer _slidingSoundTimer;
		private const string SlidingSoundName = "identify_vowels/identify_vowels_ducks_sliding";

		public void Clear()
		{
			gameObject.RemoveAllChild();
			Ducks.Clear();
			ReturnToInitPlace();
			Destroy(_ducksAnimation);
		}

		private void ReturnToInitPlace()
		{
			transform.localPosition = new Vector3(0, transform.localPosition.y);
		}

		public void AddDucks(List<char> letters, Action callback)
		{
			PlaySlidingSoundWithDelay(_delayBeforeDucksMove);
			IsAnimationRun = true;
			var maxOfCurrentX = 0f;
			for (int i = 0; i < Ducks.Count; i++)
			{
				if (Ducks[i].transform.localPosition.x > maxOfCurrentX)
					maxOfCurrentX = Ducks[i].transform.localPosition.x;
			}          
			// With no ducks the first new duck starts at 1000; otherwise it starts two spacings
			// past the rightmost current duck, with the search starting from 0, so ducks at -200,
			// 0 and 200 give 600.
			var firstDuckX = (Ducks.Count == 0) ? 1000 : maxOfCurrentX + Distance*2;
			var lastDuckX = 0f;
			var newSet = new List<Duck>();
			for (int i = 0; i < letters.Count; i++)
			{
				var letter = letters[i];
				var duckGO = Instantiate(DuckPrefab) as GameObject;
				duckGO.transform.parent = transform;
				duckGO.transform.localScale = Vector2.one;
				var duck = duckGO.GetComponent<Duck>();
				duck.Init(letter);
				lastDuckX = firstDuckX + Distance * i;
				duck.transform.localPosition = new Vector2(lastDuckX,0);
				newSet.Add(duck);
			}

			if (_ducksAnimation != null)
				Destroy(_ducksAnimation);
			_ducksAnimation = gameObject.AddComponent<Storyboard>();
			var y = transform.localPosition.y;
			var fx = transform.localPosition.x;
			// The slide distance equals the new set's midpoint, and the duration is one
			// millisecond per unit: three letters added to an empty set with Distance 200 sit at
			// 1000, 1200 and 1400, so path is 1200 and the slide lasts 1200 ms.
			var path = (lastDuckX + firstDuckX) * 0.5f;
			var tx = fx - path;

			var moveAnimation = new DoubleAnimation
			{
				BeginTime = -_delayBeforeDucksMove,
				From = fx,
				To = tx,
				Duration = TimeSpan.FromMilliseconds(path)
			};
			moveAnimation.Tick += (x) => { transform.localPosition = new Vector2((float)x, y); };
			_ducksAnimation.Children.Add(moveAnimation);
			// On completion the old ducks are destroyed, the container shifts back by path and
			// each new duck moves by -path, so nothing moves on screen; in the example the ducks
			// end at -200, 0 and 200 with the container at its starting x.
			_ducksAnimation.Completed += (sender, args) =>
			{
				IsAnimationRun = false;
				foreach (var duck in Ducks)
				{
					Destroy(duck.gameObject);
				}
				Ducks = newSet;
				var localPosition = transform.localPosition;
				localPosition.x += path;
				transform.localPosition = localPosition;
				foreach (var duck in Ducks)
				{
					var localPositionOfDuck = duck.transform.localPosition;
					localPositionOfDuck.x -= path;
					duck.transform.localPosition = localPositionOfDuck;
				}
				if (callback!=null)
				{
					callback();
				}
				StopSlidingSound();
			};
			_ducksAnimation.Begin();
		}

		private static void StopSlidingSound()
		{
			Application.AppMediaPlayer.StopSoundEffect(SlidingSoundName);
		}

		private void PlaySlidingSoundWithDelay(TimeSpan delay)
		{
			_slidingSoundTimer = gameObject.AddComponent<DispatcherTimer>();
			_slidingSoundTimer.Tick += (sender, args) =>
			{
				Application.AppMediaPlayer.PlaySoundEffect(SlidingSoundName, false, true, 0.6f);
				Destroy(_slidingSoundTimer);
			};
			_slidingSoundTimer.Interval = delay;
			_slidingSoundTimer.Begin();
		}

		public void GoAwayDucks(Action callback)
		{
			PlaySlidingSoundWithDelay(_delayBeforeDucksMove);

			if (_ducksAnimation != null)
				Destroy(_ducksAnimation);
			_ducksAnimation = gameObject.AddComponent<Storyboard>();
			var y = transform.localPosition.y;
			var fx = transform.localPosition.x;
			const float path = 1680;
			var tx = fx - path;

			var moveAnimation = new DoubleAnimation
			{
				BeginTime = -_delayBeforeDucksMove,
				From = fx,
				To = tx,
				Duration = TimeSpan.FromMilliseconds(path)
			};
			moveAnimation.Tick += (x) => { transform.localPosition = new Vector2((float)x, y); };
			_ducksAnimation.Children.Add(moveAnimation);
			_ducksAnimation.Completed += (sender, args) =>
			{
				IsAnimationRun = false;
				Ducks.Clear();
				gameObject.RemoveAllChild();
				var localPosition = transform.localPosition;
				localPosition.x += path;
				transform.localPosition = localPosition;
			
				if (callback != null)
				{
					callback();
				}
				StopSlidingSound();
			};
			_ducksAnimation.Begin();
		}

		public void Stop()
		{
			Destroy(_ducksAnimation);
			Destroy(_slidingSoundTimer);
			StopSlidingSound();
		}
	}
}
