/*
 * Carries the input for one IDataRegionsBuilder.BuildDataRegionsAsync call: the kind of data
 * region wanted, the schema fields to build from, an optional cancellation token and an optional
 * culture. Every value is fixed at construction except the three Obsolete properties, which stay
 * settable, or privately set, for older callers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder
{
    public sealed class BuildSettings
    {
        /// <summary>
        /// Fields is stored as the given reference, not copied, so a lazy sequence is enumerated
        /// again each time it is read. A missing token or culture is stored as null.
        /// </summary>
        public BuildSettings(DataRegionBuilderType dataRegionBuilderType,
            IEnumerable<SchemaField> fields,
            CancellationToken? cancellationToken = null,
            CultureInfo cultureInfo = null)
        {
            DataRegionBuilderType = dataRegionBuilderType;
            Fields = fields;
            CancellationToken = cancellationToken;
            CultureInfo = cultureInfo;

            // The Obsolete counters still get these starting values, so they read 5 and 90 on any
            // instance unless a caller changes them. SchemaMode stays at its default, Generation.
            IterationsCount = 5;
            MinValidationScore = 90;
        }

        [System.Obsolete("Do not use this constructor. The functionality that uses this constructor has been removed. This constructor will be removed in future versions.")]
        public BuildSettings(DataRegionBuilderType dataRegionBuilderType,
            AiSchemaMode schemaMode,
            CancellationToken? cancellationToken = null,
            CultureInfo cultureInfo = null) : this(dataRegionBuilderType, (IEnumerable<SchemaField>)null, cancellationToken, cultureInfo)
        {
            // This runs after the chained constructor, so Fields ends up null while
            // IterationsCount and MinValidationScore still hold 5 and 90.
            SchemaMode = schemaMode;
        }

        public DataRegionBuilderType DataRegionBuilderType { get; }

        public IEnumerable<SchemaField> Fields { get; }

        public CancellationToken? CancellationToken { get; }

        public CultureInfo CultureInfo { get; }

        [System.Obsolete("Do not use this field. The functionality that uses this field has been removed. This field will be removed in future versions.")]
        public AiSchemaMode SchemaMode { get; private set; }

        [System.Obsolete("Do not use this field. The functionality that uses this field has been removed. This field will be removed in future versions.")]
        public int IterationsCount { get; set; }

        [System.Obsolete("Do not use this field. The functionality that uses this field has been removed. This field will be removed in future versions.")]
        public int MinValidationScore { get; set; }
    }

    [System.Obsolete("Do not use this enumeration. The functionality that uses this enumeration has been removed. This enumeration will be removed in future versions.")]
    public enum AiSchemaMode
    {
        [System.Obsolete("Do not use this enumeration. The functionality that uses this enumeration has been removed. This enumeration will be removed in future versions.")]
        Generation,

        [System.Obsolete("Do not use this enumeration. The functionality that uses this enumeration has been removed. This enumeration will be removed in future versions.")]
        Validation
    }
}
