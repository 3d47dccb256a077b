/*
 * Small view helpers: ancestor search, integer clamping, array chunking and detaching a view from
 * its layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infrastructure
{
    public static class Utils
    {
        public static T GetSuperParent<T>(View view) where T : class
        {
            if (view == null || view.Parent == null) return null;

            if (view.Parent is T @object) return @object;

            // Returns null once an ancestor is not a View, such as a Page, unless that ancestor
            // already matched T.
            return GetSuperParent<T>(view.Parent as View);
        }

        /// <summary>
        /// When min exceeds max, the result is max.
        /// </summary>
        public static int Clamp(this int number, int min, int max)
        {
            return Math.Min(Math.Max(number, min), max);
        }

        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int size)
        {
            // Float division rounds the chunk count up: 10 items with size 4 give 2.5, so the
            // chunks hold 4, 4 and 2 items.
            for (var i = 0; i < (float)array.Length / size; i++)
            {
                yield return array.Skip(i * size).Take(size);
            }
        }

        /// <summary>
        /// Does nothing when the parent is not a Layout&lt;View&gt;.
        /// </summary>
        public static void RemoveFromParent(this View view)
        {
            (view.Parent as Layout<View>)?.Children.Remove(view);
        }
    }
}
