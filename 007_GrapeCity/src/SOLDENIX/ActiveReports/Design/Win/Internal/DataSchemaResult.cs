using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface DataSchemaResult
    {
        /// <summary>
        /// A read-only collection: callers cannot add or remove fields.
        /// </summary>
        ReadOnlyCollection<SchemaField> Fields { get; }
    }
}
