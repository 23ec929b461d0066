using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  /// <summary>
  /// Represents a collection of <see cref="PlotElement"/>.
  /// </summary>
  internal sealed class ChartItemCollection : CollectionBase
  {
    /// <summary>
    /// Gets the <see cref="PlotElement"/> at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public PlotElement this[int index]
    {
      get { return (PlotElement)List[index]; }
    }

    /// <summary>
    /// Adds <see cref="PlotElement"/> to the this collection.
    /// </summary>
    public int Add(PlotElement value)
    {
      return List.Add(value);
    }

    /// <summary>
    /// Adds <see cref="PlotElement"/> array to the this collection.
    /// </summary>
    public void AddRange(PlotElement[] items)
    {
      // A null or empty array leaves the collection unchanged and raises no error.
      bool hasItems = items != null;
      if (hasItems)
      {
        hasItems = items.Length != 0;
        if (hasItems)
        {
          foreach (PlotElement item in items)
          {
            Add(item);
          }
        }
      }
    }

    /// <summary>
    /// Determines whether this object contains a specific value.
    /// </summary>
    public bool Contains(PlotElement value)
    {
      return List.Contains(value);
    }

    /// <summary>
    /// Copies the elements of this object to an Array, starting at a particular Array index.
    /// </summary>
    public void CopyTo(PlotElement[] array, int index)
    {
      List.CopyTo(array, index);
    }

    /// <summary>
    /// Determines the index of a specified value in this collection.
    /// </summary>
    public int IndexOf(PlotElement value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts a value into the collection.
    /// </summary>
    public void Insert(int index, PlotElement value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes the specified value from the collection.
    /// </summary>
    public void Remove(PlotElement value)
    {
      List.Remove(value);
    }

    /// <summary>
    /// Removes an element from the collection and appends it to the end.
    /// </summary>
    public void MoveToEnd(PlotElement value)
    {
      bool found = Contains(value);
      if (!found)
      {
        // Contains is checked first because Remove on CollectionBase does not throw for an absent
        // item, and the following Add would then grow the collection by one.
        throw new ArgumentException(ResourceStringTable.GetResourceString(4185));
      }
      // Remove then Add keeps one copy of the item: after the call it is the last element and
      // every item behind its old slot has moved one place forward.
      Remove(value);
      Add(value);
    }

    /// <summary>
    /// Removes an element from the collection and prepends it to the beginning.
    /// </summary>
    public void MoveToStart(PlotElement value)
    {
      bool found = Contains(value);
      if (!found)
      {
        // Without this check, Insert(0, value) would add an item that was never in the collection.
        throw new ArgumentException(ResourceStringTable.GetResourceString(8150));
      }
      // Remove then Insert at 0 makes the item the first element; the items before its old slot
      // each move back one place.
      Remove(value);
      Insert(0, value);
    }

    /// <summary>
    /// Offers the point to each annotation in turn and stops at the first one that takes it.
    /// </summary>
    public void HitTest(SelectablePoint point)
    {
      // The annotations are visited in collection order, so an item moved to the start is asked
      // first and can keep the point from later ones.
      foreach (PlotElement item in this)
      {
        PlacedAnnotation annotation = item as PlacedAnnotation;
        if (annotation != null && annotation.Unsubscribe(point))
        {
          return;
        }
      }
    }

    /// <summary>
    /// Copies all the items to an array.
    /// </summary>
    public PlotElement[] ToArray()
    {
      int count = Count;
      PlotElement[] items = new PlotElement[count];
      for (int i = 0; i < count; i++)
      {
        items[i] = this[i];
      }
      return items;
    }
  }
}
