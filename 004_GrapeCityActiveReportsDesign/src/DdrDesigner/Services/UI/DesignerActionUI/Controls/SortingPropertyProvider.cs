/*
 * Holds the sort list that a designer action UI edits, together with the owning component and its
 * property descriptor. SynchronizeSorting refills that list and then passes it to an optional
 * callback, and Update runs an action the caller sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    using Action = System.Action;
    internal sealed class SortingPropertyProvider
    {
        private readonly Action<SortByCollection>? _synchronizeSorting;
                
        public PropertyDescriptor? PropertyDescriptor { get; set; }
        public Component? Owner { get; set; }
        public SortByCollection? Sorting { get; set; }

        public Action? UpdateAction;

        public SortingPropertyProvider() { }

        /// <param name="synchronizeSorting">
        /// If set, this action will be invoked after updating the sorting.
        /// </param>
        public SortingPropertyProvider(Action<SortByCollection> synchronizeSorting)
        {
            _synchronizeSorting = synchronizeSorting;
        }

        public void SynchronizeSorting(IEnumerable<SortBy> sortings)
        {
            // Sorting must be assigned before this call. The existing instance is cleared and
            // refilled in place, so the callback receives that same collection.
            Sorting!.Clear();

            foreach (SortBy sorting in sortings)
            {
                Sorting.Add(sorting);
            }

            // Only the second constructor sets this, so providers made with the parameterless
            // constructor skip the callback.
            _synchronizeSorting?.Invoke(Sorting);
        }

        public void Update()
        {
            // Does nothing while UpdateAction is unset.
            UpdateAction?.Invoke();
        }
    }
}
