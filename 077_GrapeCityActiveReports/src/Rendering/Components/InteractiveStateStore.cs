using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents the state of interactive progress that occurs while rendering a report.
    /// This state should be passed to <see cref="Processor"/> when <see cref="Processor.Render"/> being called.<br/>  
    /// Instances of this type should be obtained from <see cref="Processor.CreateInteractiveState"/> method.
    /// </summary>
    /// <remarks>
    /// Creation of instances of this type is not recommended. <see cref="Processor.CreateInteractiveState"/> should be used instead. 
    /// </remarks>
    [Obsolete("To be hidden due to it is used internally only.")]
    public sealed class InteractiveStateStore: ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InteractiveStateStore"/> class.
        /// </summary>
        /// <remarks>
        /// Creation of instances of this type is not recommended. <see cref="Processor.CreateInteractiveState"/> should be used instead. 
        /// </remarks>
        [Obsolete("Use InteractiveStateStore(IEnumerable<SlicerState>).")]
        public InteractiveStateStore() : this(Enumerable.Empty<SlicerState>())
        {
        }

        internal InteractiveStateStore(IEnumerable<SlicerState> initialSlicerStates)
        {
            // Reset creates the sort and toggle states, so the constructor starts them empty.
            Reset();
            // Slicer states are kept apart from Reset, so resetting the store leaves slicer
            // selections as they are.
            SlicersStates = new SlicerStateMap(initialSlicerStates);
        }

        /// <summary>
        /// Copies toggle and sort state entry by entry and clones the slicer map, so changes to the
        /// copy do not reach the original's collections.
        /// </summary>
        private InteractiveStateStore(InteractiveStateStore original)
        {
            ToggleStates = original.ToggleStates.Clone();
            SortStates = new InteractiveSortState();
            foreach (var pair in original.SortStates)
            {
                SortStates.Add(pair.Key, pair.Value);
            }
            SlicersStates = original.SlicersStates.Clone();
        }

        /// <summary>
        /// Gets all interactive sort states stored.
        /// </summary>
        public InteractiveSortState SortStates { get; private set; }

        /// <summary>
        /// Gets all interactive toggle states stored.
        /// </summary>
        public InteractiveToggleState ToggleStates { get; private set; }

        /// <summary>
        /// Gets all interactive slicers states stored.
        /// </summary>
        internal SlicerStateMap SlicersStates { get; }

        /// <summary>
        /// Resets this state store to the initial state.
        /// </summary>
        public void Reset()
        {
            // Replaces the collections instead of clearing them, so a store cloned earlier keeps
            // its own entries.
            SortStates = new InteractiveSortState();
            ToggleStates = new InteractiveToggleState();
        }

        /// <summary>
        /// Creates a shared copy of this interactivity state store.
        /// </summary>
        /// <returns>A copy of state store.</returns>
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
