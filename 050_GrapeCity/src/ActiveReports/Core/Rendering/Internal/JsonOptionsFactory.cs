/*
 * Builds the System.Text.Json settings used to read and write report snapshots, data trees,
 * definitions and map geometry. The options register the custom converters defined alongside this
 * factory, such as the scope, report snapshot and report data snapshot converters. Those
 * converters call JsonSerializer again with the same options, so nested values reach the matching
 * registered converter. Callers get a fresh options object from each call.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
		/// <summary>
		/// Holds no state. Each call to GetOptions builds a separate options object, so a change
		/// one caller makes to its options does not reach another caller.
		/// </summary>
		internal static class JsonOptionsFactory
	{
		/// <summary>
		/// formatted only switches indented output; the other settings and the converter list are
		/// the same either way. With the default false, tokens are written without whitespace
		/// between them.
		/// </summary>
		public static JsonSerializerOptions GetOptions(bool formatted = false)
		{
			// Null properties are left out on write, get-only properties are still serialized, and
			// input with a trailing comma such as [1,2,] is accepted. The relaxed encoder leaves
			// characters such as < > & and non-ASCII text unescaped. MaxDepth raises the nesting
			// limit from the default 64 to 256. Enums are written as their names. The serializer
			// checks Converters in list order and uses the first one whose CanConvert accepts a
			// type, so reordering entries can change which converter handles that type.
			return new JsonSerializerOptions
			{
				WriteIndented = formatted,
				DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
				IgnoreReadOnlyProperties = false,
				AllowTrailingCommas = true,
				Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
				MaxDepth = 256,
				Converters =
				{
					new JsonStringEnumConverter(),
					new DictionaryConverterFactory(),
					new ReadOnlyListConverterFactory(),
					new GrapeCity.ActiveReports.Rendering.DataProcessing.JsonConverters.DoubleConverter(),
					new GrapeCity.ActiveReports.Rendering.DataProcessing.JsonConverters.DateTimeConverter(),
					new ExpressionInfoJsonConverter(),
					new VariantConverter(),
					new AggregateJsonConverter(),
					new ObjectJsonConverter(),
					new ReportSnapshotConverter(),
					new ReportDataSnapshotConverter(),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.Sort>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.Content>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.Group>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.Filter>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.Parameter>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.Definitions.Region>(true),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.DataRegion>(true),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.DataRegion>(true),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.TablixRow>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.TablixRow>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.TablixMember>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.TablixMember>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Snapshot>(false),
					new PolymorphicJsonConverter<GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.Snapshot>(false),
					new SnapshotJsonConverter(),
					new DataTreeScopeConverter<object>(),
					new DataTreeScopeConverter<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>(),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Core.Rendering.Data.ReportParameterInfo<GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant>>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Core.Rendering.Data.ReportParameterInfo<object>>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Core.Rendering.Data.SubreportsInfo>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPoint>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoLine>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoLinearRing>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPolygon>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoTriangle>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoMultiPoint>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoGeometryCollection>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoLineString>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoMultiLineString>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoMultiPolygon>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPolyhedralSurface>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoTin>(false),
					new PolymorphicJsonConverter<GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo>(false),
					new PolymorphicJsonConverter<DefaultResourceLocator>(false)
				},
			};
		}
	}
}
