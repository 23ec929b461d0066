/*
 * Turns the embedded elements of a map vector layer into SpatialData items. Each item gets a
 * decoded shape, an evaluator that resolves field tokens from the element's own fields, and any
 * custom template the element turns on. The constructor picks polygons, lines or points by the
 * layer's concrete type. All the work waits in lazies until Data is first read. Elements with
 * empty or undecodable vector data are dropped. Each remaining element's bound field values form a
 * ScopeKey that finds its analytical scope in one shared DataScopeLookup; when nothing matches,
 * the item is flagged non-analytical.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data
{
  using ScopeKey = GrapeCity.ActiveReports.Core.Rendering.Internal.ScopeKey;
  using MapVectorLayer = GrapeCity.ActiveReports.PageReportModel.MapVectorLayer;
  using MapPolygonLayer = GrapeCity.ActiveReports.PageReportModel.MapPolygonLayer;
  using MapLineLayer = GrapeCity.ActiveReports.PageReportModel.MapLineLayer;
  using MapPointLayer = GrapeCity.ActiveReports.PageReportModel.MapPointLayer;
  /// <summary>
  /// Processes vector data for embedded spatial elements.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EmbeddedSpatialData : ISpatialDataProvider
  {
    private readonly IDictionary<string, MapDataType> _fieldDefinitions;
    private readonly Lazy<string[]> _fieldNames;
    private readonly ICollection<MapBindingFieldPair> _fieldBindings;
    private readonly Lazy<DataScopeLookup> _analyticalData;
    private readonly Lazy<IItemCollection<SpatialData>> _elements;

    class TemplatedSpatialData : SpatialData, IMapSpatialTemplates
    {
      public TemplatedSpatialData(GeoShape shape, IExpressionEvaluatorService evaluator, bool analytical)
        : base(shape, evaluator, analytical)
      { }

      #region IMapSpatialTemplates Members

      public MapSpatialElementTemplate Template { get; set; }

      public MapSpatialElementTemplate MarkerTemplate { get; set; }

      #endregion
    }

    /// <summary>
    /// Creates new instance of <see cref="EmbeddedSpatialData"/>.
    /// </summary>
    /// <param name="definition">Map vector layer definition.</param>
    /// <param name="layerScope">Layer scope.</param>
    public EmbeddedSpatialData(MapVectorLayer definition, IDataScopeInternal layerScope)
    {
      if (definition == null) throw new ArgumentNullException("definition");

      // ToDictionary throws on duplicate definition names, though names that differ only in case
      // are both kept.
      _fieldDefinitions = definition.MapFieldDefinitions.ToDictionary(a => a.Name, a => a.DataType);
      _fieldNames = new Lazy<string[]>(() => _fieldDefinitions.Select(a => a.Key).ToArray());
      _fieldBindings = definition.MapBindingFieldPairs;

      // Any other layer type leaves elements null, which makes the constructor throw below.
      var elements = (definition as MapPolygonLayer != null) ? ((MapPolygonLayer)definition).MapPolygons.Cast<MapSpatialElement>()
                   : (definition as MapLineLayer    != null) ? ((MapLineLayer)   definition).MapLines   .Cast<MapSpatialElement>()
                   : (definition as MapPointLayer   != null) ? ((MapPointLayer)  definition).MapPoints  .Cast<MapSpatialElement>()
                   : null;

      if (elements == null)
        throw new InvalidOperationException("Unknown layer type: " + definition.GetType().Name);

      // Built once, on first use, from the binding expressions; every element's scope lookup
      // shares it.
      _analyticalData = new Lazy<DataScopeLookup>(() => new DataScopeLookup(layerScope, _fieldBindings.Select(a => a.BindingExpression)));

      // attach template to data

      var evaluator = layerScope;
      // Parsing and filtering run before the scope lookup, so no lookup is done for elements whose
      // shape could not be decoded.
      _elements = new Lazy<IItemCollection<SpatialData>>(() =>
        elements
          .Select(a => new 
          { 
            el = a,
            shape = Parse(a.VectorData)
          })
          .Where(a2 => a2.shape != null)
          .Select(a => new 
          {
            el = a.el,
            shape = a.shape,
            scope = LookupElementScope(a.el, evaluator)
          })
          .Select(a => InsertTemplate(new TemplatedSpatialData(a.shape, new TokenAwareEvaluator(a.scope, GetTokens, tkn => LookupFieldValue(a.el, tkn)), a.scope != null), a.el))
          .ToItemCollection()
        );
    }

    private static GeoShape Parse(string value)
    {
      if (String.IsNullOrEmpty(value))
        return null;

      try
      {
        // Any decoding exception is swallowed and gives null, so a malformed element is silently
        // left out of Data.
        return WkCoder.FromBase64String(value);
      }
      catch (Exception)
      { }

      return null;
    }

    /// <summary>
    /// Each flag is an expression evaluated in the element's own scope. Points and lines can set
    /// only Template, while polygons can set both Template and MarkerTemplate. Unless a flag
    /// evaluates true, the template stays unset.
    /// </summary>
    private static SpatialData InsertTemplate(TemplatedSpatialData data, MapSpatialElement el)
    {
      var point = el as MapPoint;
      if (point != null && data.Scope.Evaluate<bool>(point.UseCustomPointTemplate))
      {
        data.Template = point.MapPointTemplate;
      }

      var line = el as MapLine;
      if (line != null && data.Scope.Evaluate<bool>(line.UseCustomLineTemplate))
      {
        data.Template = line.MapLineTemplate;
      }

      var polygon = el as MapPolygon;
      if (polygon != null)
      {
        if (data.Scope.Evaluate<bool>(polygon.UseCustomPolygonTemplate))
        {
          data.Template = polygon.MapPolygonTemplate;
        }

        if (data.Scope.Evaluate<bool>(polygon.UseCustomCenterPointTemplate))
        {
          data.MarkerTemplate = polygon.MapCenterPointTemplate;
        }
      }

      return data;
    }

    #region ISpatialDataProvider Members

    /// <summary>
    /// Data/geometry retrieved by the <c>SpatialDataProvider</c>.
    /// </summary>
    public IEnumerable<SpatialData> Data
    {
      get { return _elements.Value; }
    }

    private IExpressionEvaluatorService LookupElementScope(MapSpatialElement el, IExpressionEvaluatorService evaluator)
    {
      if (evaluator == null)
        return null;

      // The key follows the order of _fieldBindings: each FieldName expression yields a name,
      // whose element value is converted by its definition. For example, bindings on State and
      // Year with fields State="WA" and Year="2020" (Integer) give the key ("WA", 2020). A missing
      // field adds null.
      var data = new ScopeKey(
          _fieldBindings.Select(by => LookupFieldValue(el, evaluator.Evaluate<string>(by.FieldName))).ToArray()
        );

      return _analyticalData.Value.Lookup(data);
    }

    private string[] GetTokens()
    {
      // The defined field names, in definition order, computed once and reused by every element's
      // evaluator.
      return _fieldNames.Value;
    }

    #endregion

    /// <summary>
    /// Field names are matched case-insensitively. The type lookup prefers the element's own
    /// spelling and otherwise matches case-insensitively; a field without a definition yields null.
    /// </summary>
    private object LookupFieldValue(MapSpatialElement el, string fieldName)
    {
      // Only the first field whose name matches, ignoring case, is used.
      var field = (from mapField in el.MapFields
                   where String.Compare(mapField.Name, fieldName, StringComparison.OrdinalIgnoreCase) == 0
                   select mapField).FirstOrDefault();

      if (field == null || field.Value == null)
        return null;

      // An exact-case definition is tried first. Otherwise a case-insensitive match is used, so a
      // field "pop" still finds the definition "Pop".
      if (!_fieldDefinitions.TryGetValue(field.Name, out var dataType))
      {
        var match = _fieldDefinitions.FirstOrDefault(a => String.Compare(a.Key, field.Name, StringComparison.OrdinalIgnoreCase) == 0);
        if (match.Key == null)
          return null;
        dataType = match.Value;
      }

      return ChangeType(field.Value, dataType);
    }

    private static object ChangeType(string value, MapDataType type)
    {
      try
      {
        // Parsing uses the invariant culture. Input that won't parse or won't fit gives null:
        // "abc" or "3000000000" as Integer (Int32) both end in null.
        return Convert.ChangeType(value, ToTypeCode(type), CultureInfo.InvariantCulture);
      }
      catch (Exception)
      {
        return null;
      }
    }

    private static TypeCode ToTypeCode(MapDataType type)
    {
      switch (type)
      {
        case MapDataType.String:   return TypeCode.String;
        case MapDataType.Boolean:  return TypeCode.Boolean;
        case MapDataType.DateTime: return TypeCode.DateTime;
        case MapDataType.Integer:  return TypeCode.Int32;
        case MapDataType.Float:    return TypeCode.Single;
        case MapDataType.Decimal:  return TypeCode.Decimal;
        default:
          // This throw happens inside ChangeType's try, so an unmapped MapDataType becomes a null
          // value rather than an error.
          throw new ArgumentOutOfRangeException("type");
      }
    }
  }
}
