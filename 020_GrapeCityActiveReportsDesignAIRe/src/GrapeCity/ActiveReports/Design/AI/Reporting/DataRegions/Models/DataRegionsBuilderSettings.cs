/*
 * Pairs build settings with converter settings. Both are required, and the constructor throws
 * ArgumentNullException if either is null, so both properties are non-null once the object exists.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models
{
    public sealed class DataRegionsBuilderSettings
    {
        public DataRegionsBuilderSettings(BuildSettings buildSettings, ConverterSettings converterSettings)
        {
            BuildSettings = buildSettings ?? throw new ArgumentNullException(nameof(buildSettings));
            ConverterSettings = converterSettings ?? throw new ArgumentNullException(nameof(converterSettings));
        }

        public BuildSettings BuildSettings { get; private set; }

        public ConverterSettings ConverterSettings { get; private set; }
    }
}
