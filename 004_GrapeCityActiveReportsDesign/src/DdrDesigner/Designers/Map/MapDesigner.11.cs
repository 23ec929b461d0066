/*
 * Imports geometry and attribute records from ESRI files into a map report item, and routes map
 * layer commands from the designer's action list. EmbedFromEsriFile has the user pick a file,
 * reads its records inside a site invocation, and passes them to every vector layer through
 * InitializeLayer. InitializeLayer picks the spatial collection that matches the layer's kind and
 * hands it to FillLayer. FillLayer and both CreateLayer overloads sort records with
 * ResolveSpatialType, build model elements with CreateSpatialElement, and derive field definitions
 * from the record's attribute columns through GetMapDataType. MapActionList builds the sorted
 * action items and sends delete, add, embed and center-point commands back to the owning designer.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    using ActiveReports.Design;
    using Actions;
    using ComponentUpdate;
    using Extensibility.Rendering.Components.Map.GeoData;
    using Rendering.Components.Map.Data;
    using Rendering.Components.Map.Data.Dbf;
    using Rendering.Components.Map.Data.ESRI;
    using Rdl.Tools;
    using Rendering.Components.Map.Data.WellKnown;
    using Rendering.Components.Map.Projections;
    using Reporting.Map.Models;
    using Services;
    using Services.UI;
    using Services.UI.DesignerActionUI;
    using Services.UI.PropertyGridUI;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Linq;
    using PageReportModel;
    using Resources;
    using Rendering.Components.Map.Data.Sources;
    using Tools;
    using Tools.ComponentUpdate;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using SpatialElement = PageReportModel.MapSpatialElement;
    using GrapeCity.ActiveReports.Rendering.Components.Map.Data.OSDataSets;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.Enumerators;
    using System.Windows.Forms;

    [System.ComponentModel.ToolboxItem(false)]
    public sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IWizardProvider
    {
        private bool EmbedFromEsriFile()
        {
            bool hasError;
            using (var ofd = new OpenFileDialog {Filter = MapWizard.EsriFilesFilter})
            {
                using (var esriValidation = new Esri.EsriQualityControl())
                {
                    // Cancelling the dialog returns false before any record is read, so the layers
                    // stay unchanged.
                    if (ofd.ShowDialog(null, esriValidation) != DialogResult.OK)
                        return false;

                    // The previous cursor is saved here so the finally block restores it even when
                    // reading or filling a layer throws.
                    var cur = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    hasError = false;

                    try
                    {
                        var fileName = ofd.FileName;
                        // The float casts keep the quotient fractional: a Value of 3 with a
                        // MaxValue of 4 gives 0.75 rather than a truncated 0. This ratio is passed
                        // on to ToEsriRecords.
                        var ratio = (float) esriValidation.Value / (float) esriValidation.MaxValue;

                        ReportItem.Site.Invoke(() =>
                        {
                            var (results, _) = Esri.EsriQualityControl.ReadResults(fileName);
                       
                            // A zero ratio ends the callback after the results are read but before
                            // any layer is touched.
                            if (ratio == 0)
                                return;
                                                    
                            // Each record is converted with the file name plus an underscore as a
                            // prefix, and null conversions are dropped. ToArray materialises the
                            // sequence once, so every layer in the loop below reuses the same
                            // records.
                            var records = results.ToEsriRecords(ratio, $"{System.IO.Path.GetFileName(fileName)}_")
                                .Where(r => r != null)
                                .ToArray();

                            // Every vector layer is offered the same records, and FillLayer keeps
                            // only the shapes matching that layer's kind. Non-vector layers, such
                            // as tile layers, are skipped.
                            for (int i = 0; i < Layers.Count; i++)
                            {
                                if (Layers[i] is VectorLayerDesigner v)
                                    InitializeLayer(v, records);
                            }
                        });
                    }
                    finally
                    {
                        Cursor.Current = cur;
                    }

                    return !hasError;
                }
            }
        }

        /// <summary>
        /// Dispatches on the concrete designer type, checking polygon, then line, then point, and
        /// casts SpatialData to the matching spatial-data designer. Any other vector layer designer
        /// raises NotSupportedException.
        /// </summary>
        internal static void InitializeLayer(VectorLayerDesigner layer, IEnumerable<EsriRecord> records)
        {
            if(layer is PolygonLayerDesigner)
                FillLayer(layer, ((VectorLayerDesigner.PolygonLayerSpatialDataDesigner) layer.SpatialData).Polygons, records, SpatialType.Polygon);
            else if (layer is LineLayerDesigner)
                FillLayer(layer, ((VectorLayerDesigner.LineLayerSpatialDataDesigner) layer.SpatialData).Lines, records, SpatialType.Line);
            else if (layer is PointLayerDesigner)
                FillLayer(layer, ((VectorLayerDesigner.PointLayerSpatialDataDesigner)layer.SpatialData).Points, records, SpatialType.Point);
            else
                throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces the layer's field definitions and spatial elements with the records whose shape
        /// kind equals type. Null records, or no record of that kind, return early and leave the
        /// existing definitions and elements in place.
        /// </summary>
        private static void FillLayer<T, TD>(VectorLayerDesigner layer, DesignCollection<T, TD> collection, IEnumerable<EsriRecord> records, SpatialType type)
            where T : SpatialElement
            where TD : class, IItemDesigner<T>
        {
            var spatialType = type;
            if(records is null)
                return;
            
            // Each element is paired with its source record so that the field definitions can be
            // taken from the record rather than the element.
            var elements = records.Where(r => ResolveSpatialType(r) == spatialType).Select(g => (record: g, element: CreateSpatialElement(g)))
                .ToArray();
            
            if(elements.Length == 0)
                return;
            
            // Only the first matching record's columns define the layer's fields. With polygons
            // from a file whose first polygon has columns A and B, the layer gets exactly A and B.
            layer.FieldDefinitions.ReplaceAllWithNotify(GetFieldDefinitions(elements[0].record));
            // The cast to T relies on the filter above, because CreateSpatialElement builds the
            // element class that matches the same resolved kind.
            collection.ReplaceAllWithNotify(elements.Select(h => (T) h.element));
        }

        /// <summary>
        /// Builds a new layer whose kind is fixed by the first record. Later records of any other
        /// kind are skipped. For polygon, point, polygon, the result is a polygon layer holding two
        /// polygons. An empty sequence returns null. A first record of unknown kind throws from the
        /// overload below.
        /// </summary>
        private static MapLayer CreateLayer(IEnumerable<EsriRecord> records)
        {
            var resType = SpatialType.Unknown;
            MapLayer result = null;

            foreach (var record in records)
            {
                var type = ResolveSpatialType(record);

                if (result is null)
                {
                    resType = type;
                    result = CreateLayer(record, type);
                }

                // The kind check runs after creation, so the first record is also added as an
                // element of the layer it created.
                if (type == resType)
                {
                    var element = CreateSpatialElement(record);
                    switch (resType)
                    {
                        case SpatialType.Polygon:
                            ((MapPolygonLayer) result).MapPolygons.Add((MapPolygon) element);
                            break;
                        case SpatialType.Line:
                            ((MapLineLayer) result).MapLines.Add((MapLine) element);
                            break;
                        case SpatialType.Point:
                            ((MapPointLayer) result).MapPoints.Add((MapPoint) element);
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an empty layer with a fixed name for the given kind and copies the record's
        /// field definitions into it. Unknown kinds fall through the switch and throw.
        /// </summary>
        private static MapLayer CreateLayer(EsriRecord record, SpatialType type)
        {
            switch (type)
            {
                case SpatialType.Polygon:
                {
                    var layer = new MapPolygonLayer {Name = "PolygonLayer1"};

                    layer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));

                    return layer;
                }
                case SpatialType.Line:
                {
                    var layer = new MapLineLayer {Name = "LineLayer1"};

                    layer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));

                    return layer;
                }
                case SpatialType.Point:
                {
                    var layer = new MapPointLayer {Name = "PointLayer1"};

                    layer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));

                    return layer;
                }
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Records without attribute data yield no fields. The Select is deferred and runs when the
        /// caller enumerates it, for example in AddRange or ReplaceAllWithNotify.
        /// </summary>
        private static IEnumerable<MapFieldDefinition> GetFieldDefinitions(EsriRecord record)
        {
            if (record.Data == null)
                return Enumerable.Empty<MapFieldDefinition>();

            return record.Data.Fields.Select(f => new MapFieldDefinition {Name = f.Name, DataType = GetMapDataType(f.Type)});
        }
        

        /// <summary>
        /// Single and multi geometries resolve to the same kind, so a multipoint feeds a point
        /// layer. Any other shape yields Unknown, which FillLayer filters out and
        /// CreateSpatialElement rejects.
        /// </summary>
        private static SpatialType ResolveSpatialType(EsriRecord r)
        {
            switch (r.Shape)
            {
                case GeoPoint _:
                case GeoMultiPoint _:
                    return SpatialType.Point;

                case GeoCurve _:
                case GeoMultiLineString _:
                    return SpatialType.Line;

                case GeoSurface _:
                case GeoMultiPolygon _:
                    return SpatialType.Polygon;

                default:
                    return SpatialType.Unknown;
            }
        }

        /// <summary>
        /// Creates the model element for the record's kind and stores the shape encoded by WkCoder
        /// as a Base64 string in VectorData.
        /// </summary>
        private static SpatialElement CreateSpatialElement(EsriRecord r)
        {
            SpatialElement el;
            switch (ResolveSpatialType(r))
            {
                case SpatialType.Point:
                    el = new MapPoint();
                    break;
                case SpatialType.Line:
                    el = new MapLine();
                    break;
                case SpatialType.Polygon:
                    el = new MapPolygon();
                    break;
                default: throw new NotSupportedException();
            }

            el.VectorData = WkCoder.ToBase64String(r.Shape);

            // Each attribute becomes a MapField whose value is read by ordinal as an
            // invariant-culture string, so values do not depend on the designer's locale.
            if (r.Data != null)
                el.MapFields.AddRange(r.Data.Fields.Select(f => new MapField {Name = f.Name, Value = r.Data.GetInvariantString(f.Ordinal)}));

            return el;
        }

        /// <summary>
        /// Maps DBF column types to map data types. Float and Double both become Float, Numeric
        /// becomes Decimal, and any type not listed falls back to String.
        /// </summary>
        private static MapDataType GetMapDataType(DbfType source)
        {
            switch (source)
            {
                case DbfType.Character:
                    return MapDataType.String;

                case DbfType.Integer:
                    return MapDataType.Integer;

                case DbfType.Float:
                case DbfType.Double:
                    return MapDataType.Float;

                case DbfType.Numeric:
                    return MapDataType.Decimal;

                case DbfType.Logical:
                    return MapDataType.Boolean;

                case DbfType.Date:
                    return MapDataType.DateTime;

                default:
                    return MapDataType.String;
            }
        }

        /// <summary>
        /// Builds a new instance of the property's type by passing value to its constructor, then
        /// assigns it through the descriptor. A result that implements IComponentInternal then gets
        /// an ItemSite linking it to _designer and to this property.
        /// </summary>
        private void UpdateProperty<T>(System.ComponentModel.PropertyDescriptor pd, T value)
        {
            var newValue = Activator.CreateInstance(pd.PropertyType, value);
            pd.SetValue(null, newValue);
            if (newValue is IComponentInternal internalItem)
                internalItem.Site = new ItemSite(_designer, newValue as System.ComponentModel.IComponent, pd);
        }

        /// <summary>
        /// The "G" format gives the member name, a comma-separated list for a combination of flags,
        /// or the number when no name matches.
        /// </summary>
        private static string ConvertEnum<T>(T value)
        {
            return Enum.Format(typeof(T), value, "G");
        }

        internal sealed partial class MapActionList : DesignerActionList
        {
            /// <summary>
            /// The constructor throws ArgumentException when the designer has no report item,
            /// because the action items below bind properties to that item.
            /// </summary>
            public MapActionList(MapDesigner designer)
                : base(designer.Component)
            {
                this.designer = designer;
                this.map = designer.ReportItem;
                if (this.map == null)
                    throw new ArgumentException("designer");
            }

            /// <summary>
            ///     Returns the collection of <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem" />
            ///     objects.
            /// </summary>
            /// <returns>
            ///     The collection of <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem" />
            ///     objects contained in the list.
            /// </returns>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // Properties declared on MapDesigner itself are bound to the designer, and all
                // other designer properties are bound to the map report item.
                var assemblyType = typeof(MapDesigner);
                var coll = new DesignerActionItemCollection
                {
                    new DesignerActionHeaderItem("Appearance"),
                    new DesignerActionHeaderItem("Data")
                };

                foreach (System.ComponentModel.PropertyDescriptor property in designer.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(property, typeof(GrapeCity.ActiveReports.PageReportModel.Map)))
                        coll.Add(new DesignerActionPropertyItem(property, property.ComponentType == assemblyType ? (System.ComponentModel.IComponent)designer : designer.ReportItem));
                }
                foreach (var item in designer.GetGeneralActionList(this))
                    coll.Add(item);

                InferCommandItems(this, coll);

                return coll;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 773,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnDeleteMapLayer(ICollection param, out ICollection results)
            {
                results = null;

                // The delete runs between StartComponentUpdate and EndComponentUpdate, and the
                // finally block ends the update even when the delete throws.
                designer.StartComponentUpdate();
                try
                {
                    // An explicit parameter is read as an object array and its first element is
                    // used; otherwise the current selection is used. A target that is not a layer
                    // designer deletes nothing and still reports NoError.
                    if(((param != null ? ((object[]) param)[0] : designer.SelectedItem) is LayerDesigner layer))
                        designer.DeleteMapLayer(layer);

                    return CommandStatus.NoError;
                }
                finally
                {
                    designer.EndComponentUpdate();
                }
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 768,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddTileLayer(ICollection param,
                out ICollection results)
            {
                results = null;

                // Each add command only chooses the model layer type; AddLayer does the work and
                // supplies the returned status.
                return AddLayer<MapTileLayer>();
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 769,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddPointLayer(ICollection param,
                out ICollection results)
            {
                results = null;

                return AddLayer<MapPointLayer>();
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 770,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddPolygonLayer(ICollection param,
                out ICollection results)
            {
                results = null;

                return AddLayer<MapPolygonLayer>();
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 771,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddLineLayer(ICollection param,
                out ICollection results)
            {
                results = null;

                return AddLayer<MapLineLayer>();
            }
            
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 774,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnEmbedSpatialData(ICollection param,
                out ICollection results)
            {
                results = null;

               return CommandStatus.NoError;
            }
            
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 785,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnEmbedAllSpatialData(ICollection param,
                out ICollection results)
            {
               results = null;

               // All embeds every spatial element, while the OnlyVisible command below passes
               // OnlyVisible instead.
               return EmbedSpatialData(param, VectorLayerDesigner.SpatialDataVisibility.All);
            }
            
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 786,
                "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnEmbedVisibleSpatialData(ICollection param,
                out ICollection results)
            {
                results = null;

                return EmbedSpatialData(param, VectorLayerDesigner.SpatialDataVisibility.OnlyVisible);
            }
            
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29",
                777, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnShowCenterPoints(ICollection param, out ICollection results)
            {
                // The direct cast throws InvalidCastException when the selection is not a polygon
                // layer designer.
                var polygonLayerDesigner = (PolygonLayerDesigner)designer.SelectedItem;

                var visibleExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("true");
                var invisibleExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("false");

                // When AreCenterPointsShown returns true, the template's Hidden property is set to
                // the "true" expression; otherwise it is set to "false".
                var centerPointVisible = AreCenterPointsShown(polygonLayerDesigner) ? visibleExpression : invisibleExpression;

                polygonLayerDesigner.CenterPointTemplate.HiddenProperty.SetValue(polygonLayerDesigner.CenterPointTemplate,
                    centerPointVisible);

                results = null;

                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29",
                784, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnCenterPointProperties(ICollection param, out ICollection results)
            {
                // Unlike OnShowCenterPoints, this command type-checks the selection, so any other
                // selected item shows nothing and still returns NoError.
                if (designer.SelectedItem is PolygonLayerDesigner polygonLayerDesigner)
                    ShowUI(polygonLayerDesigner.CenterPoint);

                results = null;

                return CommandStatus.NoError;
            }
        }
    }
}
