/*
 * Shows one lettered duck that can play a short falling sequence of four sprite frames. SetSprite
 * keeps the frame index, the sprite name and a vertical squash of the label in step, so the letter
 * flattens as the duck tips over. Only indices 1 to 4 have a label scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.FenvilorLib.Unity3D.Timer;

namespace Assets.Scripts.Pages.IdentifyVowel
{
	public class Duck : MonoBehaviour
	{
		public UISprite View;
		public UILabel Label;
		public string Letter;
		public int MinSpriteIndex = 1;
		public int MaxSpriteIndex = 4;
		public int CurrentSpriteIndex;
		public bool IsDown = false;
		private DispatcherTimer _fallAnimation;
		private Dictionary<int, Vector2> _labelScales = new Dictionary<int, Vector2>
		{
			{1, new Vector2(1,1)},
			{2, new Vector2(1,0.7f)},
			{3, new Vector2(1,0.3f)},
			{4, new Vector2(1,0.1f)}
		};

		
		public void Init(char letter)
		{
			Letter = letter.ToString();
			Label.text = Letter;
			SetSprite(MinSpriteIndex);
			IsDown = false;
		}

		public void FallAnimation(Action callback)
		{
			if (_fallAnimation!= null)
				Destroy(_fallAnimation);
			_fallAnimation = gameObject.AddComponent<DispatcherTimer>();
			_fallAnimation.IsLooped = true;
			_fallAnimation.Interval = TimeSpan.FromMilliseconds(100);
			
			_fallAnimation.Tick += (sender, args) =>
			{
				if (CurrentSpriteIndex == 0)
					_fallAnimation.Interval = TimeSpan.FromMilliseconds(60);
				// Starting from frame 1 after Init, the ticks move to frames 2, 3 and 4, and the
				// hit sound plays on the tick that begins at frame 2. The fourth tick pushes the
				// index to 5, stops the timer, sets IsDown and runs the callback, about 400 ms in
				// all.
				if (CurrentSpriteIndex == MaxSpriteIndex/2)
					Application.AppMediaPlayer.PlaySoundEffect("identify_vowels/identify_vowels_duck_hit_CORRECTED2", false);
				CurrentSpriteIndex++;
				if (CurrentSpriteIndex > MaxSpriteIndex)
				{
					_fallAnimation.Stop();
					IsDown = true;
					if (callback!=null)
						callback();
				}
				else
				{
					SetSprite(CurrentSpriteIndex);
				}
			};
			
			_fallAnimation.Begin();
		}

		private void SetSprite(int spriteIndex)
		{
			Label.transform.localScale = _labelScales[spriteIndex];
			CurrentSpriteIndex = spriteIndex;
			View.spriteName = "Duck_" + spriteIndex;
		}
	}
}
