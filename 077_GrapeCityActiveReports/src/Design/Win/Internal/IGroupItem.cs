/*
 * Describes one grouping choice: a settable group name and source field name, plus the schema
 * fields selected for it.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IGroupingItem
    {
        string GroupName { get; set; }

        string SourceFieldName { get; set; }

        IEnumerable<ISchemaField> SelectedFields { get; }
    }
}
