// Stand-in for the outside library DryIoc, which no registry serves: of its ImTools helpers, the
// one its callers use, running an action on each item of an array.
using System;

namespace DryIoc.ImTools
{
    public static class ArrayTools
    {
        /// <summary>
        /// Runs action on each item in order; a null array runs nothing.
        /// </summary>
        public static void ForEach<T>(this T[] source, Action<T> action)
        {
            if (source == null)
                return;
            foreach (T item in source)
                action(item);
        }
    }
}
