/*
 * Combines the two schema interfaces into one result type whose field list is typed as
 * SchemaField.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface DataSchemaResult : ISchemaModel, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView
    {
        /// <summary>
        /// The new modifier hides an inherited Fields member: code holding a DataSchemaResult gets
        /// ReadOnlyCollection&lt;SchemaField&gt;, and code holding a base interface gets the base
        /// member.
        /// </summary>
        new ReadOnlyCollection<SchemaField> Fields { get; }
    }
}
