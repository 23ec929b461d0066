/*
 * Part of the map report item's designer. It supplies the smart-tag action list, which has
 * commands to add, delete and center-point-toggle layers and to embed spatial data, and it turns
 * ESRI shape records into map layers and spatial elements. Each record's shape decides whether it
 * becomes a point, line or polygon. Its geometry is stored as Base64 WKB, and its DBF attributes
 * become map fields and field definitions. Embedding from a file runs an EmbedWorker through the
 * site invoker; an EmbedContext shared with the worker reports whether it failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Esri;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.Enterprise.Data.Expressions;
using IComponent = System.ComponentModel.IComponent;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
    internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
    {
        internal sealed partial class MapActionList : DesignerActionList
        {
            /// <summary>
            /// The action list is bound to the designer's component, and it also keeps the designer
            /// itself so commands can reach layer selection and update batching.
            /// </summary>
            public MapActionList(MapDesigner node) : base(node.Component)
            {
                designer = node;
                map = designer.ReportItem;
                // A designer with no report item cannot back any command, so construction fails at
                // once instead of on first use.
                if (map == null)
                    throw new ArgumentException("designer");
            }

            /// <summary>
            /// Builds the panel in a fixed order: the two section headers, then every shadow
            /// property flagged as a designer property of Map, then the general items, then the
            /// items inferred from this list's UICommand methods.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection a = new();
                a.Add(new ActionHeaderItem("Appearance"));
                a.Add(new ActionHeaderItem("Data"));
                foreach (PropertyDescriptor b in designer.ShadowProperties.PropertyDescriptors)
                {
                    // A property declared on MapDesigner itself is edited through the designer;
                    // any other matching property is edited on the underlying Map report item.
                    if (ReportComponentDesigner.IsDesignerProperty(b, typeof(GrapeCity.ActiveReports.PageReportModel.Map)))
                        a.Add(new PropertyActionItem(b, b.ComponentType == typeof(MapDesigner) ? (IComponent)designer : designer.ReportItem));
                }

                foreach (DesignerActionItem n in designer.GetGeneralActionList(this))
                {
                    a.Add(n);
                }

                InferCommandItems(this, a);
                return a;
            }

            /// <summary>
            /// All UICommand handlers share one command group and the same status callback; the
            /// number picks the command.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 773, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnDeleteMapLayer(ICollection args, out ICollection result)
            {
                result = null;
                // The deletion runs inside a component-update batch, and the finally block always
                // closes the batch even if DeleteMapLayer throws.
                designer.StartComponentUpdate();
                try
                {
                    // A caller may pass the layer as the first element of args, which must then be
                    // an object array; otherwise the selected item is used. If the target is not a
                    // LayerDesigner, nothing is deleted and NoError is still returned.
                    if ((args != null ? ((object[])args)[0] : designer.SelectedItem) is LayerDesigner a)
                    {
                        designer.DeleteMapLayer(a);
                    }

                    return CommandStatus.NoError;
                }
                finally
                {
                    designer.EndComponentUpdate();
                }
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 768, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddTileLayer(ICollection args, out ICollection result)
            {
                result = null;
                // Each add-layer command differs only in the layer type passed to AddLayer.
                return this.AddLayer<MapTileLayer>();
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 769, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddPointLayer(ICollection args, out ICollection result)
            {
                result = null;
                return this.AddLayer<MapPointLayer>();
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 770, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddPolygonLayer(ICollection args, out ICollection result)
            {
                result = null;
                return this.AddLayer<MapPolygonLayer>();
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 771, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnAddLineLayer(ICollection args, out ICollection result)
            {
                result = null;
                return this.AddLayer<MapLineLayer>();
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 774, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnEmbedSpatialData(ICollection args, out ICollection result)
            {
                result = null;
                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 785, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnEmbedAllSpatialData(ICollection args, out ICollection result)
            {
                result = null;
                // Both embed commands call the shared EmbedSpatialData helper and differ only in
                // the visibility filter: All or OnlyVisible.
                return EmbedSpatialData(args, VectorLayerDesigner.SpatialDataVisibility.All);
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 786, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnEmbedVisibleSpatialData(ICollection args, out ICollection result)
            {
                result = null;
                return EmbedSpatialData(args, VectorLayerDesigner.SpatialDataVisibility.OnlyVisible);
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 777, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnShowCenterPoints(ICollection args, out ICollection result)
            {
                // The cast has no type check, so this command expects the selection to be a
                // polygon layer; any other selection throws InvalidCastException.
                PolygonLayerDesigner a = (PolygonLayerDesigner)designer.SelectedItem;
                ExpressionInfo visibleExp = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("true");
                ExpressionInfo hiddenExp = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("false");
                // The expression is written to the Hidden property, so this acts as a toggle. If
                // center points are shown now, Hidden becomes "true" and they are hidden; if not,
                // Hidden becomes "false" and they are shown again.
                ExpressionInfo exp = AreCenterPointsShown(a) ? visibleExp : hiddenExp;
                a.CenterPointTemplate.HiddenProperty.SetValue(a.CenterPointTemplate, exp);
                result = null;
                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 784, "UpdateSelectedItemCommandStatus")]
            public CommandStatus OnCenterPointProperties(ICollection args, out ICollection result)
            {
                // Unlike the toggle above, this command checks the selection type and silently
                // does nothing for non-polygon layers.
                if (designer.SelectedItem is PolygonLayerDesigner polygonLayerDesigner)
                    ShowUI(polygonLayerDesigner.CenterPoint);

                result = null;
                return CommandStatus.NoError;
            }
        }

        public MapDesigner()
        {
        }

        /// <summary>
        /// Lets the user pick an ESRI file and a quality level, then loads it into the map. Returns
        /// false if the dialog is cancelled or if the worker reports an error.
        /// </summary>
        private bool EmbedFromEsriFile()
        {
            EmbedContext context = new EmbedContext();
            context.owner = this;
            OpenFileDialog a = new() { Filter = MapWizard.EsriFilesFilter };
            using (a)
            {
                // The quality control is passed to ShowDialog so the user sets the ratio in the
                // same dialog as the file choice.
                using (var esri = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Esri.EsriQualityControl())
                {
                    if (a.ShowDialog(null, esri) != DialogResult.OK)
                    {
                        return false;
                    }

                    Cursor b2 = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    // The flag is cleared before the worker runs, so the result reflects only this
                    // load.
                    context.hasError = false;
                    try
                    {
                        EmbedWorker worker = new EmbedWorker();
                        worker.context = context;
                        worker.fileName = a.FileName;
                        // The quality is a fraction of the control's range; for example Value 25
                        // with MaxValue 100 gives a ratio of 0.25.
                        worker.ratio = Convert.ToSingle(esri.Value) / Convert.ToSingle(esri.MaxValue);
                        // The load runs through SiteInvoker on the report item's site rather than
                        // as a direct call. The finally block restores the previous cursor even if
                        // it throws.
                        SiteInvoker.Invoke(ReportItem.Site, new Action(worker.LoadEsriLayer));
                    }
                    finally
                    {
                        Cursor.Current = b2;
                    }

                    return !context.hasError;
                }
            }
        }

        /// <summary>
        /// Fills an existing layer designer from records, choosing the collection by the layer's
        /// kind. Any other layer kind throws NotSupportedException.
        /// </summary>
        internal static void InitializeLayer(VectorLayerDesigner layer, IEnumerable<EsriRecord> records)
        {
            if (layer is PolygonLayerDesigner)
            {
                FillLayer(layer, ((VectorLayerDesigner.PolygonLayerSpatialDataDesigner)layer.SpatialData).Polygons, records, SpatialType.Polygon);
                return;
            }

            if (layer is LineLayerDesigner)
            {
                FillLayer(layer, ((VectorLayerDesigner.LineLayerSpatialDataDesigner)layer.SpatialData).Lines, records, SpatialType.Line);
                return;
            }

            if (layer is PointLayerDesigner)
            {
                FillLayer(layer, ((VectorLayerDesigner.PointLayerSpatialDataDesigner)layer.SpatialData).Points, records, SpatialType.Point);
                return;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces the layer's field definitions and elements with the records whose shape matches
        /// the layer's type. Records of other types are dropped. If no record matches, or records
        /// is null, the layer is left untouched rather than cleared.
        /// </summary>
        private static void FillLayer<T, TD>(VectorLayerDesigner a, DesignCollection<T, TD> b, IEnumerable<EsriRecord> c, SpatialType d) where T : MapSpatialElement where TD : class, IItemDesigner<T>
        {
            SpatialType type = d;
            if (c == null)
                return;

            var array = (from e in c
                         where ResolveSpatialType(e) == type
                         select new
                         {
                             record = e,
                             element = CreateSpatialElement(e)
                         }).ToArray();
            if (array.Length == 0)
                return;

            // Field definitions come only from the first matching record, so all records are
            // assumed to share that record's attribute schema.
            a.FieldDefinitions.ReplaceAllWithNotify(GetFieldDefinitions(array[0].record));
            // The double cast is needed because the element is typed as MapSpatialElement; the
            // compiler cannot convert that straight to the generic T.
            b.ReplaceAllWithNotify(array.Select(h => (T)(object)h.element));
        }

        /// <summary>
        /// Builds a new layer whose type is fixed by the first record, then adds only the records
        /// of that same type. For example, for the shapes point, polygon, point, you get a point
        /// layer with two points. Empty input returns null. A first record of unknown type throws
        /// NotSupportedException from the overload below.
        /// </summary>
        private static MapLayer CreateLayer(IEnumerable<EsriRecord> a)
        {
            var type = SpatialType.Unknown;
            MapLayer b = null;
            foreach (EsriRecord g in a)
            {
                var f = ResolveSpatialType(g);
                if (b == null)
                {
                    type = f;
                    b = CreateLayer(g, f);
                }

                if (f == type)
                {
                    MapSpatialElement mapSpatialElement = CreateSpatialElement(g);
                    switch (type)
                    {
                        case SpatialType.Polygon:
                            ((MapPolygonLayer)b).MapPolygons.Add((MapPolygon)mapSpatialElement);
                            break;
                        case SpatialType.Line:
                            ((MapLineLayer)b).MapLines.Add((MapLine)mapSpatialElement);
                            break;
                        case SpatialType.Point:
                            ((MapPointLayer)b).MapPoints.Add((MapPoint)mapSpatialElement);
                            break;
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Creates an empty layer of the given type with a fixed default name, and takes its field
        /// definitions from the given record.
        /// </summary>
        private static MapLayer CreateLayer(EsriRecord a, SpatialType b)
        {
            switch (b)
            {
                case SpatialType.Polygon:
                    MapPolygonLayer mapPolygonLayer = new() { Name = "PolygonLayer1" };
                    mapPolygonLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(a));
                    return mapPolygonLayer;
                case SpatialType.Line:
                    MapLineLayer mapLineLayer = new() { Name = "LineLayer1" };
                    mapLineLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(a));
                    return mapLineLayer;
                case SpatialType.Point:
                    MapPointLayer mapLLayer = new() { Name = "PointLayer1" };
                    mapLLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(a));
                    return mapLLayer;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A record without attribute data gives no field definitions, not an error.
        /// </summary>
        private static IEnumerable<MapFieldDefinition> GetFieldDefinitions(EsriRecord a)
        {
            if (a.Data == null)
                return Enumerable.Empty<MapFieldDefinition>();

            return from b in a.Data.Fields
                   select new MapFieldDefinition
                   {
                       Name = b.Name,
                       DataType = GetMapDataType(b.Type)
                   };
        }

        /// <summary>
        /// The checks run point, line, polygon in that order. A multi-geometry counts as its single
        /// kind, and any other shape is Unknown.
        /// </summary>
        private static SpatialType ResolveSpatialType(EsriRecord a)
        {
            var d = a.Shape;
            if (d is GeoPoint || d is GeoMultiPoint)
                return SpatialType.Point;

            if (d is GeoCurve || d is GeoMultiLineString)
                return SpatialType.Line;

            if (d is GeoSurface || d is GeoMultiPolygon)
                return SpatialType.Polygon;

            return SpatialType.Unknown;
        }

        /// <summary>
        /// Converts one record into a map element of the matching kind. Unknown shapes throw
        /// NotSupportedException, so callers filter or classify records first.
        /// </summary>
        private static MapSpatialElement CreateSpatialElement(EsriRecord a)
        {
            EsriRecord record = a;
            MapSpatialElement mapSpatialElement;
            switch (ResolveSpatialType(record))
            {
                case SpatialType.Point:
                    mapSpatialElement = new MapPoint();
                    break;
                case SpatialType.Line:
                    mapSpatialElement = new MapLine();
                    break;
                case SpatialType.Polygon:
                    mapSpatialElement = new MapPolygon();
                    break;
                default:
                    throw new NotSupportedException();
            }

            // The geometry is stored as Base64 text of its big-endian well-known binary form.
            mapSpatialElement.VectorData = WkCoder.ToBase64String(record.Shape, WkCoder.WkbByteOrder.BigEndian);
            if (record.Data != null)
            {
                // Each attribute becomes a map field whose value is rendered as an
                // invariant-culture string.
                mapSpatialElement.MapFields.AddRange(from b in record.Data.Fields
                                                     select new MapField
                                                     {
                                                         Name = b.Name,
                                                         Value = record.Data.GetInvariantString(b.Ordinal)
                                                     });
            }
            return mapSpatialElement;
        }

        /// <summary>
        /// Maps DBF column types to map data types. Float and Double both map to Float, Numeric
        /// maps to Decimal, and any other type falls back to String.
        /// </summary>
        private static MapDataType GetMapDataType(DbfType a)
        {
            switch (a)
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
        /// Builds a new value of the property's type by calling its constructor with the given
        /// argument, then writes it through the descriptor.
        /// </summary>
        private void UpdateProperty<T>(PropertyDescriptor a, T b)
        {
            var value = Activator.CreateInstance(a.PropertyType, new object[] { b });
            a.SetValue(null, value);
            IComponentInternal componentInternal = value as IComponentInternal;
            // If the new value is an internal component, it is given an ItemSite that links it to
            // the designer and to this property.
            if (componentInternal != null)
            {
                componentInternal.Site = new ItemSite((IComponent)_designer, value as IComponent, a);
            }
        }

        /// <summary>
        /// The "G" format yields the member name, or a comma-separated list of names for combined
        /// flags. A value with no matching name comes back as its number.
        /// </summary>
        private static string ConvertEnum<T>(T a)
        {
            return Enum.Format(typeof(T), a, "G");
        }
    }
}
