/*
 * A schema field that holds nested fields as a read-only collection.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    internal interface ISchemaArrayField
    {
        IReadOnlyCollection<ISchemaField> Fields { get; }
    }
}
