/*
 * Turns the shapes embedded in a map vector layer definition into spatial data items for
 * rendering. Each element's vector data is decoded from a base64 string, and elements that fail to
 * decode are dropped. Each remaining element is matched to a row of the layer's data scope by its
 * bound field values. Its scope is wrapped so that field-name tokens resolve to the element's own
 * typed field values, and the element's custom templates are attached when their flags evaluate
 * true. All of this waits behind Lazy fields until Data is first read, then stays cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.ActiveReports.Rendering.Scalability;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
    /// <exclude/>
    /// <summary>
    /// Represents a spatial data provider for <see cref="MapCoreVectorLayer"/> component which
    /// uses the embedded (user-defined) geometry and fields data.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class EmbeddedSpatialData : ISpatialDataProvider
    {
        /// <summary>
        /// Adds the template slots that InsertTemplate fills; the shape, scope and data-bound flag
        /// are handled by SpatialData.
        /// </summary>
        private class TemplatedSpatialData : SpatialData, IMapSpatialTemplates
        {
            public TemplatedSpatialData( GeoShape shape, IExpressionEvaluatorService scope, bool isDataBound ) : base( shape, scope, isDataBound ) { }
            public MapSpatialElementTemplate Template { get; set; }
            public MapSpatialElementTemplate MarkerTemplate { get; set; }
        }

        /// <summary>
        /// ToDictionary throws if two field definitions share exactly the same name, so such a
        /// layer fails in the constructor.
        /// </summary>
        private readonly IDictionary<string, MapDataType> _fieldDefinitions;
        /// <summary>
        /// Built once and returned by GetTokens each time, so every element's evaluator sees the
        /// same token list.
        /// </summary>
        private readonly Lazy<string[]> _fieldNames;
        private readonly ICollection<MapBindingFieldPair> _fieldBindings;
        /// <summary>
        /// Created on the first LookupElementScope call, grouping the layer scope by the binding
        /// expressions in the same order the composite keys are built.
        /// </summary>
        private readonly Lazy<ScopeLookup> _analyticalData;
        private readonly Lazy<IItemCollection<SpatialData>> _elements;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedSpatialData"/> class from the provided
        /// layer definition and data scope.
        /// </summary>
        /// <param name="definition">Specifies the layer definition.</param>
        /// <param name="layerScope">Specifies the data scope of the layer.</param>
        /// <exception cref="ArgumentNullException"><paramref name="definition"/> is null.</exception>
        /// <exception cref="InvalidOperationException">Layer type was not recognized.</exception>
        public EmbeddedSpatialData( MapVectorLayer definition, IDataScopeInternal layerScope )
        {
            if( definition == null ) throw new ArgumentNullException( nameof( definition ) );

            _fieldDefinitions = definition.MapFieldDefinitions
                .ToDictionary( x => x.Name, x => x.DataType );

            _fieldNames = new Lazy<string[]>( () => _fieldDefinitions
                .Select( x => x.Key )
                .ToArray() );

            // Kept by reference; its order decides the order of key parts in LookupElementScope.
            _fieldBindings = definition.MapBindingFieldPairs;
            IEnumerable<MapSpatialElement> elements = null;

            // Only polygon, line and point layers are accepted; any other vector layer type fails
            // here rather than later when the data is enumerated.
            switch( definition )
            {
                case MapPolygonLayer layer:
                    elements = layer.MapPolygons.Cast<MapSpatialElement>();
                    break;
                case MapLineLayer layer:
                    elements = layer.MapLines.Cast<MapSpatialElement>();
                    break;
                case MapPointLayer layer:
                    elements = layer.MapPoints.Cast<MapSpatialElement>();
                    break;
                default:
                    throw new InvalidOperationException( "Unknown layer type: " + definition.GetType().Name );
            }

            _analyticalData = new Lazy<ScopeLookup>( () => new ScopeLookup( layerScope, _fieldBindings
                .Select( x => x.BindingExpression ) ) );

            // When the layer scope is null, LookupElementScope returns null, so elements are still
            // produced but marked as not data bound.
            var evaluator = layerScope;
            // Deferred until Data is first read; the scope lookup runs only for shapes that
            // parsed, and the data-bound flag is true only when a matching scope was found.
            _elements = new Lazy<IItemCollection<SpatialData>>( () => elements
                .Select( el => new { el, shape = Parse( el.VectorData ) } )
                .Where( a => a.shape != null )
                .Select( a => new { a, scope = LookupElementScope( a.el, evaluator ) } )
                .Select( a => InsertTemplate( new TemplatedSpatialData( a.a.shape, new TokenSubstitutingEvaluator( a.scope,
                    GetTokens, x => LookupFieldValue( a.a.el, x ) ), a.scope != null ), a.a.el ) )
                .ToItemCollection() );
        }

        /// <inheritdoc />
        public IEnumerable<SpatialData> Data => _elements.Value;

        /// <summary>
        /// Parses a string vector data to a corresponding <see cref="GeoShape"/> object.
        /// </summary>
        /// <param name="data">Specifies the source <see cref="string"/> containing vector data in WKB format.</param>
        /// <returns>A <see cref="GeoShape"/> which is a result of the parsing or <c>null</c> if vector data is invalid.</returns>
        private static GeoShape Parse( string data )
        {
            // Null or empty vector data yields no shape, so the element is skipped without raising
            // an error.
            if( string.IsNullOrEmpty( data ) )
                return null;

            try
            {
                return WkCoder.FromBase64String( data );
            }
            catch( Exception )
            {
                // we don't really need a cause here as all callers
                return null;  // already know that input was invalid
            }
        }

        /// <summary>
        /// Each flag is evaluated in the element's substituted scope with a default of false, so a
        /// flag that cannot be evaluated leaves the default template in place; a polygon can
        /// receive both a shape template and a center point marker template.
        /// </summary>
        private static SpatialData InsertTemplate( TemplatedSpatialData data, MapSpatialElement element )
        {
            if( element is MapPoint point && data.Scope.Evaluate( point.UseCustomPointTemplate, false ) )
                data.Template = point.MapPointTemplate;

            if( element is MapLine line && data.Scope.Evaluate( line.UseCustomLineTemplate, false ) )
                data.Template = line.MapLineTemplate;

            if( element is MapPolygon polygon )
            {
                if( data.Scope.Evaluate( polygon.UseCustomPolygonTemplate, false ) )
                    data.Template = polygon.MapPolygonTemplate;

                if( data.Scope.Evaluate( polygon.UseCustomCenterPointTemplate, false ) )
                    data.MarkerTemplate = polygon.MapCenterPointTemplate;
            }

            return data;
        }

        /// <summary>
        /// Builds a key from the element's own values. For example, a binding whose FieldName
        /// evaluates to "Region", an element field region = "North" and a String definition give
        /// the key ("North"), which is then looked up among the grouped layer rows.
        /// </summary>
        private IExpressionEvaluatorService LookupElementScope( MapSpatialElement el, IExpressionEvaluatorService evaluator )
        {
            if( evaluator == null )
                return null;

            var analytics = new CompositeKey( _fieldBindings
                .Select( x => x.FieldName )
                .Select( x => LookupFieldValue( el, evaluator.Evaluate<string>( x ) ) )
                .ToArray() );

            return _analyticalData.Value.Lookup( analytics );
        }

        private string[] GetTokens()
        {
            return _fieldNames.Value;
        }

        /// <summary>
        /// Field names match case-insensitively, and the first matching element field wins when
        /// several differ only by case.
        /// </summary>
        private object LookupFieldValue( MapSpatialElement el, string fieldName )
        {
            var field = el.MapFields.FirstOrDefault( f => string.Compare( f.Name, fieldName, StringComparison.OrdinalIgnoreCase ) == 0 );

            // A missing field or one without a value gives null, which becomes part of the lookup
            // key or the substituted token value.
            if( field?.Value == null )
                return null;

            // The definition is looked up by the element field's own name, preferring an exact
            // match and otherwise matching case-insensitively; a field without a definition
            // yields null.
            if( !_fieldDefinitions.TryGetValue( field.Name, out var dataType ) )
            {
                var match = _fieldDefinitions.FirstOrDefault( d => string.Compare( d.Key, field.Name, StringComparison.OrdinalIgnoreCase ) == 0 );
                if( match.Key == null )
                    return null;
                dataType = match.Value;
            }

            return ChangeType( field.Value, dataType );
        }

        /// <summary>
        /// Uses the invariant culture, so "3.5" with Single becomes 3.5f whatever the current
        /// culture is; text that cannot be converted, such as "abc" for Integer, yields null.
        /// </summary>
        private static object ChangeType( string value, MapDataType dataType )
        {
            try
            {
                return Convert.ChangeType( value, ToTypeCode( dataType ), CultureInfo.InvariantCulture );
            }
            catch( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Integer maps to Int32, so values outside the Int32 range fail conversion. An unlisted
        /// data type throws here, but because ChangeType calls this inside its try block, the
        /// caller receives null instead.
        /// </summary>
        private static TypeCode ToTypeCode( MapDataType type )
        {
            switch( type )
            {
                case MapDataType.String:
                    return TypeCode.String;
                case MapDataType.Boolean:
                    return TypeCode.Boolean;
                case MapDataType.DateTime:
                    return TypeCode.DateTime;
                case MapDataType.Integer:
                    return TypeCode.Int32;
                case MapDataType.Single:
                    return TypeCode.Single;
                case MapDataType.Decimal:
                    return TypeCode.Decimal;
                default:
                    throw new ArgumentOutOfRangeException( nameof( type ) );
            }
        }
    }
}
