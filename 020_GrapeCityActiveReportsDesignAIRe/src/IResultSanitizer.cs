/*
 * Contract that takes a data regions result plus the source schema fields and returns a sanitized
 * result.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal interface IResultSanitizer
{
    DataRegionsResult Sanitize(DataRegionsResult value, IEnumerable<SchemaField> sourceFields);
}
