using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents the persistent state in the interaction related area
    /// </summary>
    [Obsolete("To be hidden due to it is used internally only.")]
    public sealed class InteractiveStateStore : ICloneable
    {
        /// <summary>
        /// Initialize a new instance of states.
        /// </summary>
        [Obsolete("Use InteractiveStateStore(IEnumerable<SlicerState>).")]
        public InteractiveStateStore() : this(Enumerable.Empty<SlicerState>())
        {
        }

        /// <summary>
        /// Starts with empty sort and toggle states; only the slicers take given starting values.
        /// </summary>
        internal InteractiveStateStore(IEnumerable<SlicerState> slicers)
        {
            SortStates = new InteractiveSortState();
            ToggleStates = new InteractiveToggleState();
            SlicersStates = new SlicerStateSet(slicers);
        }

        private InteractiveStateStore(InteractiveStateStore source)
        {
            // Toggle and slicer states get their own copies, so a clone can be changed without
            // affecting the source.
            ToggleStates = source.ToggleStates.Clone();
            SortStates = new InteractiveSortState();
            // Makes a new dictionary, but the InteractiveSort arrays it holds are the same array
            // instances as in the source.
            foreach (KeyValuePair<int, InteractiveSort[]> sortState in source.SortStates)
            {
                SortStates.Add(sortState.Key, sortState.Value);
            }
            SlicersStates = source.SlicersStates.Clone();
        }

        /// <summary>
        /// The state of the sort elements that is based on the current presentation of a page report.
        /// </summary>
        public InteractiveSortState SortStates { get; private set; }

        /// <summary>
        /// Determines visibility of toggle elements.
        /// </summary>
        public InteractiveToggleState ToggleStates { get; private set; }

        internal SlicerStateSet SlicersStates { get; }

        /// <summary>
        /// Clears the contents of the object.
        /// </summary>
        public void Reset()
        {
            // Slicer states are left as they are; only sort and toggle states are cleared.
            SortStates = new InteractiveSortState();
            ToggleStates = new InteractiveToggleState();
        }

        /// <summary>
        /// Create an independent copy of the current instance.
        /// </summary>
        /// <returns>The copy.</returns>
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
