using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    /// <summary>
    /// In both sort helpers, any OrderByCondition other than NoOrder or ByLabel falls to the
    /// default arm and sorts by value. NoOrder returns the same sequence untouched. Sorting is
    /// deferred LINQ and stable, so equal keys keep their input order. Keys are compared as object
    /// with the default comparer, so they must implement IComparable and be comparable with each
    /// other, or enumeration throws.
    /// </summary>
    internal static class ConditionalOrdering {

        /// <summary>
        /// If, Then, Else!
        /// </summary>
        /// <typeparam name="T">element type</typeparam>
        /// <param name="elements">Elements</param>
        /// <param name="condition">condition</param>
        /// <param name="thenPath">do something then</param>
        /// <param name="elsePath">do something else</param>
        /// <returns>enumerable</returns>
        public static IEnumerable<T> IfThenElse<T>(this IEnumerable<T> elements, Func<bool> condition, Func<IEnumerable<T>, IEnumerable<T>> thenPath, Func<IEnumerable<T>, IEnumerable<T>> elsePath) {
            // The condition runs once, here at call time, not when the result is enumerated. Only
            // the chosen path is invoked, and elements is passed to it without being enumerated.
            return condition() ? thenPath(elements) : elsePath(elements);
        }

        /// <summary>
        /// Sorts the elements of a sequence by the given condition
        /// </summary>
        /// <typeparam name="T">element type</typeparam>
        /// <param name="elements">Elements</param>
        /// <param name="condition">Condition</param>
        /// <param name="label">Label</param>
        /// <param name="value">Value</param>
        /// <returns>Sorted enumerable</returns>
        public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> elements, OrderByCondition condition, Func<T, object> label, Func<T, object> value) => condition switch {
            OrderByCondition.NoOrder => elements,
            OrderByCondition.ByLabel => elements.OrderBy(label),
            _ => elements.OrderBy(value)
        };

        /// <summary>
        /// Sorts the elements of a sequence by the given condition
        /// </summary>
        /// <typeparam name="T">element type</typeparam>
        /// <param name="elements">Elements</param>
        /// <param name="condition">Condition</param>
        /// <param name="label">Label</param>
        /// <param name="value">Value</param>
        /// <returns>Sorted enumerable</returns>
        public static IEnumerable<T> OrderByDescending<T>(this IEnumerable<T> elements, OrderByCondition condition, Func<T, object> label, Func<T, object> value) => condition switch {
            OrderByCondition.NoOrder => elements,
            OrderByCondition.ByLabel => elements.OrderByDescending(label),
            _ => elements.OrderByDescending(value)
        };
    }
}
