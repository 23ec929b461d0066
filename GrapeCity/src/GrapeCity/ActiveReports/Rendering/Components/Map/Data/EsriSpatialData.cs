using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

using DBNull = System.DBNull;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
  using ScopeKey = GrapeCity.ActiveReports.Core.Rendering.Internal.ScopeKey;
  using MapVectorLayer = GrapeCity.ActiveReports.PageReportModel.MapVectorLayer;
  /// <summary>
  /// Provides (lazy) access to Esri spatial data (shapes, records).
  /// </summary>
  /// <seealso cref="EsriDataDecoder"/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EsriSpatialData : ISpatialDataProvider
  {
    /// <summary>
    /// The backing shapefile for this <c>EsriSpatialData</c>.
    /// </summary>
    private readonly MapShapefile _shapefile;

    /// <summary>
    /// The field names defined by this <c>EsriSpatialData</c>.
    /// </summary>
    private readonly Lazy<string[]> _fieldNames;

    /// <summary>
    /// Binding between fields defined in this <c>EsriSpatialData</c> and layer fields.
    /// </summary>
    private readonly ICollection<MapBindingFieldPair> _fieldBindings;

    /// <summary>
    /// Shared/analytical data for this <c>EsriSpatialData</c>.
    /// </summary>
    private readonly Lazy<DataScopeLookup> _analyticalData;
    
    /// <summary>
    /// Individual pieces of data definend by this <c>EsriSpatialData</c> instance.
    /// </summary>
    /// <seealso cref="EsriDataDecoder"/>
    private readonly Lazy<IItemCollection<SpatialData>> _elements;

    /// <summary>
    /// Creates new instance of <see cref="EsriSpatialData"/>.
    /// </summary>
    /// <param name="definition">Map vector layer definition.</param>
    /// <param name="shapefile">The <c>Shapefile</c> holding the <c>Source</c> for this <c>EsriSpatialData</c>.</param>
    /// <param name="evaluator">Expression evaluator service.</param>
    /// <param name="layerScope">Layer scope.</param>
    public EsriSpatialData(MapVectorLayer definition, MapShapefile shapefile, IExpressionEvaluatorService evaluator, IDataScopeInternal layerScope)
    {
      if (definition == null) throw new ArgumentNullException("definition");
      _fieldBindings = definition.MapBindingFieldPairs;

      if (shapefile == null) throw new ArgumentNullException("shapefile");
      _shapefile = shapefile;

      // An explicit evaluator takes precedence; the layer scope serves as the fallback for both
      // field names and the shapefile source.
      var eval = evaluator ?? layerScope;

      // Each shapefile field name is itself an expression and is evaluated to get the token name;
      // with no evaluator every token is null.
      _fieldNames        = new Lazy<string[]>       (() => _shapefile.MapFieldNames.Select(a => eval != null ? eval.Evaluate<string>(a) : null).ToArray());
      _analyticalData    = new Lazy<DataScopeLookup>(() => new DataScopeLookup(layerScope, _fieldBindings.Select(a => a.BindingExpression)));
      _elements          = new Lazy<IItemCollection<SpatialData>>(() => ResolveElements(eval).ToItemCollection());
    }


    #region ISpatialDataProvider Members

    /// <summary>
    /// Encapsulates the processing of items from <c>ResolveElements</c>.
    /// </summary>
    public IEnumerable<SpatialData> Data
    {
      get { return _elements.Value; }
    }

    #endregion

    #region Data processing

    /// <summary>
    /// Processes the <c>Source</c> for this <c>EsriSpatialData</c> and
    /// returns a <c>IEnumerable</c> of <c>SpatialData</c> for each data point in an EsriShape.
    /// </summary>
    public IEnumerable<SpatialData> ResolveElements(IExpressionEvaluatorService evaluator)
    {
      // Without an evaluator, a blank source, or a missing file, the layer simply has no shapes
      // and no error is raised.
      if (evaluator == null)
        return Enumerable.Empty<SpatialData>();

      var value = evaluator.Evaluate<string>(_shapefile.Source);
      if (String.IsNullOrEmpty(value))
        return Enumerable.Empty<SpatialData>();

      // The source must form an absolute URI; a plain relative path makes the Uri constructor
      // throw rather than return an empty result.
      var uri = new Uri(value);
      if (!File.Exists(uri.LocalPath))
        return Enumerable.Empty<SpatialData>();

      return
        from pair in (
          from el in EsriDataDecoder.Decode(uri.LocalPath)
          select new
          {
            // Each decoded record is paired with its data row once, so the lambda below reuses
            // that scope instead of looking it up again.
            record = el,
            scope  = LookupRecordScope(el, evaluator)
          }
        )
        let newScope = new TokenAwareEvaluator(pair.scope, GetTokens, name => LookupRecordAttribute(pair.record, name))
        select new SpatialData(pair.record.Shape, newScope, pair.scope != null);
    }
    
    /// <summary>
    /// Looks up the data scope that matches the bound field values of the <c>EsriRecord</c>.
    /// </summary>
    private IExpressionEvaluatorService LookupRecordScope(EsriRecord record, IExpressionEvaluatorService evaluator)
    {
      if (evaluator == null)
        return null;

      // Each binding's field name is evaluated and then read from the record's attributes, keeping
      // the key in binding order to match the data scope lookup.
      var data = new ScopeKey(
          _fieldBindings.Select(by => LookupRecordAttribute(record, evaluator.Evaluate<string>(by.FieldName))).ToArray()
        );

      return _analyticalData.Value.Lookup(data);
    }

    private static object LookupRecordAttribute(EsriRecord record, string attribute)
    {
      // When the record has no attribute data, or the attribute is missing, null or DBNull, the
      // attribute name itself is returned instead of null.
      if (record == null || record.Data == null)
        return attribute;
      
      try
      {
        // A missing attribute surfaces as a DataReaderException from the indexer and is handled by
        // the same fallback.
        var result = record.Data[attribute];
        return result != null && result != DBNull.Value ? result : attribute;
      }
      catch (DataReaderException)
      { }
      
      // if the lookup fails we just return the original attribute.
      return attribute;
    }

    private string[] GetTokens()
    {
      return _fieldNames.Value;
    }

    #endregion

  }
}
