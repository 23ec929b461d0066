/*
 * Puts a JSON-style array of quoted field names into a schema template from a subclass, in place
 * of the {{fields}} placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts
{
    public abstract class FieldBasedSchemaBuilder
    {
        public abstract string GetJsonSchema();

        public string Build(
            IEnumerable<SchemaField> fields)
        {
            string schema = GetJsonSchema();

            // A blank schema or an empty field list gives an empty string.
            if (string.IsNullOrWhiteSpace(schema) || !fields.Any())
            {
                return string.Empty;
            }

            // For fields Name and Age this gives ["Name", "Age"], in the order the fields are
            // enumerated.
            string namesOfFields = "["
                + string.Join(", ", fields.Select(f => $"\"{f.FieldName}\""))
                + "]";

            return schema.Replace("{{fields}}", namesOfFields);
        }
    }
}
