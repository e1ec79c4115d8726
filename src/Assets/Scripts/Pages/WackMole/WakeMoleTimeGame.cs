/*
 * Runs the timed mode. Each round picks one vowel as the target, announces it, and counts taps on
 * moles that show that vowel until the lamps timer ends or the count reaches 12. Init prepares the
 * letter pools and labels and queues the intro sounds, and StartGame starts the round timer and
 * the 4 s reminder. OnTap scores each tap, GetNextLetter supplies letters to rising moles, and
 * Finish stops both timers, calls OnFinish and voices the score.
 */
namespace Assets.Scripts.Pages.WackMole
{
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using Random = System.Random;
using Application = Assets.Scripts.Application;

public class WakeMoleTimeGame : WackMoleGameBase
{
    /// <summary>
    /// This score ends the round early and selects the maximum-score sound.
    /// </summary>
    private const int MaximumTotalResult = 12;
    private readonly List<char> _correctLetters;
    private List<char> _incorrectLetters;
	private string _correctLetter;
    private int _displayCounter;
    private int _indexCorrectLetter;
    private Random _random;
    private bool _isFirstTime;
    public DispatcherTimer ReminderTimer;
	
    public WakeMoleTimeGame()
    {
    	_correctLetters = new List<char> { 'a', 'e', 'i', 'o', 'u' };
    	_isFirstTime = true;
    }
	
    public override void Init()
    {
    	Timer.Init();
    	ProgressBar.gameObject.SetActive(false);

    	// The letter pools and the random source are built only on the first Init. The consonant
    	// pool holds every letter from a to z that is not in the vowel list, which makes 21
    	// letters.
    	if (_incorrectLetters == null)
    	{
    		_incorrectLetters = new List<char>();

    		for(var asciiIndex = 'a' ; asciiIndex <= 'z' ; ++asciiIndex)
    			if(!_correctLetters.Contains(asciiIndex))
    				_incorrectLetters.Add(asciiIndex);

    		_correctLetters.Shuffle();

    		_indexCorrectLetter = 0;
    		_random = new Random();
    	}

    	// The index survives across rounds and wraps with modulo, so rounds step through the
    	// shuffled vowels and repeat after five: the sixth Init reads index 5 % 5 = 0, the first
    	// vowel again.
    	_correctLetter = _correctLetters[_indexCorrectLetter%_correctLetters.Count].ToString();
    	_indexCorrectLetter++;
    	Debug.Log("_correctLetter:" + _correctLetter);

    	_displayCounter = 0;

    	PrefixLabel.text = string.Empty;
    	MiddleLabel.text = _displayCounter.ToString();
    	SuffixLabel.text = string.Empty;
    	var openingSound = "";

    	if (_isFirstTime)
    	{
    		_isFirstTime = false;
    		openingSound = "WackMole/wam_1";
    	}

    	else
    	{
    		openingSound = "WackMole/wam_2";
    	}

    	var letterSound = "WackMole/letter_" + _correctLetter;
               Application.AppMediaPlayer.PlaySoundsLine(new[]
    	{
    		openingSound,
    		"WackMole/wam_3",
    		letterSound,
    		"WackMole/wam_5",
    		"WackMole/wam_6"
    	});

    	ReminderTimer.Interval = TimeSpan.FromSeconds(4);
    	// Removing the handler before adding it keeps exactly one subscription when Init runs for
    	// several rounds; removing a handler that is not attached does nothing.
    	ReminderTimer.Tick -= SoundReminderHint;
    	ReminderTimer.Tick += SoundReminderHint;
    }
	
     private void SoundReminderHint(object sender, EventArgs e)
     {
          Application.AppMediaPlayer.PlaySound("WackMole/wam_10");
     }
	
     public override void StartGame()
     {
          Timer.StartTimer(Finish);
          ReminderTimer.Begin();
     }
	
     private void Finish()
     {
    	Debug.Log("Finished: WakeMoleTimeGame !");
    	Timer.StopTimer();
    	ReminderTimer.Stop();

    	if (OnFinish != null)
    	{
    		OnFinish();
    	}

    	// Scores of 0 and of 12 or more get fixed sounds. Any other score, for example 7, plays
    	// wam_8 followed by "numbers/number_7".
    	if (_displayCounter <= 0)
    	    Application.AppMediaPlayer.PlaySound("shared/got0");
    	else if (_displayCounter >= MaximumTotalResult)
    	    Application.AppMediaPlayer.PlaySound("shared/complement_gotMaximum");
    	else
               Application.AppMediaPlayer.PlaySoundsLine(new []
    	    {
    		"WackMole/wam_8",
    		"numbers/number_"+ _displayCounter
    	    });
     }
	
    public override void OnTap(Mole mole)
    {
        if (mole.Letter == _correctLetter)
        {
            ReminderTimer.Stop();

            mole.OnLampAndMoveDown(true);
            _displayCounter++;
            MiddleLabel.text = _displayCounter.ToString();

            // Reaching 12 ends the round at once, without waiting for the timer.
            if (_displayCounter >= MaximumTotalResult)
                Finish();
        }
        else
        {
            mole.OnLampAndMoveDown(false);
        }
    }
	
     public override string GetNextLetter()
     {
    // When no raised mole shows a wrong letter, the next mole gets a random consonant, which keeps
    // a distractor on screen; otherwise it gets the target vowel.
    if (!Moles.Any(m => m.IsActive && m.Letter != _correctLetter))
        return _incorrectLetters[_random.Next(_incorrectLetters.Count)].ToString();

    return _correctLetter;
     }

     public override void Exit()
    {
    	ReminderTimer.Stop();
    }
}	
}
