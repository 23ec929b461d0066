/*
 * Static helpers give the definition classes element-wise array comparison and an
 * order-insensitive hash. SequenceEqual and IsApplicable follow the same steps: two nulls match, a
 * null and a non-null do not, the lengths must agree, then each pair at the same index is
 * compared. Each pair uses the element's own interface when it implements one and object.Equals
 * otherwise. ArrEq and ArrIsApplicable are array-typed entry points for these two.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Data.DataEngine.Functions2;

internal static class ArrayComparer
{
    public static bool ArrIsApplicable<T>(T[] arr, T[] other)
    {
        return IsApplicable(arr, other);
    }

    public static bool IsApplicable<T>(this IList<T> arr, IList<T> other)
    {
        if (arr == null)
        {
            return other == null;
        }

        if (other == null)
        {
            return false;
        }

        if (arr.Count != other.Count)
        {
            return false;
        }

        for (int i = 0; i < arr.Count; i++)
        {
            // A null element fails the cast and falls through to object.Equals, which matches it
            // only with another null.
            IApplicable<T> applicable = arr[i] as IApplicable<T>;
            if (applicable != null)
            {
                if (!applicable.IsApplicable(other[i]))
                {
                    return false;
                }
            }
            else if (!object.Equals(arr[i], other[i]))
            {
                return false;
            }
        }

        return true;
    }

    public static bool ArrEq<T>(T[] arr, T[] other)
    {
        return SequenceEqual(arr, other);
    }

    public static bool SequenceEqual<T>(this IList<T> arr, IList<T> other)
    {
        if (arr == null)
        {
            return other == null;
        }

        if (other == null)
        {
            return false;
        }

        if (arr.Count != other.Count)
        {
            return false;
        }

        for (int i = 0; i < arr.Count; i++)
        {
            IEquatable<T> equatable = arr[i] as IEquatable<T>;
            if (equatable != null)
            {
                if (!equatable.Equals(other[i]))
                {
                    return false;
                }
            }
            else if (!object.Equals(arr[i], other[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// XORs element hashes and skips nulls, so order does not matter and duplicate pairs cancel:
    /// [a, b] and [b, a] hash alike, and [x, x] gives 0. A null list throws when foreach enumerates
    /// it.
    /// </summary>
    public static int EvalHashCode<T>(IList<T> list)
    {
        int num = 0;
        foreach (T item in list)
        {
            if (item != null)
            {
                num ^= item.GetHashCode();
            }
        }

        return num;
    }
}
