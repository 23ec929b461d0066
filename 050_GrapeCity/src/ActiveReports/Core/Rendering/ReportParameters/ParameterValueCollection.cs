/*
 * Stores ParameterValue items on top of CollectionBase and raises the internal Changed event after
 * Add, AddRange, Remove and Clear. In single-value mode Add empties the list before appending, so
 * just the added item remains; the parameterless constructor selects multi-value mode.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
  public class ParameterValueCollection : CollectionBase
  {
    bool _multiValue;

    public ParameterValueCollection() : this(true)
    {
    }

    public ParameterValueCollection(bool multiValue)
    {
      _multiValue = multiValue;
    }
   
    public ParameterValue this[int index]
    {
      get
      {
        if (index < 0 || index >= Count)
        {
          throw new ArgumentOutOfRangeException("index");
        }
        return this.List[index] as ParameterValue;
      }
    }
    public void Add(ParameterValue item)
    {
      if (!_multiValue)
      {
        List.Clear();
      }
      List.Add(item);
      OnChanged();
    }

    public void AddRange(ParameterValue[] items)
    {
      foreach (var item in items)
      {
        List.Add(item);
      }
      OnChanged();
    }    

    public bool Contains(ParameterValue item)
    {
      return List.Contains(item);
    }

    public void CopyTo(ParameterValue[] array, int arrayIndex)
    {
      List.CopyTo(array, arrayIndex);
    }

    public bool IsReadOnly
    {
      get { return true; }
    }

    public void Remove(ParameterValue item)
    {
      List.Remove(item);
      OnChanged();
    }

    /// <summary>
    /// The new modifier hides CollectionBase.Clear, so Changed fires only when Clear is called
    /// through this type, not through a CollectionBase reference.
    /// </summary>
    public new void Clear()
    {
      base.Clear();
      OnChanged();

    }

    internal event EventHandler Changed;

    void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }
  }
}
