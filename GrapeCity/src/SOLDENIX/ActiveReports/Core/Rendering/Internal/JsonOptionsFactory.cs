/*
 * Builds a new JsonSerializerOptions that holds every converter the rendering JSON code depends
 * on. The snapshot converters pass nested parts back through JsonSerializer with the same options,
 * so ReportSnapshotConverter reaches ReportDataSnapshotConverter, which reaches the data tree
 * converters and VariantConverter. Data tree types are registered once for object and once for
 * Aggregate, because each generic instantiation is a separate type that needs its own converter
 * instance. A converter must get the options that hold the others, or nested parts fall back to
 * the library's built-in handling.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
    using GrapeCity.ActiveReports.Rendering.DataProcessing.JsonConverters;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
    using GrapeCity.Enterprise.Data.DataEngine;
    using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
    using GrapeCity.Enterprise.Data.DataEngine.Definitions;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;
    using StringEnumConverter = System.Text.Json.Serialization.JsonStringEnumConverter;

    /// <summary>
    /// Builds the serializer options used for report snapshots, data trees, parameters, slicers and
    /// map geometry.
    /// </summary>
    internal static class JsonOptionsFactory
    {
        /// <summary>
        /// Each call returns a new instance, so a caller that changes its options does not affect
        /// other callers. System.Text.Json uses the first converter in the list whose CanConvert
        /// accepts a type, so reordering entries can change which converter handles it.
        /// IgnoreNullValues skips null properties on write, and IgnoreReadOnlyProperties set to
        /// false writes get-only properties too. AllowTrailingCommas accepts input such as [1,2,].
        /// The relaxed encoder leaves characters such as &lt; and non-ASCII letters unescaped.
        /// MaxDepth 256 raises the default limit of 64, and deeper nesting throws JsonException.
        /// </summary>
        public static JsonSerializerOptions GetOptions(bool writeIndented = false) => new JsonSerializerOptions()
        {
            WriteIndented = writeIndented,
            IgnoreNullValues = true,
            IgnoreReadOnlyProperties = false,
            AllowTrailingCommas = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            MaxDepth = 256,
            Converters =
            {
                new StringEnumConverter(),
                new DictionaryConverterFactory(),
                new ReadOnlyListConverterFactory(),
                new DoubleConverter(),
                new DateTimeConverter(),
                new ExpressionInfoConverter(),
                new VariantConverter(),
                new AggregateJsonConverter(),
                new ObjectConverter(),
                new ReportSnapshotConverter(),
                new ReportDataSnapshotConverter(),

                new ReflectionJsonConverter<Sort>(),
                new ReflectionJsonConverter<Content>(),
                new ReflectionJsonConverter<Group>(),
                new ReflectionJsonConverter<Filter>(),
                new ReflectionJsonConverter<Parameter>(),
                new ReflectionJsonConverter<TablixMember>(),
                new ReflectionJsonConverter<TablixRow>(),

                new ReflectionJsonConverter<Region>(true),
                new ReflectionJsonConverter<DataTree<object>.DataRegion>(true),
                new ReflectionJsonConverter<DataTree<Aggregate>.DataRegion>(true),

                new ReflectionJsonConverter<DataTree<object>.TablixRow>(),
                new ReflectionJsonConverter<DataTree<Aggregate>.TablixRow>(),
                new ReflectionJsonConverter<DataTree<object>.TablixMember>(),
                new ReflectionJsonConverter<DataTree<Aggregate>.TablixMember>(),
                new ReflectionJsonConverter<DataTree<object>.Snapshot>(),
                new ReflectionJsonConverter<DataTree<Aggregate>.Snapshot>(),
                new DataTreeScopeConverter<object>(),
                new DataTreeScopeConverter<Aggregate>(),
                new ReflectionJsonConverter<ReportParameterInfo<Variant>>(),
                new ReflectionJsonConverter<ReportParameterInfo<object>>(),

                new ReflectionJsonConverter<SubreportsInfo>(),

                new ReflectionJsonConverter<GeoPoint>(),
                new ReflectionJsonConverter<GeoLine>(),
                new ReflectionJsonConverter<GeoLinearRing>(),
                new ReflectionJsonConverter<GeoPolygon>(),
                new ReflectionJsonConverter<GeoTriangle>(),
                new ReflectionJsonConverter<GeoMultiPoint>(),
                new ReflectionJsonConverter<GeoGeometryCollection>(),
                new ReflectionJsonConverter<GeoLineString>(),
                new ReflectionJsonConverter<GeoMultiLineString>(),
                new ReflectionJsonConverter<GeoMultiPolygon>(),
                new ReflectionJsonConverter<GeoPolyhedralSurface>(),
                new ReflectionJsonConverter<GeoTin>(),

                new ReflectionJsonConverter<DataVisualizerInfo>(),
                new ReflectionJsonConverter<GrapeCity.ActiveReports.DefaultResourceLocator>(),
            },
        };
    }
}
