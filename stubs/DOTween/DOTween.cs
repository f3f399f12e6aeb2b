// Stand-in for DOTween: Transform.DOScale tweens with SetEase, stepped each frame by a hidden updater.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only two eases exist in this stub; DOTween defines many more, and OutQuad is its default
    /// ease as here.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        OutElastic
    }

    public abstract class Tween
    {
        internal Ease ease = Ease.OutQuad;

        // One frame; false once finished or its target is gone.
        internal abstract bool Step(float dt);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.OutElastic:
                    const float period = 0.3f;
                    return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - period / 4) * (2 * Mathf.PI) / period) + 1;
                default:
                    return -t * (t - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Transform _target;
        private readonly Vector3 _to;
        private readonly float _duration;
        private Vector3 _from;
        private float _elapsed;
        private bool _started;

        internal Tweener(Transform target, Vector3 to, float duration)
        {
            _target = target;
            _to = to;
            _duration = duration;
        }

        internal override bool Step(float dt)
        {
            if (_target == null) return false;
            if (!_started)
            {
                // Like DOTween, the start value is taken when the tween first runs.
                _started = true;
                _from = _target.localScale;
            }
            _elapsed += dt;
            float t = _duration <= 0 ? 1 : Mathf.Min(1, _elapsed / _duration);
            float k = Evaluate(ease, t);
            _target.localScale = _from + (_to - _from) * k;
            return t < 1;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => DOTweenRunner.Add(new Tweener(target, endValue, duration));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner _inst;
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_inst == null)
            {
                // First use, or the scene was reset: tweens of the old scene are dropped.
                _tweens.Clear();
                _inst = new GameObject("[DOTween]").AddComponent<DOTweenRunner>();
            }
            _tweens.Add(tween);
            return tween;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t.Step(dt)) _tweens.Remove(t);
            }
        }
    }
}
