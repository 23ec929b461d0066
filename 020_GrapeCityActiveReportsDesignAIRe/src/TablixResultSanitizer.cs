/*
 * Keeps only the tablixes that pass TablixValuesValidator against the source fields, replacing the
 * descriptor's Tablixes list in place and returning the same result object. A null result passes
 * through, and any other DataRegions type raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class TablixResultSanitizer
    {
        internal static DataRegionsResult Sanitize(DataRegionsResult value, IEnumerable<SchemaField> sourceFields)
        {
            if (value is null)
                return value;

            var tablixDescriptor = value.DataRegions as TablixResultDescriptor
                ?? throw new ArgumentException("The value of DataRegions must be a valid TablixResultDescriptor type.");

            var tablixes = new List<TablixDefinition>();

            // Filtering into a new list keeps passing tablixes in order and avoids changing the
            // collection while it is enumerated; if none pass, Tablixes becomes empty.
            foreach (var tablixDefinition in tablixDescriptor.Model.Tablixes)
            {
                if (TablixValuesValidator.ValidateValuesContent(tablixDefinition, sourceFields))
                    tablixes.Add(tablixDefinition);
            }

            tablixDescriptor.Model.Tablixes = tablixes;

            return value;
        }
    }
}
