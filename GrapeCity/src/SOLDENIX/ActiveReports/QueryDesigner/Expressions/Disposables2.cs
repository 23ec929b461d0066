/*
 * Collects disposables and callbacks into one composite that disposes them all once, in the order
 * they were added. Callbacks are wrapped in ActionDisposable, which runs a stored delegate with a
 * stored argument on Dispose. The listening helpers use both to bundle an event unsubscribe with
 * related cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    sealed class Disposables2 : IEnumerable<IDisposable>, IDisposable
    {
        private bool _isDisposed;

        /// <summary>
        /// Builds a new list from the old entries plus the new ones instead of appending, so an
        /// enumerator taken earlier keeps walking the previous list.
        /// </summary>
        public void Add(params IDisposable[] disposables)
        {
            _list = new List<IDisposable>(_list.Concat(disposables));
        }

        public void Add(IDisposable disposable)
        {
            Add(new[] {disposable});
        }

        public void Add(params Action[] disposables)
        {
            var ds = disposables.Select(action => new ActionDisposable<bool>((b) => action(), true)).ToArray();
            Add(ds);
        }

        public void Dispose()
        {
            // The unlocked check is a fast path; the second check under the lock lets only one
            // caller set the flag and go on to dispose the entries.
            if (_isDisposed)
            {
                return;
            }

            lock(_mutex)
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;
            }

            // Null entries and this instance itself are skipped, so adding the composite to itself
            // does not recurse.
            _list.Where(d => d != null && !ReferenceEquals(d, this)).ForEach(d => d.Dispose());
            _list.Clear();
        }

        public static Disposables2 From(params IDisposable[] disposables)
        {
            return new Disposables2 { disposables };
        }

        public static Disposables2 From(params Action[] actions)
        {
            return new Disposables2 { actions };
        }

        public IEnumerator<IDisposable> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        private IList<IDisposable> _list = new List<IDisposable>();
        private readonly object _mutex = new object();
    }

    sealed class ActionDisposable<T0> : IDisposable
    {
        private readonly Action<T0> _action;
        private readonly T0 _value;

        public ActionDisposable(Action<T0> action, T0 parameter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            _action = action;
            _value = parameter;
        }

        public void Dispose()
        {
            _action(_value);
        }
    }
}
