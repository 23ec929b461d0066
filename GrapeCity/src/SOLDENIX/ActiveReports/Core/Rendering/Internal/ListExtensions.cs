/*
 * Adds an element swap for any IList<T> and a stable in-place sort for List<T>.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    
    internal static class ListExtensions {
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Swap<T>(this IList<T> list, int first, int second) {
            T temp = list[first];
            list[first] = list[second];
            list[second] = temp;
        }
        
        public static void StableSort<T>(this List<T> list) {
            // OrderBy is a stable sort using Comparer<T>.Default, so equal items keep their order;
            // the sorted copy is made before Clear empties the list.
            IList<T> sorted = list.OrderBy(((T item) => item)).ToList();
            list.Clear();
            list.AddRange(sorted);
        }
    }
}
