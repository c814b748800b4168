// Stand-in for DOTween: the colour and spiral tweens that src/ starts, run each frame by a component of its own in the scene.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum SpiralMode
    {
        Expand,
        ExpandThenContract
    }

    public abstract class Tween
    {
        internal float Duration, Elapsed;
        internal object Target;
        internal float Progress => Duration > 0 ? Elapsed / Duration : 1;
        internal abstract bool Advance(float deltaTime);
    }

    public abstract class Tweener : Tween { }

    public static class DOTween
    {
        private static TweenRunner _runner;

        /// <summary>
        /// The colour moves linearly here. DOTween's own tweens use its default ease, OutQuad,
        /// unless another is set, so a real colour passes the midpoint earlier.
        /// </summary>
        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration) =>
            Add(new TweenerCore<Color, Color, object>(getter, setter, endValue, duration, (tween, start) => Color.Lerp(start, tween.EndValue, tween.Progress)));

        public static TweenerCore<Vector3, Vector3, SpiralOptions> To(SpiralPlugin plugin, Func<Vector3> getter, Action<Vector3> setter, Vector3 axis, float duration) =>
            Add(new TweenerCore<Vector3, Vector3, SpiralOptions>(getter, setter, axis, duration, plugin.Evaluate));

        private static T Add<T>(T tween) where T : Tween
        {
            if (!_runner) _runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            _runner.Tweens.Add(tween);
            return tween;
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        internal readonly List<Tween> Tweens = new List<Tween>();

        void Update() => Tweens.RemoveAll(tween => tween.Advance(Time.deltaTime));
    }

    namespace Core
    {
        public class TweenerCore<T1, T2, TPlugOptions> : Tweener
        {
            public TPlugOptions plugOptions;
            internal readonly T2 EndValue;
            private readonly Func<T1> _getter;
            private readonly Action<T1> _setter;
            private readonly Func<TweenerCore<T1, T2, TPlugOptions>, T1, T1> _evaluate;
            private T1 _start;
            private bool _started;

            internal TweenerCore(Func<T1> getter, Action<T1> setter, T2 endValue, float duration, Func<TweenerCore<T1, T2, TPlugOptions>, T1, T1> evaluate)
            {
                _getter = getter;
                _setter = setter;
                EndValue = endValue;
                Duration = duration;
                _evaluate = evaluate;
            }

            public TweenerCore<T1, T2, TPlugOptions> SetTarget(object target)
            {
                Target = target;
                return this;
            }

            internal override bool Advance(float deltaTime)
            {
                if (!_started) _start = _getter();
                _started = true;
                Elapsed = Math.Min(Elapsed + deltaTime, Duration);
                _setter(_evaluate(this, _start));
                return Elapsed >= Duration;
            }
        }
    }

    namespace Plugins
    {
        public class SpiralPlugin
        {
            private static readonly SpiralPlugin _instance = new SpiralPlugin();

            public static SpiralPlugin Get() => _instance;

            internal Vector3 Evaluate(TweenerCore<Vector3, Vector3, SpiralOptions> tween, Vector3 start)
            {
                var options = tween.plugOptions;
                var axis = tween.EndValue.normalized;
                var side = Vector3.Cross(axis, Math.Abs(axis.x) < 0.9f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0)).normalized;
                var radius = options.speed * (options.mode == SpiralMode.Expand ? tween.Elapsed : Math.Min(tween.Elapsed, tween.Duration - tween.Elapsed));
                var angle = 2 * MathF.PI * options.frequency * tween.Progress;
                var position = start + axis * (options.depth * tween.Progress) + (side * MathF.Cos(angle) + Vector3.Cross(axis, side) * MathF.Sin(angle)) * radius;
                return options.snapping ? new Vector3(MathF.Round(position.x), MathF.Round(position.y), MathF.Round(position.z)) : position;
            }
        }

        namespace Options
        {
            public struct SpiralOptions
            {
                public SpiralMode mode;
                public float speed, frequency, depth;
                public bool snapping;
            }
        }
    }
}
