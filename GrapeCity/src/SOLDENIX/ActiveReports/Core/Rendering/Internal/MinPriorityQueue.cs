/*
 * Mirrors MaxPriorityQueue with the opposite test: the overridden comparison returns true only
 * when the first item compares less than the second under OrderComparer.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    using System.Collections.Generic;
    
    internal sealed class MinPriorityQueue<T> : PriorityQueue<T> {
        
        public MinPriorityQueue() : 
                this(Comparer<T>.Default) {
        }
        
        public MinPriorityQueue(IComparer<T> comparer) : 
                base(comparer) {
        }
        
        public MinPriorityQueue(IEnumerable<T> items) : 
                base(items) {
        }
        
        public MinPriorityQueue(IEnumerable<T> items, IComparer<T> comparer) : 
                base(items, comparer) {
        }
        
        protected override bool __n8b9794607bbcacfe485db95b(T first, T second) {
            // Items that are equal under the comparer give false.
            return OrderComparer.Compare(first, second) < 0;
        }
    }
}
