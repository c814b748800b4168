using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 1591

namespace DG.Tweening
{
    // ===================================================================================
    // METHODS ---------------------------------------------------------------------------

    /// <summary>
    /// This class contains the spiral shortcuts of DOTweenPro for Transform and Rigidbody
    /// </summary>
    public static class DOTweenProShortcuts
    {
        static DOTweenProShortcuts()
        {
            var spiralPlugin = new SpiralPlugin();
        }

#if !UNITY_4_3
        #region Methods

        /// <summary>DOTweenPro :: Tweens a Transform's localPosition using a spiralic pattern (uses 2 extra-plugins)</summary>
        /// <param name="target">The target to tween</param>
        /// <param name="duration">The duration of the tween</param>
        /// <param name="axis">Spiral axis</param>
        /// <param name="mode">Type of spiral</param>
        /// <param name="speed">Relative speed (as a measure of the spiral circumference steps, altered by duration: keep this between 0.1 and 4 for optimal results)</param>
        /// <param name="frequency">Frequency of each loop (higher values equal more loops around the spiral axis)</param>
        /// <param name="depth">Movement on the axis of the spiral (use this instead of a Rigidbody's velocity for a spiraling force)</param>
        /// <param name="snapping">If TRUE the tween will smoothly snap all values to integers</param>
        public static Tweener DOSpiral(
            this Transform target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand,
            float speed = 1, float frequency = 10, float depth = 0, bool snapping = false
        )
        {
            if (Mathf.Approximately(speed, 0)) speed = 1;
            if (axis == null || (Vector3)axis == Vector3.zero) axis = Vector3.forward;
            TweenerCore<Vector3, Vector3, SpiralOptions> t = DOTween.To(SpiralPlugin.Get(), () => target.localPosition, x => target.localPosition = x, (Vector3)axis, duration)
                .SetTarget(target);
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;
            return t;
        }

        /// <summary>DOTweenPro :: Tweens a Rigidbody's position using a spiralic pattern (uses 2 extra-plugins)</summary>
        /// <param name="target">The target to tween</param>
        /// <param name="duration">The duration of the tween</param>
        /// <param name="axis">Spiral axis</param>
        /// <param name="mode">Type of spiral</param>
        /// <param name="speed">Relative speed (as a measure of the spiral circumference steps, altered by duration: keep this between 0.1 and 4 for optimal results)</param>
        /// <param name="frequency">Frequency of each loop (higher values equal more loops around the spiral axis)</param>
        /// <param name="depth">Movement on the axis of the spiral (use this instead of a Rigidbody's velocity for a spiraling force)</param>
        /// <param name="snapping">If TRUE the tween will smoothly snap all values to integers</param>
        public static Tweener DOSpiral(
            this Rigidbody target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand,
            float speed = 1, float frequency = 10, float depth = 0, bool snapping = false
        )
        {
            if (Mathf.Approximately(speed, 0)) speed = 1;
            if (axis == null || (Vector3)axis == Vector3.zero) axis = Vector3.forward;
            TweenerCore<Vector3, Vector3, SpiralOptions> t = DOTween.To(SpiralPlugin.Get(), () => target.position, target.MovePosition, (Vector3)axis, duration)
                .SetTarget(target);
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;
            return t;
        }
        #endregion
#endif
    }
}
