/*
 * Plays named clips loaded from Resources/Sounds and drives timing from its own Update. Each voice
 * name gets one cached AudioSource and is tracked with an end time, and Update fires the
 * completion callback once the clip's length has passed. A shared timer list delays actions. A
 * sound line chains voices: each voice's completion schedules the next one after a gap. A line
 * stays alive only while it is in _lines, so removing it cuts the chain. Effects use separate
 * sources per instance, so they can overlap and loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Audio
{
    /// <summary>
    /// Plays the clips under Resources/Sounds by name: voices (one at a time by default, with
    /// completion callbacks when the clip ends), lines of voices, deferred voices, and effects that
    /// may overlap and loop.
    /// </summary>
    public class MediaPlayerBase : MonoBehaviour
    {
        private const string SoundsRoot = "Sounds/";
        /// <summary>
        /// The pause between clips of a line when no gap is given.
        /// </summary>
        private static readonly TimeSpan DefaultGap = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// One reusable source per voice name, created on demand by Source and dropped by Finalize.
        /// </summary>
        private readonly Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Voices started and not yet ended or stopped; Update removes each one when its end time
        /// passes.
        /// </summary>
        private readonly List<Voice> _voices = new List<Voice>();
        /// <summary>
        /// Delayed actions, run by Update once Time.time reaches their Time; clearing this list
        /// cancels every pending delay and line step.
        /// </summary>
        private readonly List<Pending> _timers = new List<Pending>();
        /// <summary>
        /// Lines still playing, matched by reference; the list returned to the caller is the handle
        /// for StopSoundsLine.
        /// </summary>
        private readonly List<List<string>> _lines = new List<List<string>>();
        /// <summary>
        /// Kept apart from _sources so an effect never restarts or stops the voice source of the
        /// same name.
        /// </summary>
        private readonly Dictionary<string, List<AudioSource>> _effects = new Dictionary<string, List<AudioSource>>();

        private class Voice
        {
            public string Name;
            public AudioSource Source;
            public float EndTime;
            public Action OnComplete;
        }

        private class Pending
        {
            public float Time;
            public Action Action;
        }

        public void PlaySound(string name)
        {
            PlaySound(name, true);
        }

        /// <summary> raisePlayingSoundFlag: this voice takes the voice channel and stops the other voices. </summary>
        public void PlaySound(string name, bool raisePlayingSoundFlag)
        {
            PlaySound(name, null, raisePlayingSoundFlag);
        }

        public void PlaySound(string name, Action onComplete, bool raisePlayingSoundFlag = true)
        {
            if (raisePlayingSoundFlag)
            {
                // Stopped voices leave _voices at once, so their completion callbacks are dropped
                // without running.
                StopVoices();
            }
            var source = Source(name);
            source.loop = false;
            source.Play();
            // Completion is judged by clock time: a 2.5 s clip started at Time.time 10 completes
            // on the first Update at or after 12.5. Replaying a name reuses its one source, and
            // the earlier entry keeps its own end time.
            _voices.Add(new Voice { Name = name, Source = source, EndTime = UnityEngine.Time.time + source.clip.length, OnComplete = onComplete });
        }

        public List<string> PlaySoundsLine(params string[] names)
        {
            return PlaySoundsLine(TimeSpan.Zero, DefaultGap, null, names);
        }

        public List<string> PlaySoundsLine(Action onComplete, params string[] names)
        {
            return PlaySoundsLine(TimeSpan.Zero, DefaultGap, onComplete, names);
        }

        public List<string> PlaySoundsLine(TimeSpan delay, params string[] names)
        {
            return PlaySoundsLine(delay, DefaultGap, null, names);
        }

        public List<string> PlaySoundsLine(TimeSpan delay, TimeSpan gap, params string[] names)
        {
            return PlaySoundsLine(delay, gap, null, names);
        }

        private List<string> PlaySoundsLine(TimeSpan delay, TimeSpan gap, Action onComplete, string[] names)
        {
            var line = names.ToList();
            _lines.Add(line);
            // Even a zero delay starts the first clip from Update, not at once.
            After(delay, () => PlayLine(line, 0, gap, onComplete));
            return line;
        }

        private void PlayLine(List<string> line, int index, TimeSpan gap, Action onComplete)
        {
            // Once a line is stopped or cleared, any step still pending for it ends here and
            // onComplete never runs.
            if (!_lines.Contains(line))
            {
                return;
            }
            if (index >= line.Count)
            {
                _lines.Remove(line);
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            // Only the first clip stops other voices. Example with names a and b and a gap of 100
            // ms: a plays, its completion schedules b 0.1 s later, and b's completion schedules
            // index 2, which removes the line and calls onComplete.
            PlaySound(line[index], () => After(gap, () => PlayLine(line, index + 1, gap, onComplete)), index == 0);
        }

        public void StopSoundsLine(List<string> line)
        {
            // Stops every voice with a name in the line, including one started outside it.
            if (line != null && _lines.Remove(line))
            {
                foreach (var name in line)
                {
                    StopSound(name);
                }
            }
        }

        public void DeferredSoundPlay(string name, int milliseconds = 500, bool raisePlayingSoundFlag = true, Action onComplete = null)
        {
            // The deferral goes through the timer list, so StopAllSoundTimers cancels it before it
            // starts.
            After(TimeSpan.FromMilliseconds(milliseconds), () => PlaySound(name, onComplete, raisePlayingSoundFlag));
        }

        public void StopSound(string name)
        {
            // Matches are copied because the loop removes from _voices; removed voices skip their
            // callbacks.
            foreach (var voice in _voices.Where(v => v.Name == name).ToList())
            {
                voice.Source.Stop();
                _voices.Remove(voice);
            }
        }

        public void StopAllSounds()
        {
            StopAllSoundTimers();
            StopVoices();
        }

        public void StopAllSoundTimers()
        {
            // Clearing _lines as well matters: a line voice still playing would otherwise schedule
            // its next step on completion, and PlayLine now drops that step.
            _timers.Clear();
            _lines.Clear();
        }

        private void StopVoices()
        {
            foreach (var voice in _voices)
            {
                voice.Source.Stop();
            }
            _voices.Clear();
        }

        public TimeSpan GetSoundDuration(string name)
        {
            return TimeSpan.FromSeconds(Source(name).clip.length);
        }

        /// <summary> allowDuplicate: play a new instance beside the ones playing instead of restarting. </summary>
        public void PlaySoundEffect(string name, bool allowDuplicate = true, bool isLooped = false, float volume = 1)
        {
            List<AudioSource> playing;
            if (!_effects.TryGetValue(name, out playing))
            {
                playing = new List<AudioSource>();
                _effects[name] = playing;
            }
            // Without duplicates, the first source of the name is restarted. Otherwise an idle
            // source is reused, and a new source is added only when every existing one is playing.
            var source = !allowDuplicate && playing.Count > 0 ? playing[0] : playing.FirstOrDefault(s => !s.isPlaying) ?? NewSource(name);
            if (!playing.Contains(source))
            {
                playing.Add(source);
            }
            source.loop = isLooped;
            source.volume = volume;
            source.Play();
        }

        public void StopSoundEffect(string name)
        {
            List<AudioSource> playing;
            if (_effects.TryGetValue(name, out playing))
            {
                foreach (var source in playing)
                {
                    source.Stop();
                    // Sources are destroyed too, so the next play of the name loads its clip again
                    // through NewSource.
                    Destroy(source);
                }
                _effects.Remove(name);
            }
        }

        public void StopAllSoundEffects()
        {
            // Keys are copied because StopSoundEffect removes them from the dictionary.
            foreach (var name in _effects.Keys.ToList())
            {
                StopSoundEffect(name);
            }
        }

        /// <summary> Unloads the clips of the page being left, except what is still playing. </summary>
        public new void Finalize()
        {
            foreach (var pair in _sources.ToList())
            {
                // Keeps any source still playing or still tracked as a voice, so pending
                // completions and lines are not cut.
                if (pair.Value.isPlaying || _voices.Any(v => v.Source == pair.Value))
                {
                    continue;
                }
                Resources.UnloadAsset(pair.Value.clip);
                Destroy(pair.Value);
                _sources.Remove(pair.Key);
            }
        }

        protected AudioSource Source(string name)
        {
            AudioSource source;
            // A destroyed Unity component compares equal to null, so a source destroyed elsewhere
            // is rebuilt here.
            if (!_sources.TryGetValue(name, out source) || source == null)
            {
                source = NewSource(name);
                _sources[name] = source;
            }
            return source;
        }

        private AudioSource NewSource(string name)
        {
            var source = gameObject.AddComponent<AudioSource>();
            // Resources.Load gives null when no clip of that name is under Resources/Sounds, so
            // names must match those files.
            source.clip = Resources.Load<AudioClip>(SoundsRoot + name);
            return source;
        }

        private void After(TimeSpan delay, Action action)
        {
            _timers.Add(new Pending { Time = UnityEngine.Time.time + (float)delay.TotalSeconds, Action = action });
        }

        protected virtual void Update()
        {
            // Due timers are copied because an action may add new timers; the Remove check skips a
            // timer that an earlier action already cleared.
            foreach (var timer in _timers.Where(t => t.Time <= UnityEngine.Time.time).ToList())
            {
                if (_timers.Remove(timer))
                {
                    timer.Action();
                }
            }
            // Voices are handled after timers, so a completion that schedules a zero-gap step runs
            // it on the next Update at the earliest.
            foreach (var voice in _voices.Where(v => v.EndTime <= UnityEngine.Time.time).ToList())
            {
                // The Remove check skips a voice already stopped by an earlier callback in this
                // pass.
                if (_voices.Remove(voice) && voice.OnComplete != null)
                {
                    voice.OnComplete();
                }
            }
        }
    }
}
