/*
 * Collection editor that returns its entries, pairs Delete with a CanDelete check, and raises a
 * nullable ItemChanged event.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls
{
    internal interface INonSortableCollectionEditor
    {
        void Delete();

        bool CanDelete { get; }

        ICollection GetEntries();

        event EventHandler? ItemChanged;
    }
}
