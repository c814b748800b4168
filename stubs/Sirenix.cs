// Stand-in for Odin Inspector: inspector-only attributes and the ForEach that src/ calls.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public class RequiredAttribute : Attribute { }
    public class ShowInInspectorAttribute : Attribute { }
    public class HideInEditorModeAttribute : Attribute { }
    public class MinMaxSliderAttribute : Attribute
    {
        /// <summary>
        /// Odin keeps these limits for its slider; this stub drops them.
        /// </summary>
        public MinMaxSliderAttribute(float minValue, float maxValue) { }
    }
}

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
