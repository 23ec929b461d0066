using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  ///<summary>
  ///Contains collection of user actions state.
  ///</summary>
  [Obsolete("To be hidden due to it is used internally only.")]
  public sealed class InteractiveStateStore : ICloneable
  {
    /// <summary>
    /// Constructor
    /// </summary>
    [Obsolete("Use InteractiveStateStore(IEnumerable<SlicerState>).")]
    public InteractiveStateStore() : this(Array.Empty<SlicerState>())
    {
    }

    internal InteractiveStateStore(IEnumerable<SlicerState> initialSlicerStates)
    {
      // Reset replaces the sort and toggle states but keeps slicer states, so slicer selections
      // survive opening a new report.
      SortStates = new InteractiveSortState();
      ToggleStates = new InteractiveToggleState();
      SlicersStates = new SlicerStateStore(initialSlicerStates);
    }

    private InteractiveStateStore(InteractiveStateStore original)
    {
      // Toggle and slicer states have their own Clone; sort states are copied pair by pair into a
      // fresh collection, so the copy's dictionaries are separate from the original's.
      ToggleStates = original.ToggleStates.Clone();
      SortStates = new InteractiveSortState();
      foreach (var pair in original.SortStates)
        SortStates.Add(pair.Key, pair.Value);
      SlicersStates = original.SlicersStates.Clone();
    }

    /// <summary>
    /// Gets list of sort states during report generation
    /// </summary>
    public InteractiveSortState SortStates { get; private set; }

    /// <summary>
    /// Gets list of toggle items during report generation
    /// </summary>
    public InteractiveToggleState ToggleStates { get; private set; }

    /// <summary>
    /// Current states of slicers for datasets.
    /// </summary>    
    internal SlicerStateStore SlicersStates { get; }

    /// <summary>
    /// Reset all interactive state when open a new report
    /// </summary>
    public void Reset()
    {
      // Fresh instances rather than clearing, so a clone taken earlier still holds the old states;
      // SlicersStates is left untouched.
      SortStates = new InteractiveSortState();
      ToggleStates = new InteractiveToggleState();
    }

    /// <summary>
    /// Creates a copy of this store.
    /// </summary>
    /// <returns>A completely independent copy of the original store with same data inside</returns>
    public InteractiveStateStore Clone()
    {
      return new InteractiveStateStore(this);
    }

    object ICloneable.Clone()
    {
      return Clone();
    }
  }
}
