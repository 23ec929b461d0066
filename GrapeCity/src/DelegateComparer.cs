/*
 * Adapts one of three comparison sources (a double-valued function, a Comparison<T> or a
 * non-generic IComparer) to both IComparer<T> and IComparer, reducing every result to -1, 0 or 1.
 * Each constructor sets one source, and Compare checks them in a fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class DelegateComparer<T> : IComparer<T>, IComparer {
    public DelegateComparer(Func<T, T, double> fn) {
        this.fn = fn ?? throw new ArgumentNullException("fn");
    }
    public DelegateComparer(Comparison<T> comparison) {
        this.comparison = comparison ?? throw new ArgumentNullException("comparison");
    }
    /// <summary>
    /// Unlike the other constructors, this accepts null; Compare then returns 0 for every pair, so
    /// all items count as equal.
    /// </summary>
    public DelegateComparer(IComparer comparer) {
        this.comparer = comparer;
    }
    public int Compare(T x, T y) {
        double result;
        if (fn != null) {
            result = fn(x, y);
            // For example, 0.25 gives 1 and -3.5 gives -1, while NaN fails both tests and gives 0.
            if (result > 0d) {
                return 1;
            }
            if (result < 0d) {
                return -1;
            }
            return 0;
        }
        if (this.comparison != null) {
            result = this.comparison(x, y);
            if (result > 0d) {
                return 1;
            }
            if (result < 0d) {
                return -1;
            }
            return 0;
        }
        if (this.comparer != null) {
            result = this.comparer.Compare(x, y);
            if (result > 0d) {
                return 1;
            }
            if (result < 0d) {
                return -1;
            }
            return 0;
        }
        return 0;
    }
    public int Compare(object x, object y) {
        // Arguments that are not T make the casts throw.
        return Compare((T)x, (T)y);
    }
    private readonly Func<T, T, double> fn;
    private readonly Comparison<T> comparison;
    private readonly IComparer comparer;
}
