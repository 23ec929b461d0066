/*
 * The state of one grouping in the wizard: a group name and a source field name that can be
 * edited, plus a read-only sequence of the selected schema fields.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal interface IGroupingViewModel
    {
        string GroupName { get; set; }

        string SourceFieldName { get; set; }

        IEnumerable<ISchemaField> SelectedFields { get; }
    }
}
