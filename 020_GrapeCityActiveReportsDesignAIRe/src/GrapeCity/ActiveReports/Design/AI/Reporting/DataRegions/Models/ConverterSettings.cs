/*
 * Bundles the inputs that converters share: source schema fields, the dataset name, a name
 * creation service, the measurement unit and an optional component size. Null arguments are
 * replaced with defaults, so consumers can read most properties without null checks.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models
{
    public sealed class ConverterSettings
    {
        public ConverterSettings(
            IEnumerable<SchemaField> sourceFields, 
            string dataSetName, 
            INameCreationService nameCreationService = null, 
            Length.Unit? measurementUnits = null, 
            ComponentSize componentSize = null)
        {
            SourceFields = sourceFields ?? Enumerable.Empty<SchemaField>();
            DataSetName = dataSetName ?? string.Empty;
            NameCreationService = nameCreationService ?? new DefaultNameCreationService();
            // With no unit given this becomes the default value of Length.Unit.
            MeasurementUnits = measurementUnits.GetValueOrDefault();
            // Stays null when omitted, so readers must check it, and can use ComponentSize.IsValid
            // before relying on its lengths.
            ComponentSize = componentSize;
        }

        public IEnumerable<SchemaField> SourceFields { get; }

        public string DataSetName { get; }

        public INameCreationService NameCreationService { get; }

        public Length.Unit MeasurementUnits { get; }
        
        public ComponentSize ComponentSize { get; }
    }
}
