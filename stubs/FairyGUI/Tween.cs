// Stand-in for FairyGUI: tweens (GTweener), transitions and the hidden updater that steps them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Only four ease kinds exist here; FairyGUI's EaseType also has sine, cubic, elastic, bounce
    /// and other curves.
    /// </summary>
    public enum EaseType
    {
        Linear,
        QuadOut,
        ExpoIn,
        ExpoOut
    }

    public delegate void GTweenCallback();
    public delegate void PlayCompleteCallback();

    /// <summary>
    /// This GTweener has no delay, repeat, yoyo, pause or time-scale settings, all of which
    /// FairyGUI's GTweener offers, and each Start makes a new object where FairyGUI reuses pooled
    /// tweeners.
    /// </summary>
    public class GTweener
    {
        private readonly GObject _target;
        private readonly float[] _from;
        private readonly float[] _to;
        private readonly float[] _value;
        private readonly Action<float[]> _apply;
        private readonly float _duration;
        private float _elapsed;
        private bool _started;
        private EaseType _ease = EaseType.QuadOut;
        private GTweenCallback _onStart;
        private GTweenCallback _onComplete;

        private GTweener(GObject target, float[] from, float[] to, float duration, Action<float[]> apply)
        {
            _target = target;
            _from = from;
            _to = to;
            _value = (float[])from.Clone();
            _duration = duration;
            _apply = apply;
        }

        private bool _completed;

        internal static GTweener Start(GObject target, float[] from, float[] to, float duration, Action<float[]> apply)
        {
            var t = new GTweener(target, from, to, duration, apply);
            StageRunner.Add(t);
            return t;
        }

        public GTweener SetEase(EaseType ease)
        {
            _ease = ease;
            return this;
        }

        public GTweener OnStart(GTweenCallback callback)
        {
            _onStart = callback;
            return this;
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            _onComplete = callback;
            return this;
        }

        public void Kill(bool complete = false)
        {
            if (_completed) return;
            if (complete) Apply(1);
            _completed = true;
            if (complete) StageRunner.Invoke(_onComplete);
        }

        // One frame; false once finished or killed.
        internal bool Step(float dt)
        {
            if (_completed) return false;
            if (_target != null && _target.isDisposed)
            {
                _completed = true;
                return false;
            }
            if (!_started)
            {
                _started = true;
                StageRunner.Invoke(_onStart);
                if (_completed) return false;
            }
            _elapsed += dt;
            if (_elapsed >= _duration)
            {
                Apply(1);
                _completed = true;
                StageRunner.Invoke(_onComplete);
                return false;
            }
            Apply(_elapsed / _duration);
            return true;
        }

        private void Apply(float t)
        {
            float k = Ease(_ease, t);
            for (int i = 0; i < _value.Length; i++) _value[i] = _from[i] + (_to[i] - _from[i]) * k;
            _apply(_value);
        }

        private static float Ease(EaseType ease, float t)
        {
            if (t >= 1) return 1;
            switch (ease)
            {
                case EaseType.QuadOut: return -t * (t - 2);
                case EaseType.ExpoIn: return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
                case EaseType.ExpoOut: return 1 - Mathf.Pow(2, -10 * t);
                default: return t;
            }
        }
    }

    public class Transition
    {
        private readonly GComponent _owner;
        private readonly float _duration;
        private float _elapsed;
        private PlayCompleteCallback _onComplete;

        internal Transition(GComponent owner, string name, float duration)
        {
            _owner = owner;
            this.name = name;
            _duration = duration;
        }

        public string name { get; }
        public bool playing { get; private set; }

        public void Play() => Play(null);

        // Replaying a running transition completes the running one first (its callback fires).
        public void Play(PlayCompleteCallback onComplete)
        {
            if (playing)
            {
                playing = false;
                StageRunner.Invoke(_onComplete);
            }
            _onComplete = onComplete;
            _elapsed = 0;
            playing = true;
            StageRunner.Add(this);
        }

        /// <summary>
        /// A transition here only waits out its duration and then fires the callback, changing no
        /// property of the owner or its children, unlike FairyGUI, which plays the transition's
        /// keyframes on them.
        /// </summary>
        internal bool Step(float dt)
        {
            if (!playing) return false;
            if (_owner.isDisposed)
            {
                playing = false;
                return false;
            }
            _elapsed += dt;
            if (_elapsed < _duration) return true;
            playing = false;
            StageRunner.Invoke(_onComplete);
            return playing;
        }
    }

    // Hidden GameObject whose Update steps tweens, transitions and deferred scroll refreshes inside EngineLoop.Step.
    internal sealed class StageRunner : MonoBehaviour
    {
        private static StageRunner _inst;
        private static readonly List<GTweener> _tweens = new List<GTweener>();
        private static readonly List<Transition> _transitions = new List<Transition>();
        private static readonly List<Action> _later = new List<Action>();

        private static void Ensure()
        {
            if (_inst != null) return;
            // A missing runner means a fresh scene (first use or after EngineLoop.Reset): old work is dropped.
            _tweens.Clear();
            _transitions.Clear();
            _later.Clear();
            _inst = new GameObject("[FairyGUI]").AddComponent<StageRunner>();
        }

        internal static void Add(GTweener t)
        {
            Ensure();
            _tweens.Add(t);
        }

        internal static void Add(Transition t)
        {
            Ensure();
            if (!_transitions.Contains(t)) _transitions.Add(t);
        }

        internal static void CallLater(Action a)
        {
            Ensure();
            if (!_later.Contains(a)) _later.Add(a);
        }

        internal static void Invoke(Delegate callback)
        {
            if (callback == null) return;
            try
            {
                callback.DynamicInvoke();
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (GTweener t in _tweens.ToArray())
            {
                if (!t.Step(dt)) _tweens.Remove(t);
            }
            foreach (Transition t in _transitions.ToArray())
            {
                if (!t.Step(dt)) _transitions.Remove(t);
            }
            Action[] later = _later.ToArray();
            _later.Clear();
            foreach (Action a in later) Invoke(a);
        }
    }
}
