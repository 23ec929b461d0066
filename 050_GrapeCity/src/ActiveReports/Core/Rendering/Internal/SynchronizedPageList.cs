/*
 * A list that can be added to, indexed, counted and enumerated, where every access locks a sync
 * object supplied by the caller. Other code that locks the same object is therefore serialized
 * with the list. The enumerator reads Count and items under that lock on each step, so pages added
 * during enumeration are still visited.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents thread safe collection.
    /// </summary>
    internal sealed class SynchronizedPageList<T> : IReadOnlyCollection<T> {
        private readonly IList<T> pages;
        /// <summary>
        /// This lock object is owned by the caller and shared with whatever else locks it. The list
        /// never creates its own.
        /// </summary>
        private readonly object syncRoot;

        public SynchronizedPageList(object syncRoot) {
            this.pages = new List<T>();
            this.syncRoot = syncRoot;
        }

        public void Add(T page) {
            lock (this.syncRoot)
                this.pages.Add(page);
        }

        public T this[int index] {
            get {
                lock (this.syncRoot)
                    return this.pages[index];
            }
        }

        public int Count {
            get {
                lock (this.syncRoot) {
                    return this.pages.Count;
                }
            }
        }

        /// <summary>
        /// The enumerator keeps only an index into the shared list and re-reads it under the lock,
        /// so it never takes a snapshot of the list.
        /// </summary>
        private sealed class SynchronizedEnumerator : IEnumerator<T>{
            private readonly IList<T> pages;
            private readonly object syncRoot;
            private int index = -1;

            public SynchronizedEnumerator(IList<T> pages, object syncRoot) {
                this.pages = pages;
                this.syncRoot = syncRoot;
            }

            public bool MoveNext() {
                lock (this.syncRoot) {
                    // The check uses the index value before it is incremented. For example, with 2
                    // pages the index goes from -1 to 0 (true), then to 1 (true), then to 2
                    // (false).
                    return this.pages.Count - 1 > this.index++;
                }
            }

            public void Reset() {
                this.index = -1;
            }

            public T Current {
                get {
                    lock (this.syncRoot)
                        return this.pages[this.index];
                }
            }

            object System.Collections.IEnumerator.Current {
                get {
                    lock (this.syncRoot)
                        return this.pages[this.index];
                }
            }

            public void Dispose() {
                // Moving the index past the end makes the next MoveNext return false.
                this.index = int.MaxValue;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new SynchronizedEnumerator(this.pages, this.syncRoot);
        }

        public IEnumerator<T> GetEnumerator() {
            return new SynchronizedEnumerator(this.pages, this.syncRoot);
        }
    }
}
