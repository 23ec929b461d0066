/*
 * Compares two lists of doubles element by element, using DoubleEquality so that NaN matches NaN.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Linq;
using System.Collections.Generic;

using ElementType = GrapeCity.DataVisualization.Options.ElementType;

internal class ListEqualityComparer : GrapeCity.DataVisualization.Chart.IEqualityComparer<List<double>>
{
  private static readonly DoubleEquality equalsOnly = new DoubleEquality();
  public bool _equalsWith(List<double> a, List<double> b)
  {
    int i = 0;
    int length = 0;

    // Two null lists are equal, and exactly one null list is not.
    if (a == null)
    {
      return b == null;
    }
    if (b == null)
    {
      return false;
    }
    // Unequal lengths fail early, so the loop can index both lists up to a.Count. For example, [1,
    // NaN] equals [1, NaN] but not [1].
    if (a.Count != b.Count)
    {
      return false;
    }
    length = a.Count;
    for (i = 0; i < length; ++i)
    {
      if (!(equalsOnly.AreEqual(ArrayExtension.get(a, i), ArrayExtension.get(b, i))))
      {
        return false;
      }
    }
    return true;
  }
}
