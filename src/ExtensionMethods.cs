/*
 * Float and Vector2 helpers used to map temperatures onto 0 to 1 and to test ranges.
 */
using UnityEngine;

namespace ThermoPuzzle
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Linear map: 5 from 0..10 to 100..200 gives a normal of 0.5, then 150; values outside the
        /// source range extrapolate past the target range.
        /// </summary>
        public static float Remap(this float from, float fromMin, float fromMax, float toMin, float toMax)
        {
            var fromAbs = from - fromMin;
            var fromMaxAbs = fromMax - fromMin;
 
            var normal = fromAbs / fromMaxAbs;
 
            var toMaxAbs = toMax - toMin;
            var toAbs = toMaxAbs * normal;
 
            var to = toAbs + toMin;
 
            return to;
        }
        public static float Remap(this float value, Vector2 from, Vector2 to)
        {
            return Remap(value, from.x, from.y, to.x, to.y);
        }
        /// <summary>
        /// Inclusive test with x as minimum and y as maximum.
        /// </summary>
        public static bool IsWithin(this Vector2 value, float within)
        {
            return within >= value.x && within <= value.y;
        }
    }
}
