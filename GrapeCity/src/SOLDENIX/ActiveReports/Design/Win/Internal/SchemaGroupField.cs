/*
 * Groups schema fields behind a read-only collection; a group is not itself a SchemaField.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface SchemaGroupField
    {
        IReadOnlyCollection<SchemaField> Fields { get; }
    }
}
