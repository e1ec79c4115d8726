/*
 * Common shape of the mole game modes: public fields hold the lamps timer, the progress bar, the
 * prefix, middle and suffix labels, an OnFinish callback and the Moles list, and each mode
 * implements Init, StartGame, OnTap, GetNextLetter and Exit.
 */
using System;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.ProgressTools;
using UnityEngine;

namespace Assets.Scripts.Pages.WackMole
{
public abstract class WackMoleGameBase
{
     public LampsTimer Timer;
     public ProgressBar ProgressBar;
     public UILabel PrefixLabel;
     public UILabel MiddleLabel;
     public UILabel SuffixLabel;
     public Action OnFinish;
     public TimeSpan StartTimeDelay;

     public abstract void Init();
     public abstract void StartGame();
     public abstract void OnTap(Mole mole);
     public abstract string GetNextLetter();
     public abstract void Exit();

     public List<Mole> Moles = new List<Mole>();
}
}
