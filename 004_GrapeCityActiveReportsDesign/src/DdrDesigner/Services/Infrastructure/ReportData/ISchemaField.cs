/*
 * A schema field's name and its .NET data type.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
    public interface ISchemaField
    {
        string Name { get; }

        Type DataType { get; }
    }
}
