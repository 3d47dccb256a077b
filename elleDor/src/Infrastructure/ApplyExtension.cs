using System;

namespace Infrastructure
{
    public static class ApplyExtension
    {
        /// <summary>
        /// Runs the action on the object and returns the object, so a view can be set up inside a
        /// collection initialiser.
        /// </summary>
        public static T Apply<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }
    }
}
