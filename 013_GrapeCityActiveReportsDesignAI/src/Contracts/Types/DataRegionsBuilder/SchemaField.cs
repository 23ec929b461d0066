/*
 * Immutable name and .NET type of one data field, passed to builders through BuildSettings.Fields.
 */
using System;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder
{
    public sealed class SchemaField
    {
        public SchemaField(string fieldName, Type fieldType)
        {
            FieldName = fieldName;
            FieldType = fieldType;
        }

        public string FieldName { get; }

        public Type FieldType { get; }
    }
}
