/*
 * A view of a schema given as a read-only field collection.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal interface ISchemaView
    {
        ReadOnlyCollection<ISchemaField> Fields { get; }
    }
}
