/*
 * Adds bulk append, bulk prepend and in-place reversal to LinkedList<T>.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    using System.Collections.Generic;
    
    internal static class LinkedListExtensions {
        
        public static void AppendRange<T>(this LinkedList<T> list, IEnumerable<T> items) {
            foreach (T item in items) {
                list.AddLast(item);
            }
        }
        
        /// <summary>
        /// Reversing first keeps the items' order: prepending [a, b] to [x] gives [b, x], then [a,
        /// b, x].
        /// </summary>
        public static void PrependRange<T>(this LinkedList<T> list, IEnumerable<T> items) {
            foreach (T item in System.Linq.Enumerable.Reverse(items)) {
                list.AddFirst(item);
            }
        }
        
        public static void ReverseOrder<T>(this LinkedList<T> list) {
            LinkedListNode<T> head = list.First;
            if ((head == null)) {
                return;
            }
            LinkedListNode<T> current = head.Next;
            while ((current != null)) {
                LinkedListNode<T> next = current.Next;
                // Moves each value into a new node before the front and removes the old node, so
                // node references held from before go stale; [1, 2, 3] becomes [2, 1, 3], then [3,
                // 2, 1].
                list.AddBefore(head, current.Value);
                list.Remove(current);
                head = head.Previous;
                current = next;
            }
        }
    }
}
