/*
 * Keeps only the tables whose columns and groups pass TableValuesValidator against the source
 * fields, replacing the descriptor's Tables list in place and returning the same result object. A
 * null result passes through, and a DataRegions of any other type raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class TableResultSanitizer
    {
        internal static DataRegionsResult Sanitize(DataRegionsResult value, IEnumerable<SchemaField> sourceFields)
        {
            if (value is null)
                return value;

            var tableDescriptor = value.DataRegions as TableResultDescriptor
                ?? throw new ArgumentException("The value of DataRegions must be a valid TableResultDescriptor type.");

            var tables = new List<TableDefinition>();

            foreach (var tableDefinition in tableDescriptor.Model.Tables)
            {
                if (TableValuesValidator.ValidateValuesContent(tableDefinition, sourceFields))
                    tables.Add(tableDefinition);
            }

            // Passing tables keep their original order; if none pass, Tables becomes an empty
            // list.
            tableDescriptor.Model.Tables = tables;

            return value;
        }
    }
}
