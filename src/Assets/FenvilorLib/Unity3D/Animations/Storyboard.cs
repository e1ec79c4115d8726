/*
 * Drives a set of animations from Unity's frame loop. Begin restarts every child and sets the
 * running flag. Each Update advances all children by the frame time. When a pass finds them all
 * finished, the flag drops and Completed fires once. Stop only freezes the children where they
 * are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Animations
{
    /// <summary> Runs its child animations in scaled time; Completed once every child is done. </summary>
    public class Storyboard : MonoBehaviour
    {
        private readonly List<AnimationBase> _children = new List<AnimationBase>();
        private bool _running;

        public event EventHandler Completed;

        public List<AnimationBase> Children
        {
            get { return _children; }
        }

        public void Begin()
        {
            foreach (var child in _children)
            {
                child.Start();
            }
            _running = true;
        }

        public void Stop()
        {
            _running = false;
        }

        private void Update()
        {
            if (!_running)
            {
                return;
            }
            var finished = true;
            // Iterates a copy so a Tick handler can add or remove children during the pass.
            foreach (var child in _children.ToArray())
            {
                child.Advance(UnityEngine.Time.deltaTime);
                finished &= child.IsFinished;
                // A Tick handler may stop or destroy the storyboard; the pass then ends and
                // Completed is not raised.
                if (!_running || this == null)
                {
                    return;
                }
            }
            if (finished)
            {
                // Cleared before raising Completed so a handler that calls Begin leaves the
                // storyboard running.
                _running = false;
                if (Completed != null)
                {
                    Completed(this, EventArgs.Empty);
                }
            }
        }
    }
}
