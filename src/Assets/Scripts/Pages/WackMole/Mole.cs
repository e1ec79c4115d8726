/*
 * Moves one mole between MinYPosition and MaxYPosition through a Storyboard it rebuilds for each
 * movement, shows a letter while the mole is up, and lights a correct or incorrect lamp when it is
 * hit. MoveUpAnimation sets IsActive and IsAnimationRun, and when the rise completes it starts a
 * 1500 ms timer whose tick hides the lamp and lowers the mole. MoveDownAnimation clears both flags
 * once the descent completes. IsPressed lets callers hit-test world positions against the
 * collider.
 */
namespace Assets.Scripts.Pages.WackMole
{
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using Random = System.Random;
using Application = Assets.Scripts.Application;

public class Mole : MonoBehaviour
{
     public UILabel Label;
     public BoxCollider BoxCollider;
     public UISprite Light;
     public string Letter;
     public float MinYPosition;
     public float MaxYPosition;
     public int Depth;
     public bool IsActive;
     public bool IsAnimationRun;

    private Storyboard _upDownAnimation;
     private DispatcherTimer _predownTimer;

     private void Start()
     {
          IsActive = false;
          Depth = Label.depth;
          Init();
         
          // The pre-down timer is created here in Start, so MoveUpAnimation and OnLampAndMoveDown
          // depend on Start having run first.
          _predownTimer = gameObject.AddComponent<DispatcherTimer>();
          _predownTimer.Interval = TimeSpan.FromMilliseconds(1500);

          _predownTimer.Tick += (sender, args) =>
          {
               Light.gameObject.SetActive(false);
               MoveDownAnimation();
               IsActive = false;
          };
     }
	
     public void Init()
     {
         var pos = transform.localPosition;
         pos.y = MinYPosition;
    	transform.localPosition = pos;
    	Light.gameObject.SetActive(false);

    	// Removing the Storyboard component drops any movement still in progress, so it cannot
    	// keep writing a y position after the reset above.
    	if (_upDownAnimation != null)
    	     Destroy(_upDownAnimation);
     }

     public void MoveUpAnimation(string letter)
     {
          Light.gameObject.SetActive(false);

          Letter = letter;
          Label.text = Letter;

          IsActive = true;
          IsAnimationRun = true;

          MoveAnimation(MaxYPosition, () =>
          {
               // The stay-up countdown begins only after the rise has finished, so the mole spends
               // the full 1500 ms interval at the top before the tick lowers it.
               _predownTimer.Begin();
           Application.AppMediaPlayer.PlaySoundEffect("find_the_middle_letters/mole_up");
          });
     }
	
     public void MoveDownAnimation()
     {
          IsActive = false;
          MoveAnimation(MinYPosition, () =>
          {
               IsActive = false;
               IsAnimationRun = false; 
          });
     }

     public void OnLampAndMoveDown(bool isCorrect)
     {
    	Light.gameObject.SetActive(true);
    	Light.spriteName = isCorrect ? "Light_Correct" : "Light_Incorrect";

    	Application.AppMediaPlayer.PlaySoundEffect("find_the_middle_letters/mole_smack");

    	// A hit restarts the countdown only while it is running, which gives the lit lamp a fresh
    	// 1500 ms before the tick hides it and lowers the mole.
    	if (_predownTimer.IsEnabled)
    	{
    		_predownTimer.Stop();
    		_predownTimer.Begin();
    	}
     }
	
     private void MoveAnimation(float targetY, Action callback)
     {
    	if (_upDownAnimation != null)
    	     Destroy(_upDownAnimation);

    	_upDownAnimation = gameObject.AddComponent<Storyboard>();

    	var x = transform.localPosition.x;
    	var fromY = transform.localPosition.y;

    	var animation = new DoubleAnimation { From = fromY, To = targetY, Duration = TimeSpan.FromMilliseconds(500) };
    	// x is captured once, and the Vector2 converts to a Vector3 with z set to 0, so each tick
    	// changes only y.
    	animation.Tick += y => transform.localPosition = new Vector2(x, (float) y);

    	_upDownAnimation.Children.Add(animation);

    	_upDownAnimation.Completed += (sender, args) =>
    	{
    		if (callback != null)
    		     callback();
    	};

    	_upDownAnimation.Begin();
     }

     public bool IsPressed(IEnumerable<Vector3> worldPositions)
     {
    	var bounds = BoxCollider.bounds;
    	// The sequence is enumerated once into a list. The bounds are the collider's world-space
    	// box, and an empty sequence returns false.
    	var positions = worldPositions.ToList();

	    for (int i = 0; i < positions.Count; i++)
		    if (bounds.Contains(positions[i]))
			    return true;

	    return false;
     }
}
}
