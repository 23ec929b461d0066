/*
 * A PriorityQueue<T> whose overridden comparison test returns true only when the first item
 * compares greater than the second under OrderComparer; MinPriorityQueue is the same with
 * less-than.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    using System.Collections.Generic;
    
    internal sealed class MaxPriorityQueue<T> : PriorityQueue<T> {
        
        /// <summary>
        /// Without a comparer, Comparer&lt;T&gt;.Default is used.
        /// </summary>
        public MaxPriorityQueue() : 
                this(Comparer<T>.Default) {
        }
        
        public MaxPriorityQueue(IComparer<T> comparer) : 
                base(comparer) {
        }
        
        public MaxPriorityQueue(IEnumerable<T> items) : 
                base(items) {
        }
        
        public MaxPriorityQueue(IEnumerable<T> items, IComparer<T> comparer) : 
                base(items, comparer) {
        }
        
        protected override bool __n8b9794607bbcacfe485db95b(T first, T second) {
            return OrderComparer.Compare(first, second) > 0;
        }
    }
}
