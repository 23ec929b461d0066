using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents the state of a toggle that determines its visibility and provides the state.
    /// </summary>
    public class InteractiveToggleState : ICloneable
    {
        /// <summary>
        /// IsChanged records whether the toggle has been flipped from its initial state; it sits in
        /// a class so Toggle can flip it in place.
        /// </summary>
        private class ToggleState
        {
            public bool IsChanged;
        }

        private readonly IDictionary<ReportItemKey, ToggleState> _toggleStates;
        /// <summary>
        /// The lists here, and the maps in _recursiveHierarchyMaps, are shared with clones, since
        /// the copy constructor copies only the dictionaries.
        /// </summary>
        private readonly IDictionary<ReportItemKey, IList<ReportItemKey>> _mapToggles;
        private readonly HashSet<ReportItemKey> _emptyToggles;
        private readonly IDictionary<ReportItemKey, IDictionary<int, int>> _recursiveHierarchyMaps;

        /// <summary>
        /// Initialize a new instance. Creates an empty current toggle states and empty toggle map.
        /// </summary>
        public InteractiveToggleState()
        {
            _toggleStates = new Dictionary<ReportItemKey, ToggleState>();
            _mapToggles = new Dictionary<ReportItemKey, IList<ReportItemKey>>();
            _emptyToggles = new HashSet<ReportItemKey>();
            _recursiveHierarchyMaps = new Dictionary<ReportItemKey, IDictionary<int, int>>();
        }

        private InteractiveToggleState(InteractiveToggleState source)
        {
            _emptyToggles = new HashSet<ReportItemKey>(source._emptyToggles);
            _mapToggles = new Dictionary<ReportItemKey, IList<ReportItemKey>>(source._mapToggles);
            // Makes new ToggleState objects so toggling a clone never flips the source.
            _toggleStates = source._toggleStates.ToDictionary(pair => pair.Key, pair => new ToggleState { IsChanged = pair.Value.IsChanged });
            _recursiveHierarchyMaps = new Dictionary<ReportItemKey, IDictionary<int, int>>(source._recursiveHierarchyMaps);
        }

        /// <summary>
        /// Set the initial toggle state to expanded.
        /// </summary>
        /// <param name="key">The unique identifier for the toggle element.</param>
        public void SetInitialState(ReportItemKey key)
        {
            // Leaves an existing entry alone, so calling this again never undoes a toggle already
            // recorded.
            if (_toggleStates.ContainsKey(key))
            {
                return;
            }

            _toggleStates[key] = new ToggleState { IsChanged = false };
        }

        /// <summary>
        /// Toggle the current element state from expanded to collapsed or vice versa.
        /// </summary>
        /// <param name="key">The unique identifier for the toggle element.</param>
        public void Toggle(ReportItemKey key)
        {
            // Keys never registered through SetInitialState are ignored.
            if (_toggleStates.TryGetValue(key, out var toggleState))
            {
                toggleState.IsChanged = !toggleState.IsChanged;
            }
        }

        /// <summary>
        /// Check if a toggled item has toggled content or not to avoid empty running values with a container reset.
        /// </summary>
        /// <param name="key">The unique identifier for the toggle element.</param>
        public bool HasToggledContent(ReportItemKey key)
        {
            return !_emptyToggles.Contains(key);
        }

        /// <summary>
        /// Sets empty elements for toggle that not expands empty content to avoid running values resets.
        /// </summary>
        /// <param name="toggleKey">The unique identifier for the toggle element.</param>
        public void SetEmptyToggle(ReportItemKey toggleKey)
        {
            _emptyToggles.Add(toggleKey);
        }

        /// <summary>
        /// Check the toggle state of a container.
        /// </summary>
        /// <param name="toggleKey">The unique identifier for the toggle element. </param>
        public bool IsToggleStateChanged(ReportItemKey toggleKey)
        {
            // Unknown keys count as unchanged.
            return _toggleStates.ContainsKey(toggleKey) && _toggleStates[toggleKey].IsChanged;
        }

        /// <summary>
        /// Creates a dependency map between a toggle container and its parent toggles.
        /// </summary>
        /// <param name="reportItemKey">The unique identifier for the toggle container element.</param>
        /// <param name="parentToggles">The enumeration of a parent toggles.</param>
        public void CreateToggleMap(ReportItemKey reportItemKey, IList<ReportItemKey> parentToggles)
        {
            // The first map for an item wins; later calls with other parent lists are ignored.
            if (!_mapToggles.ContainsKey(reportItemKey))
            {
                _mapToggles[reportItemKey] = parentToggles;
            }
        }

        /// <summary>
        /// Gets all the wrapping elements a specific toggleable item is dependent on.
        /// </summary>
        /// <param name="key">The unique identifier for the overall document.</param>
        /// <returns>Enumeration of all the wrapping toggleable containers or null.</returns>
        public IList<ReportItemKey> GetParentToggles(ReportItemKey key)
        {
            // Returns null, not an empty list, for an item with no map.
            if (!_mapToggles.ContainsKey(key))
            {
                return null;
            }

            return _mapToggles[key];
        }

        /// <summary>
        /// Returns a map for recursive hierarchy.
        /// </summary>
        /// <param name="key">The context key.</param>
        /// <param name="createMap">The factory function that creates a map.</param>
        public IDictionary<int, int> GetOrCreateRecursiveHierarchyMap(ReportItemKey key, Func<IDictionary<int, int>> createMap)
        {
            // The factory runs only the first time a key is requested; later calls return the
            // stored map.
            if (!_recursiveHierarchyMaps.ContainsKey(key))
            {
                _recursiveHierarchyMaps[key] = createMap.Invoke();
            }

            return _recursiveHierarchyMaps[key];
        }

        /// <summary>
        /// Creates a copy of the instance.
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
