/*
 * Tracks toggle state per report item during report generation. It records whether each toggle has
 * been flipped from its initial state, which toggles have no content, which parent toggles enclose
 * an item, and cached recursive hierarchy maps. All lookups are keyed by ReportItemKey, which
 * compares names case-insensitively. A toggle must first be registered with SetInitialState; only
 * then does Toggle change it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  /// <summary>
  /// Contains toggle items during report generation
  /// </summary>
  public class InteractiveToggleState : ICloneable
  {
    private class ToggleState
    {
      /// <summary>
      /// True when the toggle has been flipped an odd number of times since it was registered. For
      /// example, three Toggle calls leave it true.
      /// </summary>
      public bool IsChanged;
    }

    /// <summary>
    /// Flip state of each registered toggle.
    /// </summary>
    private readonly IDictionary<ReportItemKey, ToggleState> _toggleStates;
    /// <summary>
    /// Each report item mapped to the list of toggles that enclose it.
    /// </summary>
    private readonly IDictionary<ReportItemKey, IList<ReportItemKey>> _mapToggles;
    /// <summary>
    /// Toggles marked as having no content.
    /// </summary>
    private readonly HashSet<ReportItemKey> _emptyToggles;
    /// <summary>
    /// Cached maps, built by a caller-supplied factory, one per key.
    /// </summary>
    private readonly IDictionary<ReportItemKey, IDictionary<int, int>> _recursiveHierarchyMaps;

    /// <summary>
    /// Default constructor
    /// </summary>
    public InteractiveToggleState()
    {
      _toggleStates = new Dictionary<ReportItemKey, ToggleState>();
      _mapToggles = new Dictionary<ReportItemKey, IList<ReportItemKey>>();
      _emptyToggles = new HashSet<ReportItemKey>();
      _recursiveHierarchyMaps = new Dictionary<ReportItemKey, IDictionary<int, int>>();
    }

    private InteractiveToggleState(InteractiveToggleState original)
    {
      // Builds new collections from the original's entries, so adding or removing keys in one
      // instance does not change the other.
      _emptyToggles = new HashSet<ReportItemKey>(original._emptyToggles);
      _mapToggles = new Dictionary<ReportItemKey, IList<ReportItemKey>>(original._mapToggles);
      _toggleStates = new Dictionary<ReportItemKey, ToggleState>(original._toggleStates);
      _recursiveHierarchyMaps = new Dictionary<ReportItemKey, IDictionary<int, int>>(original._recursiveHierarchyMaps);
    }

    /// <summary>
    /// Set initial toggle state to collapse
    /// </summary>
    public void SetInitialState(ReportItemKey key)
    {
      // Registering a key that already exists does nothing, so an earlier flip is not reset.
      if (_toggleStates.ContainsKey(key)) return;
      _toggleStates[key] = new ToggleState() { IsChanged = false };
    }

    /// <summary>
    /// Toggle state on rendering
    /// </summary>
    public void Toggle(ReportItemKey key)
    {
      ToggleState toggle;
      // A key that was never registered is ignored.
      if (_toggleStates.TryGetValue(key, out toggle))
        toggle.IsChanged = !toggle.IsChanged;
    }

    public bool HasToggledContent(ReportItemKey key)
    {
      // Every key counts as having content until it is marked with SetEmptyToggle.
      return !_emptyToggles.Contains(key);
    }

    public void SetEmptyToggle(ReportItemKey toggleKey)
    {
      _emptyToggles.Add(toggleKey);
    }

    /// <summary>
    /// Get toggle state on rendering
    /// </summary>
    public bool IsToggleStateChanged(ReportItemKey toggleKey)
    {
      // An unregistered key reports false, the same as an unchanged toggle.
      return _toggleStates.ContainsKey(toggleKey) && _toggleStates[toggleKey].IsChanged;
    }

    /// <summary>
    /// Create list of toggle in scope
    /// </summary>
    public void CreateToggleMap(ReportItemKey reportItemKey, IList<ReportItemKey> parentToggles)
    {
      // The first map stored for a key wins, and later lists for that key are ignored. The list is
      // kept by reference, not copied.
      if (_mapToggles.ContainsKey(reportItemKey))
        return;

      _mapToggles[reportItemKey] = parentToggles;
    }

    public IList<ReportItemKey> GetParentToggles(ReportItemKey key)
    {
      // Returns null, not an empty list, when no map was created for the key.
      if (!_mapToggles.ContainsKey(key))
        return null;
      return _mapToggles[key];
    }

    public IDictionary<int, int> GetOrCreateRecursiveHierarchyMap(ReportItemKey key, Func<IDictionary<int, int>> createMap)
    {
      // createMap runs only the first time a key is requested. Later calls return the cached map.
      if (!_recursiveHierarchyMaps.ContainsKey(key))
        _recursiveHierarchyMaps[key] = createMap();
      return _recursiveHierarchyMaps[key];
    }

    /// <summary>
    /// Create a clone
    /// </summary>
    public InteractiveToggleState Clone()
    {
      return new InteractiveToggleState(this);
    }

    object ICloneable.Clone()
    {
      return Clone();
    }
  }
}
