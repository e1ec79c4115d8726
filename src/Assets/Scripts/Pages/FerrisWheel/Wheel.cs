/*
 * Rotates the wheel about its z axis in 60-degree steps, one step per cabin, driven by a
 * Storyboard component added to the wheel's object. IsAnimationRan stays true while a rotation
 * runs, and the looping carousel sound plays until the storyboard completes; the optional callback
 * runs after that.
 */
using System;
using Assets.FenvilorLib.Unity3D.Animations;
using UnityEngine;

namespace Assets.Scripts.Pages.FerrisWheel
{
	public class Wheel : MonoBehaviour
	{
		private const string WheelRotationSound = "last_letter_sounds/last_letter_sounds_carousel_LOOPED";
		public bool IsAnimationRan;
		private Storyboard _animation;

		public void SetStartPosition()
		{
			IsAnimationRan = false;
			transform.localEulerAngles = Vector3.zero;
			if (_animation != null) Destroy(_animation);
		}

		public void AnimateToNextCabine(Action callback)
		{
			ShowRotateAnimation(1, callback);
		}

		public void ShowRotateAnimation(int countCabins, Action callback)
		{
			IsAnimationRan = true;

			if (_animation != null)
				Destroy(_animation);

			_animation = gameObject.AddComponent<Storyboard>();
			
			var startAngle = transform.localEulerAngles.z;
			// Snaps to the next multiple of 60: from 130 degrees with one cabin, 130 % 60 is 10,
			// so delta is 50, the final angle is 180 and the duration is 1000 ms; a remainder
			// above 59 is ignored and a full 60 is added.
			var delta = (60 * countCabins) - (startAngle%60 > 59 ? 0 : startAngle % 60);
			var finalAngle = startAngle + delta;

			Debug.Log("startAngle:" + startAngle + " finalAngle:" + finalAngle + " delta:" + delta);
			
			var rotateAnimation = new DoubleAnimation
			{
				From = startAngle,
				To = finalAngle,
				Duration = TimeSpan.FromMilliseconds(delta * 20)
				
			};
			rotateAnimation.Tick += (angle) => { transform.localEulerAngles = new Vector3(0, 0, (float) angle); };
			_animation.Children.Add(rotateAnimation);
			_animation.Completed += (sender, args) =>
			{
				Application.AppMediaPlayer.StopSoundEffect(WheelRotationSound);
				IsAnimationRan = false;
				if (callback!=null)
					callback();
			};
			Application.AppMediaPlayer.PlaySoundEffect(WheelRotationSound, false, true, 0.6f);
			_animation.Begin();
		}
	}
}
