/*
 * Adds a name and a System.Type data type to the designer's ISchemaField contract.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface SchemaField : GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField
    {
        string Name { get; }
        Type DataType { get; }
    }
}
