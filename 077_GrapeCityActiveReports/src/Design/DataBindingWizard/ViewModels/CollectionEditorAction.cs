/*
 * Bit flags for the edits a collection editor allows. Add, Remove and Move each own one bit (1, 2
 * and 4), so they combine, and All equals 7, which permits all three.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Constructor;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    [Flags]
    internal enum CollectionEditorAction
    {
        None = 0,
        Add = 1,
        Remove = 1 << 1,
        Move = 1 << 2,
        All = Add | Remove | Move
    }
}
