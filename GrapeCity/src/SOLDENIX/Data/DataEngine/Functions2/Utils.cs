/*
 * Small helpers: one builds a sequence by repeatedly applying a function until it returns null,
 * and the others defer computing a value until it is first read, optionally under a lock.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Data.DataEngine.Functions2
{
    static class IterateExtensions
    {
        /// <summary>
        /// Yields the seed first, then each generated value, and stops before the first null; a
        /// null seed gives an empty sequence.
        /// </summary>
        static internal IEnumerable<T> Iterate<T>(this T seed, Func<T, T> generator)
        {
            for (var v = seed; v != null; v = generator(v))
                yield return v;
        }
    }

    internal class LazyValue<T0>
    {
        /// <summary>
        /// Cleared once the value has been computed, which also serves as the created flag.
        /// </summary>
        private Func<T0> _initializerFunc;
        private readonly bool _threadSafe;
        private T0 _value;
        private readonly object _syncObj = new object();

        public LazyValue(Func<T0> initializer, bool threadSafe = false)
        {
            if (initializer == null) { throw new ArgumentNullException(nameof(initializer)); }
            _initializerFunc = initializer;
            _threadSafe = threadSafe;
        }

        public bool IsValueCreated => _initializerFunc == null;

        public T0 Value
        {
            get
            {
                if (IsValueCreated) { return _value; }
                // Checks again inside the lock, so concurrent first reads run the initializer
                // once.
                if (_threadSafe)
                {
                    lock (_syncObj)
                    {
                        if (!IsValueCreated)
                        {
                            _value = _initializerFunc();
                            _initializerFunc = null;
                        }
                    }
                }
                else
                {
                    // Without the lock, concurrent first reads may each run the initializer.
                    _value = _initializerFunc();
                    _initializerFunc = null;
                }

                // If the initializer throws, the function is kept, so the next read tries again.
                return _value;
            }
        }
    }

    class LazyFactory
    {
        /// <summary>
        /// Lets the value type be inferred from the initializer instead of written out.
        /// </summary>
        public static LazyValue<T> New<T>(Func<T> initializer, bool threadSafe = false)
        {
            return new LazyValue<T>(initializer, threadSafe);
        }
    }
}
