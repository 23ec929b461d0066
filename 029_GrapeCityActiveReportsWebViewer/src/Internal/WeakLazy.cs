/*
 * Holds an item only weakly. Once the collector has reclaimed it, reading Item calls the factory
 * again and stores the new instance weakly, so callers must keep their own reference to keep it
 * alive.
 */
using System;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class WeakLazy<T>
        where T : class
    {
        private WeakReference<T> reference;
        private readonly Func<T> factory;

        public WeakLazy(T item, Func<T> resurrect)
        {
            reference = new WeakReference<T>(item);
            factory = resurrect;
        }

        public T Item
        {
            get
            {
                if (!reference.TryGetTarget(out var result))
                {
                    reference.SetTarget(result = factory());
                }

                return result;
            }
        }

        public static implicit operator T(WeakLazy<T> weak) => weak.Item;
    }
}
