/*
 * Runs the word mode. Word tasks from a shuffled list are shown with the middle letter blanked,
 * and the player must hit the mole that carries that letter. A correct tap fills the blank, gets
 * the solved count from WordSolved, hides moles through HideMolesAfterTap, voices the word and
 * runs the enlarge animations. After AnimationSolvedCompleted and a further 1.5 s delay, the game
 * finishes at three solved words or moves to the next task, with StartMoles passed to the sound
 * line. The owner must set the delegate fields before OnTap runs.
 */
namespace Assets.Scripts.Pages.WackMole
{
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using Random = System.Random;
using Application = Assets.Scripts.Application;

public class WakeMoleWordGame : WackMoleGameBase
{
    private readonly List<char> _allLetters;
    public Action<Mole> HideMolesAfterTap;
    private Random _random;
    private List<WordTask> Tasks;
    private int _currentTaskIndex;
    private readonly List<string> _introSounds;

    public Action StartMoles;

    public Func<int> WordSolved;

    public Action<Action> AnimationSolvedCompleted;

    public WakeMoleWordGame()
    {
    	_allLetters = new List<char>();

    	_introSounds = new List<string>
    	{
    		"WackMole/wam_13",
    		"WackMole/wam_14"
    	};

    	Tasks = WordTask.GetTasks();
    	Tasks.Shuffle();
    	// Starting at -1 makes the first GoToNextTask call select index 0.
    	_currentTaskIndex = -1;
    }
	
    public override void Init()
    {
    	Timer.Init();
    	ProgressBar.gameObject.SetActive(true);
    	_allLetters.Clear();
    	for (var asciiIndex = 'a'; asciiIndex <= 'z'; ++asciiIndex)
    		_allLetters.Add(asciiIndex);

    	_random = new Random();
    	GoToNextTask();
    	ShowWord();

    	Application.AppMediaPlayer.PlaySoundsLine(new []
    	{
    		"WackMole/wam_11",
    		"words/" + GetCorrectWord()
    	});
    }

    public override void StartGame(){}
	
     private void GoToNextTask()
     {
    	_currentTaskIndex++;
    	// Once the list is used up, a fresh list is fetched and shuffled, so a task comes back
    	// only after a full pass.
    	if (_currentTaskIndex >= Tasks.Count)
    	{
    		_currentTaskIndex = 0;
    		Tasks = WordTask.GetTasks();
    		Tasks.Shuffle();
    	}
     }

    private void ShowWord()
    {
    	SetLabelsInitialView();

    	var currentTask = Tasks[_currentTaskIndex];
    	PrefixLabel.text = currentTask.Prefix;
    	MiddleLabel.text = "_";
    	SuffixLabel.text = currentTask.Sufix;
    }

    private void SetLabelsInitialView()
    {
        PrefixLabel.transform.localScale = SuffixLabel.transform.localScale = 
            MiddleLabel.transform.localScale = Vector3.one;

        PrefixLabel.effectStyle = MiddleLabel.effectStyle = SuffixLabel.effectStyle = UILabel.Effect.None;
    }

    public override void OnTap(Mole mole)
    {
    	if (mole.Letter == GetCorrectLetter())
    	{
    		// This is called before the animations, so passedLevels already counts the current
    		// word; the delayed tick compares it with 3.
    		var passedLevels = WordSolved();
    		mole.OnLampAndMoveDown(true);

    		MiddleLabel.text = GetCorrectLetter();

    		HideMolesAfterTap(mole);

    		Application.AppMediaPlayer.DeferredSoundPlay("words/" + GetCorrectWord());

    		AnimateEnlargeWord(() => {
    			AnimationSolvedCompleted( () =>
    			{
    				// The delay timer lives on MiddleLabel's object and is set to destroy on
    				// disable.
    				var delayTimer = MiddleLabel.gameObject.AddComponent<DispatcherTimer>();
    				delayTimer.Interval = TimeSpan.FromSeconds(1.5);
    				delayTimer.DestroyOnDisable = true;
    				delayTimer.Tick += (sender, args) => {
	    				// passedLevels must be 1, 2 or 3 at this point: 3 ends the game, while 1
	    				// selects wam_13 and 2 selects wam_14 from the two-entry _introSounds.
	    				if (passedLevels == 3)
    					// good, congratulations ...
    						Application.AppMediaPlayer.PlaySound("WackMole/wam_15", Finish, raisePlayingSoundFlag: false);

    					else
    					{
    						var sounds = new List<string>
    						{
    							_introSounds[passedLevels-1]
    						};

    						// The task advances before GetCorrectWord so that the spoken word
    						// belongs to the new task.
    						GoToNextTask();
    						ShowWord();

    						// try to find next word...
    						sounds.Add("words/" + GetCorrectWord());

                            Application.AppMediaPlayer.PlaySoundsLine(StartMoles, sounds.ToArray());
    					}
    				};
					
    				delayTimer.Begin();
    			});
    		});
    	}
    	else
    	{
    		Application.AppMediaPlayer.PlaySound("WackMole/wam_12");
    		mole.OnLampAndMoveDown(false);
    	}
    }
	
     private string GetCorrectLetter()
    {
    	return Tasks[_currentTaskIndex].Letter.ToString();
    }

    private string GetCorrectWord()
    {
    	return Tasks[_currentTaskIndex].GetWord();
    }

    private void Finish()
    {
    	Debug.Log("Finished: WakeMoleWordGame !");

    	SuffixLabel.text = PrefixLabel.text = MiddleLabel.text = string.Empty;

    	if (OnFinish != null)
    		OnFinish();
    }
	
     public override string GetNextLetter()
     {
    	// Next(3) returns 1 or 2 two times in three, and those cases pick a random letter from all
    	// 26, which can itself be the target. The target therefore appears with chance 1/3 + 2/3 ×
    	// 1/26 = 28/78, about 36%.
    	if (_random.Next(3) > 0)
    		return _allLetters[_random.Next(_allLetters.Count)].ToString();

    	return GetCorrectLetter();
     }
	
     private void AnimateEnlargeWord(Action onComplete)
     {
    	MiddleLabel.effectStyle = UILabel.Effect.Outline;
    	RunMiddleAnimation();
    	RunWholeWordAnimation(onComplete);
     }
	
     private void RunWholeWordAnimation(Action onComplete)
     {
    	// The whole word scales through MiddleLabel's parent, from 1 up to 1.6 and back to 1, with
    	// each step lasting 500 ms and having its own BeginTime. Only this storyboard's Completed
    	// handler removes the outline and calls onComplete.
    	var enlarge = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(500), From = 1, To = 1.6f, BeginTime = TimeSpan.FromMilliseconds(-1200) };
    	enlarge.Tick += value => MiddleLabel.transform.parent.localScale = Vector3.one * (float)value;

    	var reduce = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(500), From = 1.6f, To = 1, BeginTime = TimeSpan.FromMilliseconds(-1700) };
    	reduce.Tick += value => MiddleLabel.transform.parent.localScale = Vector3.one * (float)value;

    	var storyboard = MiddleLabel.gameObject.AddComponent<Storyboard>();

    	storyboard.Children.Add(enlarge);
    	storyboard.Children.Add(reduce);

    	storyboard.Completed += (sender, args) => {
    		MiddleLabel.effectStyle = UILabel.Effect.None;
    		if (onComplete != null)
    			onComplete();
    	};

    	storyboard.Begin();
     }
	
     private void RunMiddleAnimation()
     {
    	// AutoReverse brings the middle letter's own scale from 1.6 back to 1 after it grows. This
    	// storyboard has no Completed handler.
    	var animation = new DoubleAnimation { AutoReverse = true, Duration = TimeSpan.FromMilliseconds(500), From = 1, To = 1.6f };
    	animation.Tick += value => MiddleLabel.transform.localScale = Vector3.one * (float)value;

    	var storyboard = MiddleLabel.gameObject.AddComponent<Storyboard>();
    	storyboard.Children.Add(animation);

    	storyboard.Begin();
     }

    public override void Exit()
    {
    	// Both animation methods attach their storyboards to MiddleLabel's object, so destroying
    	// every Storyboard there stops them, and SetLabelsInitialView then resets the label scales
    	// and effects.
    	var storyboards = MiddleLabel.GetComponents<Storyboard>();

    	foreach (var storyboard in storyboards)
    		UnityEngine.Object.Destroy(storyboard);

    	SetLabelsInitialView();
    }
}
}
