/*
 * Supplies the design-time behavior of a map report item. On initialization it makes sure the item
 * has a viewport with a custom view, wraps the item in a DesignerImpl whose property descriptors
 * become this designer's shadow properties, and subscribes to the layer, legend and title lists so
 * that any change repaints the cached DesignTimeMap and the behavior surface. Edits arrive through
 * component change notifications, the zoom and pan helpers, tile embedding and template
 * processing, and most of them write through the shared inner designer. Rendering goes to a
 * DesignTimeMap that is built on first use. Dispose undoes the subscriptions made in Initialize
 * before it disposes the inner designer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Core.Interface;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Components;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools.Image;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
    {
        /// <summary>
        /// Registers the culture-specific default map size for this designer type once per type; if
        /// no DesignerCultureService is registered, the null-conditional call skips the
        /// registration entirely.
        /// </summary>
        static MapDesigner()
        {
            var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            cultureService?.AddPreferableComponentSize(typeof(MapDesigner), new DesignSize(cultureService.MapDefaultWidth, cultureService.MapDefaultHeight));
        }

        protected internal override bool CanBeReportPart() => false;

        /// <summary>
        /// Handlers are removed before _designer is disposed because Layers reads through
        /// _designer; nulling it makes a second disposing call skip this block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _designer != null)
            {
                Layers.ListChanged -= OnLayersChanged;
                _designer.Legends.ListChanged -= OnLegendsChanged;
                _designer.Titles.ListChanged -= OnTitlesChanged;
                _designer.Dispose();
                _designer = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Order matters: base.Initialize must run first so Site and ReportItem are available, and
        /// InitializeProperties creates _designer, which the subscriptions at the end read through
        /// Layers, Legends and Titles. A missing viewport or view is created first so the item is
        /// complete before its properties are wrapped.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            AccessibleName = component.Site.Name;

            var reportItem = ReportItem;

            if (reportItem.MapViewport == null)
                reportItem.MapViewport = new MapViewport();
            if (reportItem.MapViewport.MapView == null)
                reportItem.MapViewport.MapView = new MapCustomView();

            InitializeProperties(reportItem);

            _mapUi = new MapUi(this);

            ActionLists.Add(new MapActionList(this));
            Layers.ListChanged += OnLayersChanged;
            _designer.Legends.ListChanged += OnLegendsChanged;
            _designer.Titles.ListChanged += OnTitlesChanged;
        }

        /// <summary>
        /// Yields null when the underlying report item is not a Map.
        /// </summary>
        internal Map ReportItem => base.ReportItem as Map;

        private IComponent SelectedItem { get => _mapUi.SelectedItem; set => _mapUi.SelectedItem = value; }

        private bool AdornerVisible => _mapUi.AdornerVisible;

        /// <summary>
        /// Stays null until Initialize has created _mapUi.
        /// </summary>
        public override Glyph ControlGlyph => _mapUi?.ControlGlyph;

        internal override bool IsTransparent => IsTransparentItem();

        internal override bool IsTransparentParent => IsParentsTransparent();

        /// <summary>
        /// Builds a four-step wizard (general, visibility, appearance, data output) whose pages are
        /// all attached to the same inner designer, so an edit made in one step is seen by the
        /// others.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            var wizardTitle = Resources.MapSmartPanel.MapSmartPanelTitle;
            var reportSite = ((Component)ReportItem).Site;  //to avoid GetService calls during wizard creation
            var group = new WizardGroup(null, null, reportSite);
            group.AddStep(new SmartPanel.MapPages.GeneralPage(reportSite, this).Attach(_designer, true), wizardTitle, Resources.MapSmartPanel.StepGeneral, Resources.MapSmartPanel.General_16);
            group.AddStep(new SmartPanel.MapPages.VisibilityPage(reportSite, this).Attach(_designer, true), wizardTitle, Resources.MapSmartPanel.StepVisibility, Resources.MapSmartPanel.Visibility_16);
            group.AddStep(new SmartPanel.MapPages.AppearancePage<DesignerImpl>(reportSite).Attach(_designer, true), wizardTitle, Resources.MapSmartPanel.StepAppearance, Resources.MapSmartPanel.Appearance_16);
            group.AddStep(new SmartPanel.MapPages.DataOutputPage(reportSite, this).Attach(_designer, true), wizardTitle, Resources.MapSmartPanel.StepDataOutput, Resources.MapSmartPanel.DataOutput_16);
            return group;
        }

        /// <summary>
        /// Returns false when no selection service is available, for example before the designer is
        /// sited.
        /// </summary>
        internal bool IsSelected()
        {
            if (SelectionService == null)
                return false;
            return SelectionService.GetComponentSelected(Component);
        }

        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            _designTimeMap?.Invalidate();
            base.OnScaleChanged(sender, e);
        }

        /// <summary>
        /// Only changes on components whose site name starts with the map's own name are handled
        /// here; every change, handled or not, still reaches the base class. Rendering objects are
        /// dropped before the invalidations so the repaint rebuilds them from the new state, and
        /// the view adorner refreshes only for zoom members.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e != null && e.Component != null)
            {
                var site = LookupSite(e.Component);
                if (site != null && site.Name.StartsWith(ReportItem.Name)) //to filter out changes occured on selector to avoid infinit loop
                {
                    DeleteRenderingObjects();

                    _designTimeMap?.Invalidate();
                    BehaviorService?.Invalidate();

                    InvalidateViewAdorner(e.Member);
                }
            }
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// The layer, legend and title handlers all do the same thing: they repaint and do no
        /// per-item work, so any list change of any kind costs one full redraw.
        /// </summary>
        private void OnLayersChanged(object sender, ListChangedEventArgs e)
        {
            _designTimeMap?.Invalidate();
            BehaviorService?.Invalidate();
        }

        private void OnLegendsChanged(object sender, ListChangedEventArgs e)
        {
            _designTimeMap?.Invalidate();
            BehaviorService?.Invalidate();
        }

        private void OnTitlesChanged(object sender, ListChangedEventArgs e)
        {
            _designTimeMap?.Invalidate();
            BehaviorService?.Invalidate();
        }

        /// <summary>
        /// IComponent is checked before IComponentInternal; any other object yields null, which
        /// OnComponentChanged treats as unrelated to the map.
        /// </summary>
        private static ISite LookupSite(object obj)
        {
            if (obj is IComponent)
                return ((IComponent)obj).Site;
            if (obj is IComponentInternal)
                return ((IComponentInternal)obj).Site;
            return null;
        }

        /// <summary>
        /// A null member, which is reported when the whole component changed, leaves the adorner
        /// alone; only the three zoom-related member names refresh it.
        /// </summary>
        private void InvalidateViewAdorner(MemberDescriptor member)
        {
            if (member == null)
                return;

            switch (member.Name)
            {
                case "MinimumZoom":
                case "MaximumZoom":
                case "Zoom":
                    _mapUi.InvalidateViewAdorner();
                    break;
            }
        }

        /// <summary>
        /// Invariant culture keeps the conversion of a textual result such as "1.5" independent of
        /// the current UI culture.
        /// </summary>
        private double EvalDouble(ExpressionInfo info)
        {
            return Convert.ToDouble(Evaluator.Evaluate(info), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats with invariant culture so that 1.5 becomes the expression text "1.5" on every
        /// machine, matching how EvalDouble reads it back.
        /// </summary>
        private static ExpressionInfo CreateExpression(double value)
        {
            return ExpressionInfo.Parse(value.ToString(System.Globalization.CultureInfo.InvariantCulture), ExpressionResultType.Double);
        }

        /// <summary>
        /// The argument becomes the new zoom itself, clamped into the constant minimum and maximum
        /// zoom; it is not added to the current zoom. With min 1 and max 20, a value of 25 stores
        /// 20 and 0.5 stores 1. If either bound is missing or is a non-constant expression, the
        /// zoom is left unchanged.
        /// </summary>
        internal void ChangeViewportZoom(double delta)
        {
            var view = _designer.Viewport.View;
            var viewport = _designer.Viewport;

            var minZoom = (ExpressionInfo)viewport.MinZoomProperty.GetValue(viewport);
            var maxZoom = (ExpressionInfo)viewport.MaxZoomProperty.GetValue(viewport);

            if (minZoom == null || maxZoom == null || !minZoom.IsConstant || !maxZoom.IsConstant)
                return;

            var minZoomValue = EvalDouble(minZoom);
            var maxZoomValue = EvalDouble(maxZoom);

            var zoom = delta < minZoomValue ? minZoomValue : delta > maxZoomValue ? maxZoomValue : delta;

            var expression = CreateExpression(zoom);
            view.ZoomProperty.SetValue(view, expression);
        }

        /// <summary>
        /// Pans only scalable views whose zoom and relevant center coordinate are constants. The
        /// step is 200 divided by the zoom, so a zoom of 4 moves by 50 and a zoom of 8 moves by 25.
        /// Right and Down add the step, other directions subtract it. Left and Right change
        /// CenterX, and every other direction changes CenterY.
        /// </summary>
        internal void ChangeViewportCenter(MoveDirection direction)
        {
            if (_designer.Viewport.View?.ViewType != Designers.Map.ViewType.Scalable)
                return;

            var view = _designer.Viewport.View;
            if (null == view)
                return;

            var zoom = (ExpressionInfo)view.ZoomProperty.GetValue(view);
            if (zoom == null || !zoom.IsConstant)
                return;

            var oZoom = EvalDouble(zoom);
            double step = 200 / oZoom;

            if (!(direction == MoveDirection.Right || direction == MoveDirection.Down))
                step *= -1;

            if (direction == MoveDirection.Left || direction == MoveDirection.Right)
            {
                var centerX = (ExpressionInfo)view.CenterXProperty.GetValue(view);
                if (centerX == null || !centerX.IsConstant)
                    return;

                var newCenterX = EvalDouble(centerX) + step;
                view.CenterXProperty.SetValue(view, CreateExpression(newCenterX));
            }
            else
            {
                var centerY = (ExpressionInfo)view.CenterYProperty.GetValue(view);
                if (centerY == null || !centerY.IsConstant)
                    return;

                var newCenterY = EvalDouble(centerY) + step;
                view.CenterYProperty.SetValue(view, CreateExpression(newCenterY));
            }
        }

        /// <summary>
        /// Instance of <see cref="DesignTimeMap"/>
        /// </summary>
        internal DesignTimeMap DesignTimeMap
        {
            // Built once on first access and reused afterwards. When the site offers no
            // ResourceLocator a DefaultResourceLocator is used, and the map service provider is
            // given the configuration manager and an image locator that resolves images against
            // the report taken from the site.
            get
            {
                if (_designTimeMap == null)
                {
                    var resourceLocator = Component.Site.GetService(typeof(ResourceLocator)) as ResourceLocator ??
                                            new DefaultResourceLocator();
                    var imageLocator = new MapImageLocator(resourceLocator, ReportsCore.Tools.ImageConverterService.InstanceExport,
                        DesignerHelper.GetReportFromServiceProvider(Component.Site));
                    var mapProvider =
                        new MapServiceProvider(Component.Site,
                            new Dictionary<Type, object>
                            {
                                {typeof(Configuration.IConfigurationManager), GlobalServices.Instance.EnsureConfigurationManager(null)},
                                {typeof(IMapImageLocator), imageLocator},
                            });

                    _designTimeMap = new DesignTimeMap(ReportItem, FontsFactory, MetricsProvider, resourceLocator, mapProvider);
                }

                return _designTimeMap;
            }
        }

        /// <summary>
        /// The first call also triggers construction of the DesignTimeMap.
        /// </summary>
        internal void Render(System.Drawing.Graphics graphics, System.Drawing.Rectangle location, float scaleFactor, System.Drawing.Brush brush, System.Drawing.Imaging.ImageAttributes imageAttributes)
        {
            DesignTimeMap.Render(graphics, FontsFactory, MetricsProvider, location, scaleFactor, brush, imageAttributes);
        }

        internal LayerCollection Layers => _designer.Layers;
        internal ColorScaleDesigner ColorScale => _designer.ColorScale;
        internal DistanceScaleDesigner DistanceScale => _designer.DistanceScale;

        internal PropertyDescriptor AntiAliasingProperty => _designer.AntiAliasingProperty;
        internal PropertyDescriptor TextAntiAliasingQualityProperty => _designer.TextAntiAliasingQualityProperty;

        /// <summary>
        /// Replaces the layer's stored tiles with the tiles the design-time map has currently
        /// loaded. When nothing is loaded it returns before the transaction, leaving the existing
        /// tiles untouched. EndTransaction runs in finally, so it is reached even when an add
        /// throws partway through.
        /// </summary>
        internal void EmbedTiles(TileLayerDesigner layer)
        {
            var tileLayer = ((MapTileLayer)layer.Component);

            //loaded tiles will be lost after an event changing transaction count 
            //(RollbackTransaction(RestoreSelectionTransaction) for example)
            var loadedTiles = DesignTimeMap.GetLoadedTiles(tileLayer).ToArray();
            if (loadedTiles.Length == 0)
                return;

            StartTransaction();
            try
            {
                layer.Tiles.Clear();
                foreach (var tile in loadedTiles)
                    layer.Tiles.AddWithNotify(new TileLayerDesigner.TileDesigner(tile));
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Enumerates a ToList copy because RemoveWithNotify changes the collection being removed
        /// from.
        /// </summary>
        internal void ResetEmbededTiles(TileLayerDesigner layer)
        {
            StartTransaction();
            try
            {
                foreach (var tile in layer.Tiles.ToList())
                    layer.Tiles.RemoveWithNotify(tile);
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Only layers with the Embedded source are refreshed. If the design-time map has no loaded
        /// tiles at that moment, the reset still clears the layer and EmbedTiles then adds nothing,
        /// so the layer ends up empty.
        /// </summary>
        internal void ReembedTiles(TileLayerDesigner layer)
        {
            if (layer.Source == TileLayerDesigner.TileLayerSource.Embedded)
            {
                ResetEmbededTiles(layer);
                EmbedTiles(layer);
            }
        }

        /// <summary>
        /// Each descriptor of the inner designer is stored under its name, so the properties the
        /// designer exposes come from DesignerImpl; if two descriptors share a name, the later one
        /// wins.
        /// </summary>
        private void InitializeProperties(Map reportItem)
        {
            _designer = new DesignerImpl(reportItem, this);
            foreach (var pi in _designer.GetProperties().OfType<PropertyDescriptor>())
                ShadowProperties[pi.Name] = pi;
        }

        /// <summary>
        /// Default items are added for every template before the switch. The method returns true
        /// for Empty and Embedded, returns the result of EmbedFromEsriFile for EsriFile, and
        /// returns false for any other value. The result is set inside the lambda and read after
        /// Invoke returns.
        /// </summary>
        internal bool ProcessTemplate(MapUi.MapTemplateType template)
        {
            bool result = false;

            SiteInvoker.Invoke(((Component)ReportItem).Site, () =>
            {
                EnsureDefaultItems(ReportItem);
                switch (template)
                {
                    case MapUi.MapTemplateType.Empty:
                        result = true;
                        break;
                    case MapUi.MapTemplateType.Embedded:
                        EmbedMap();
                        result = true;
                        break;

                    case MapUi.MapTemplateType.EsriFile:
                        result = EmbedFromEsriFile();
                        break;

                }
            });
            return result;
        }

        /// <summary>
        /// One style instance stylizes the map and each new sub-item. The title and legend are
        /// appended through notifying collections, while the viewport, color scale and distance
        /// scale objects are replaced through UpdateProperty. Because the appends happen on each
        /// call, processing a template again adds another title and another legend.
        /// </summary>
        private void EnsureDefaultItems(Map map)
        {
            var style = StyleFactory.Create();
            style.Stylize(map);

            _designer.Titles.AddWithNotify(new MapTitleDesigner(style.Stylize(new MapTitle()
            {
                Name = "Title",
                Text = "Map",
                DockOutsideViewport = "True",
                Position = ConvertEnum(MapDockableSubItem.MapPosition.TopCenter),
            })));

            _designer.Legends.AddWithNotify(new LegendDesigner(style.Stylize(new MapLegend()
            {
                Name = "Legend",
                DockOutsideViewport = "True",
                Position = ConvertEnum(MapDockableSubItem.MapPosition.RightTop),
                MapLegendTitle = new MapLegendTitle()
                {
                    Caption = "Legend",
                }
            })));

            UpdateProperty(_designer.ViewportProperty, style.Stylize(new MapViewport
            {
                MapCoordinateSystem = ConvertEnum(MapCoordinateSystem.Planar),
                MapProjection = ConvertEnum(MapProjection.Mercator)
            }));

            UpdateProperty(_designer.ColorScaleProperty, style.Stylize(new MapColorScale()
            {
                Position = ConvertEnum(MapDockableSubItem.MapPosition.LeftBottom),
                MapColorScaleTitle = new MapColorScaleTitle()
                {
                    Caption = "Color scale"
                }
            }));
            UpdateProperty(_designer.DistanceScaleProperty, style.Stylize(new MapDistanceScale()
            {
                Position = ConvertEnum(MapDockableSubItem.MapPosition.RightBottom),
            }));
        }

        /// <summary>
        /// The stream over the bundled map resource is disposed when the method returns, after
        /// deserialization has finished.
        /// </summary>
        internal static Map DeserializeEmbeddedMap(IServiceProvider validator)
        {
            using var ms = new System.IO.MemoryStream(Resources.MapWizard.EmbeddedMap);
            return DeserializeItem<Map>(validator, ms);
        }

        /// <summary>
        /// Each layer is named after its type without a leading "map" prefix (case-insensitive),
        /// plus a running counter kept per type. For example, types named MapPolygonLayer,
        /// MapPolygonLayer and MapPointLayer yield PolygonLayer1, PolygonLayer2 and PointLayer1.
        /// Default styles are applied, and then all layers are added in one notifying call.
        /// </summary>
        private void EmbedMap()
        {
            var map = DeserializeEmbeddedMap(((Component)ReportItem).Site);
            var maxIndices = new Dictionary<Type, int>();

            foreach (var layer in map.MapLayers)
            {
                var type = layer.GetType();
                if (!maxIndices.TryGetValue(type, out int index))
                    index = 0;

                maxIndices[type] = ++index;

                var baseName = type.Name.StartsWith("map", StringComparison.OrdinalIgnoreCase) ? type.Name.Substring(3) : type.Name;

                layer.Name = baseName + index;
                MapDesigner.DefaultStyles.Apply(layer);
            }

            SiteInvoker.Invoke(((Component)ReportItem).Site, () => { _designer.Layers.AddRangeWithNotify(map.MapLayers); });
        }

        /// <summary>
        /// Throws InvalidOperationException when the service provider has no serialization
        /// provider, and NotSupportedException when there is no serializer for T. The final cast
        /// throws if the deserialized object is not a T.
        /// </summary>
        private static T DeserializeItem<T>(IServiceProvider validator, System.IO.Stream stream)
        {
            if (!(validator.GetService(typeof(IComponentSerializationProvider)) is IComponentSerializationProvider provider))
                throw new InvalidOperationException("No required IComponentSerializationProvider service");

            if (!(provider.GetSerializer(typeof(T)) is IComponentSerializationService service))
                throw new NotSupportedException();

            var obj = service.Deserialize(stream);

            return (T)obj;
        }

        /// <summary>
        /// Starts the update scope exposed through IComponentUpdateProvider. It must be paired with
        /// EndComponentUpdate, which dereferences the field without a null check.
        /// </summary>
        private void StartComponentUpdate()
        {
            _componentUpdate = new ComponentUpdate(Component);
        }

        private void EndComponentUpdate()
        {
            _componentUpdate.Dispose();
            _componentUpdate = null;
        }

        /// <summary>
        /// Insertion and deletion of layers run through SiteInvoker with the map's site, so list
        /// notifications reach the handlers subscribed in Initialize.
        /// </summary>
        private void InsertMapLayer(LayerDesigner layer)
        {
            SiteInvoker.Invoke(((Component)ReportItem).Site, () =>
            {
                _designer.Layers.AddWithNotify(layer);
            });
        }

        private void DeleteMapLayer(LayerDesigner layer)
        {
            SiteInvoker.Invoke(((Component)ReportItem).Site, () =>
            {
                _designer.Layers.RemoveWithNotify(layer);
            });
        }

        /// <summary>
        /// Is null outside a StartComponentUpdate and EndComponentUpdate pair.
        /// </summary>
        ComponentUpdate IComponentUpdateProvider.ComponentUpdate => _componentUpdate;
    }
}
