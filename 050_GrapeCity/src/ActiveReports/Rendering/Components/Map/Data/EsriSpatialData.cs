using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
    /// <exclude/>
    /// <summary>
    /// Represents a spatial data provider for the <see cref="MapCoreVectorLayer"/> component that
    /// reads the geometry and attributes from the shapefile specified by the user.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class EsriSpatialData : ISpatialDataProvider
    {
        private readonly MapShapefile _shapefile;
        private readonly Lazy<string[]> _fieldNames;
        private readonly ICollection<MapBindingFieldPair> _fieldBindings;
        private readonly Lazy<ScopeLookup> _analyticalData;
        private readonly Lazy<IItemCollection<SpatialData>> _elements;

        /// <summary>
        /// Initializes a new instance of the <see cref="EsriSpatialData"/> class from the provided
        /// layer definition, shapefile and evaluator services.
        /// </summary>
        /// <param name="definition">Specifies the layer definition.</param>
        /// <param name="shapefile">Specifies the shapefile definition.</param>
        /// <param name="evaluator">Specifies the shapefile evaluation service.</param>
        /// <param name="layerScope">Specifies the parent layer's evaluation service.</param>
        /// <exception cref="ArgumentNullException"><paramref name="definition"/> or <paramref name="shapefile"/> is null.</exception>
        public EsriSpatialData( MapVectorLayer definition, MapShapefile shapefile, IExpressionEvaluatorService evaluator,
            IDataScopeInternal layerScope )
        {
            if( definition == null )
                throw new ArgumentNullException( nameof( definition ) );

            _fieldBindings = definition.MapBindingFieldPairs;

            if( shapefile == null )
                throw new ArgumentNullException( nameof( shapefile ) );

            _shapefile = shapefile;
            // The shapefile evaluator takes precedence; the layer scope is only the fallback when
            // none is given.
            IExpressionEvaluatorService eval = evaluator ?? layerScope;

            // Field names are expressions, evaluated once and cached. Without an evaluator each
            // name becomes null.
            _fieldNames = new Lazy<string[]>( () => _shapefile.MapFieldNames
                .Select( x => eval?.Evaluate<string>( x ) )
                .ToArray() );

            _analyticalData = new Lazy<ScopeLookup>( () => new ScopeLookup( layerScope, _fieldBindings
                .Select( x => x.BindingExpression ) ) );

            _elements = new Lazy<IItemCollection<SpatialData>>( () => ResolveElements( eval )
                .ToItemCollection() );
        }

        /// <inheritdoc />
        public IEnumerable<SpatialData> Data => _elements.Value;

        /// <summary>
        /// Processes the shapefile list of definitions and returns a sequence of <see cref="SpatialData"/> objects.
        /// </summary>
        /// <param name="evaluator">Specifies the parent expression evaluator service.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> object containing a sequence of shapes and their scopes.</returns>
        public IEnumerable<SpatialData> ResolveElements( IExpressionEvaluatorService evaluator )
        {
            // Every missing input, whether no evaluator, an empty path or a file that does not
            // exist, yields no shapes instead of an error.
            if (evaluator == null)
                return Enumerable.Empty<SpatialData>();

            var path = evaluator.Evaluate<string>( _shapefile.Source );

            if( string.IsNullOrEmpty( path ) )
                return Enumerable.Empty<SpatialData>();

            // The path must be an absolute URI or file path; a relative path makes this
            // constructor throw.
            var uri = new Uri( path );

            if( !File.Exists( uri.LocalPath ) )
                return Enumerable.Empty<SpatialData>();

            // Scope lookup runs per record, and the token evaluator reads that record's attribute
            // table for field tokens.
            return EsriDataDecoder.Decode( uri.LocalPath )
                .Select( record => new
                {
                    record,
                    scope = LookupRecordScope( record, evaluator )
                } )
                .Select( a => new
                {
                    a,
                    newScope = new TokenSubstitutingEvaluator( a.scope, GetTokens,
                        x => LookupRecordAttribute( a.record, x ) )
                } )
                .Select( a => new SpatialData( a.a.record.Shape, a.newScope, a.a.scope != null ) );
        }

        private IExpressionEvaluatorService LookupRecordScope( EsriRecord record, IExpressionEvaluatorService evaluator )
        {
            if( evaluator == null )
                return null;

            // Key parts follow binding order so they match the binding expressions the lookup
            // table was built from.
            var analytics = new CompositeKey( _fieldBindings
                .Select( x => x.FieldName )
                .Select( x => LookupRecordAttribute( record, evaluator.Evaluate<string>( x ) ) )
                .ToArray() );

            return _analyticalData.Value.Lookup( analytics );
        }

        /// <summary>
        /// When the attribute cannot be read, the name itself is returned, so an unreadable value
        /// and a value equal to its own name cannot be told apart.
        /// </summary>
        private static object LookupRecordAttribute( EsriRecord record, string name )
        {
            if( record == null ) return name;

            try
            {
                var data = record.Data?[ name ];

                return data != null && data != DBNull.Value
                    ? data
                    : name;
            }
            catch( DbfException )
            {
                // Unfortunately, shapefile format does not store information regarding format of the values
                // thus we cannot construct CultureInfo to decode it properly. At least tell callers
                // that value of an attribute cannot be read.
                return name;
            }
        }

        private string[] GetTokens()
        {
            return _fieldNames.Value;
        }
    }
}
