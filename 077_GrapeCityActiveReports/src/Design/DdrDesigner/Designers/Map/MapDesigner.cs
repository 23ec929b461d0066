/*
 * Provides the design-time behavior for a map report item. It wraps the map model in a
 * DesignerImpl that exposes the map's properties, its sub-designers and its layer, legend and
 * title collections, and it shadows those properties on the designer. A lazily built DesignTimeMap
 * draws the preview. Template commands and the commands in MapActionList call back into the
 * designer, which changes the model inside designer transactions; edits to the map or to its
 * collections invalidate the preview and the behavior service. Layers can come from a serialized
 * embedded map or from records decoded by EsriDataDecoder, which are sorted into point, line and
 * polygon elements. Initialize must run first, because it creates the DesignerImpl that Dispose,
 * the collection handlers and most commands rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Imaging;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DataBinding;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.DesignerSurface;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Components;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools.Image;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapPages;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Esri;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;

	/// <summary>
	/// Designer for the map report item that also acts as its own wizard source, component-update
	/// provider and designer surface; it holds the UI and preview helpers, while the editable model
	/// view lives in the nested DesignerImpl.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IDesignerSurface, IWizardProvider
	{
		/// <summary>
		/// Set only between StartComponentUpdate and EndComponentUpdate around a layer deletion and
		/// null otherwise; other code reads it through IComponentUpdateProvider.
		/// </summary>
		private ComponentUpdate _componentUpdate;
		/// <summary>
		/// Created in Initialize. The selected sub-item, the adorner visibility and the control
		/// glyph are all read through it, so those members need Initialize to have run; only
		/// ControlGlyph tolerates a null value.
		/// </summary>
		private MapUi _mapUi;
		/// <summary>
		/// Built on first use by the DesignTimeMap property, so the invalidation calls use the
		/// null-conditional operator for the time before any rendering.
		/// </summary>
		private DesignTimeMap _designTimeMap;
		/// <summary>
		/// Created by InitializeProperties during Initialize and set to null in Dispose; the
		/// layers, legends, titles, scales and viewport are all reached through it.
		/// </summary>
		private DesignerImpl _designer;

		/// <summary>
		/// Registers the preferred size for newly placed maps once per type, taking width and
		/// height from the culture service; if that service is absent, no size is registered.
		/// </summary>
		static MapDesigner()
		{
			var designerCultureService = GlobalServices.Instance.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService;
			if (designerCultureService != null)
				designerCultureService.AddPreferableComponentSize(typeof(MapDesigner), new DesignSize(designerCultureService.MapDefaultWidth, designerCultureService.MapDefaultHeight));
		}

		/// <summary>
		/// Has neither a setter nor an initializer, so it always reports false; together with
		/// CanBeReportPart this keeps the map out of report parts.
		/// </summary>
		protected internal override bool IsAllowedInsideReportPart { get; }

		protected internal override bool CanBeReportPart()
		{
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_designer != null)
				{
                    // The handlers are detached before the DesignerImpl is disposed, because
                    // Layers reads through _designer. The null check skips this block when
                    // Initialize never ran or an earlier Dispose already cleared the field.
                    Layers.ListChanged -= OnLayersChanged;
                    _designer.Legends.ListChanged -= OnLegendsChanged;
                    _designer.Titles.ListChanged -= OnTitlesChanged;
					_designer.Dispose();
					_designer = null;
				}
			}
			base.Dispose(disposing);
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;

			// The viewport and its view are created when missing, so the DesignerImpl built in
			// InitializeProperties wraps an existing view; DesignerImpl would itself create a
			// missing viewport but not a missing view.
			var map = ReportItem;
			if (map.MapViewport == null)
			{
				map.MapViewport = new MapViewport();
			}
			if (map.MapViewport.MapView == null)
			{
				map.MapViewport.MapView = new MapCustomView();
			}
			// Creates _designer and copies its descriptors into ShadowProperties; it must come
			// before the subscriptions below, which dereference _designer.
			InitializeProperties(map);
			_mapUi = new MapUi(this);
			// The action list reads ReportItem and ShadowProperties, and both are ready at this
			// point.
			ActionLists.Add(new MapActionList(this));

            // All three collection handlers only repaint; Dispose removes them again.
            Layers.ListChanged += OnLayersChanged;
            _designer.Legends.ListChanged += OnLegendsChanged;
            _designer.Titles.ListChanged += OnTitlesChanged;
		}

		/// <summary>
		/// Returns null when the base item is not a Map, and MapActionList throws in that case.
		/// </summary>
		internal Map ReportItem => base.ReportItem as Map;

		private IComponent SelectedItem
		{
			get { return _mapUi.SelectedItem; }
			set { _mapUi.SelectedItem = value; }
		}

		private bool AdornerVisible => _mapUi.AdornerVisible;

		/// <summary>
		/// Null before Initialize creates _mapUi.
		/// </summary>
		public override Glyph ControlGlyph => _mapUi?.ControlGlyph;

		internal override bool IsTransparent => IsTransparentItem();

		internal override bool IsTransparentParent => IsParentsTransparent();

		/// <summary>
		/// Builds a four-step wizard of general, visibility, appearance and data-output pages, all
		/// attached to the same DesignerImpl so that they edit one shared model.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			var wizardCaption = MapSmartPanel.MapSmartPanelTitle;
			var serviceProvider = ReportItem.Site;
			var wizard = new WizardGroup(null, null, serviceProvider);
			wizard.AddStep(new GeneralPage(serviceProvider, this).Attach(_designer, true), wizardCaption, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
			wizard.AddStep(new VisibilityPage(serviceProvider, this).Attach(_designer, true), wizardCaption, MapSmartPanel.StepVisibility, MapSmartPanel.Visibility_16);
			wizard.AddStep(new AppearancePage<DesignerImpl>(serviceProvider).Attach(_designer, true), wizardCaption, MapSmartPanel.StepAppearance, MapSmartPanel.Appearance_16);
			wizard.AddStep(new DataOutputPage(serviceProvider, this).Attach(_designer, true), wizardCaption, MapSmartPanel.StepDataOutput, MapSmartPanel.DataOutput_16);
			return wizard;
		}

		/// <summary>
		/// Reports false instead of throwing when no selection service is available.
		/// </summary>
		internal bool IsSelected()
		{
			if (SelectionService == null)
			{
				return false;
			}
			return SelectionService.GetComponentSelected(Component);
		}

        /// <summary>
        /// Drops the cached preview before the base handling, so the next paint renders at the new
        /// scale.
        /// </summary>
        protected override void OnScaleChanged(object sender, EventArgs e)
		{
			_designTimeMap?.Invalidate();
			base.OnScaleChanged(sender, e);
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null)
			{
				object component = e.Component;
				if (component != null)
				{
					ISite site = LookupSite(component);
                    // Only changes to components whose site name starts with the map's name, which
                    // includes the map itself, clear the cached rendering objects and repaint. The
                    // changed member is then checked for zoom-related properties.
                    if (site != null && site.Name.StartsWith(ReportItem.Name))
                    {
                        DeleteRenderingObjects();
                        _designTimeMap?.Invalidate();
                        BehaviorService?.Invalidate();
                        InvalidateViewAdorner(e.Member);
                    }
				}
			}
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Layer, legend and title list changes all trigger the same repaint of the preview and the
		/// behavior layer; unlike OnComponentChanged, they do not delete rendering objects.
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
        /// Finds the site of a changed object, whether it is a standard IComponent or an
        /// IComponentInternal model item; anything else gives null, which OnComponentChanged
        /// ignores.
        /// </summary>
        private static ISite LookupSite(object value)
		{
			var component = value as IComponent;
			if (component != null)
			{
				return component.Site;
			}
			var internal1 = value as IComponentInternal;
			return internal1?.Site;
		}

		/// <summary>
		/// Only the zoom limits and the zoom itself affect the view adorner. Other member changes,
		/// and changes without a member descriptor, leave the adorner as it is.
		/// </summary>
		private void InvalidateViewAdorner(MemberDescriptor descriptor)
		{
			if (descriptor == null)
			{
				return;
			}
			switch (descriptor.Name)
			{
				case "MinimumZoom":
				case "MaximumZoom":
				case "Zoom":
					_mapUi.InvalidateViewAdorner();
					break;
			}
		}

		/// <summary>
		/// Evaluates an expression and converts the result with the invariant culture, so a result
		/// such as "12.5" is read the same under any UI culture.
		/// </summary>
		private double EvalDouble(ExpressionInfo expression) => Convert.ToDouble(Evaluator.Evaluate(expression), CultureInfo.InvariantCulture);

		/// <summary>
		/// Formats with the invariant culture and marks the result as a float expression; for
		/// example 7.25 becomes the expression text "7.25" even where the UI culture uses a decimal
		/// comma.
		/// </summary>
		private static ExpressionInfo CreateExpression(double value)
		{
			return ExpressionInfo.Parse(value.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
		}

		/// <summary>
		/// Treats its argument as the requested zoom level, clamps it into the viewport's constant
		/// minimum and maximum, and writes the result to the view's Zoom property.
		/// </summary>
		internal void ChangeViewportZoom(double delta)
		{
			var view = _designer.Viewport.View;
			var viewport = _designer.Viewport;
			var min = (ExpressionInfo)viewport.MinZoomProperty.GetValue(viewport);
			var max = (ExpressionInfo)viewport.MaxZoomProperty.GetValue(viewport);

			// Limits that are missing or written as non-constant expressions cannot be evaluated
			// at design time, so the zoom is left unchanged.
			if (min == null
				|| max == null
				|| !min.IsConstant
				|| !max.IsConstant)
			{
				return;
			}

			var minVal = EvalDouble(min);
			var maxVal = EvalDouble(max);
			// Clamps into [minVal, maxVal]: with limits 50 and 1000, a request of 20 becomes 50,
			// 1500 becomes 1000 and 300 stays 300.
			var zoom = delta < minVal ? minVal : delta > maxVal ? maxVal : delta;
			var znew = CreateExpression(zoom);
			view.ZoomProperty.SetValue(view, znew);
		}

		/// <summary>
		/// Pans a center-point view by a step that shrinks as the zoom grows. Views of any other
		/// type, and a zoom or center written as a non-constant expression, are left unchanged.
		/// </summary>
		internal void ChangeViewportCenter(MoveDirection moveDirection)
		{
			if (_designer.Viewport.View?.ViewType != MapViewType.CenterPoint)
			{
				return;
			}

			var view = _designer.Viewport.View;
			if (view == null)
			{
				return;
			}

			var zoom = (ExpressionInfo)view.ZoomProperty.GetValue(view);
			if (zoom == null || !zoom.IsConstant)
			{
				return;
			}

			var z = EvalDouble(zoom);
			// The step is 200 divided by the zoom, so zoom 50 moves the center by 4 and zoom 400
			// by 0.5; any direction other than Right and Down negates it.
			var delta = 200 / z;
			if (moveDirection != MoveDirection.Right && moveDirection != MoveDirection.Down)
			{
				delta *= -1;
			}

			ExpressionInfo longitude, latitude;

			// Left and Right move CenterX. Up and Down fall through to the default branch and move
			// CenterY, so Down adds the positive step and Up subtracts it.
			switch (moveDirection)
			{
				case MoveDirection.Left:
				case MoveDirection.Right:

					longitude = (ExpressionInfo)view.CenterXProperty.GetValue(view);
					if (longitude == null || !longitude.IsConstant)
					{
						return;
					}

					var newLongitude = EvalDouble(longitude) + delta;
					view.CenterXProperty.SetValue(view, CreateExpression(newLongitude));
					
					break;			

				default:

					latitude = (ExpressionInfo)view.CenterYProperty.GetValue(view);
					if (latitude == null || !latitude.IsConstant)
					{
						return;
					}

					var newLatitude = EvalDouble(latitude) + delta;
					view.CenterYProperty.SetValue(view, CreateExpression(newLatitude));

					break;
			}
		}

		/// <summary>
		/// Created lazily on first access from the report item, fonts, metrics and a resource
		/// locator. Its service provider lays a configuration manager and a map image locator over
		/// the site's own services.
		/// </summary>
		internal DesignTimeMap DesignTimeMap
		{
			get
			{
				if (_designTimeMap == null)
				{
					// Falls back to DefaultResourceLocator when the site offers no
					// ResourceLocator, so building the preview does not depend on that service.
					ResourceLocator resLocator = Component.Site.GetService(typeof(ResourceLocator)) as ResourceLocator ?? new DefaultResourceLocator();
					var lc = new MapImageLocator(resLocator, ImageConverterService.InstanceExport, DesignerHelpers.GetReportFromServiceProvider(Component.Site));
					_designTimeMap = new DesignTimeMap(
						ReportItem,
						FontsFactory,
						MetricsProvider,
						resLocator,
						new MapServiceProvider(
							Component.Site, new Dictionary<Type, object>
							{
								{ typeof(GrapeCity.ActiveReports.Configuration.IConfigurationManager), GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null) },
								{ typeof(IMapImageLocator), lc },
						}));
				}
				return _designTimeMap;
			}
		}

		/// <summary>
		/// Reading DesignTimeMap here builds the preview on the first paint if it does not exist
		/// yet.
		/// </summary>
		internal void Render(Graphics g, Rectangle rc, float dpi, Brush emptyBrush, ImageAttributes attributes)
		{
			DesignTimeMap.Render(g, FontsFactory, MetricsProvider, rc, dpi, emptyBrush, attributes);
		}

		/// <summary>
		/// These forward to DesignerImpl, so they can be used only after Initialize and until
		/// Dispose.
		/// </summary>
		internal LayerCollection Layers => _designer.Layers;
		internal ColorScaleDesigner ColorScale => _designer.ColorScale;
		internal DistanceScaleDesigner DistanceScale => _designer.DistanceScale;

        internal PropertyDescriptor AntiAliasingProperty => _designer.AntiAliasingProperty;
        internal PropertyDescriptor TextAntiAliasingQualityProperty => _designer.TextAntiAliasingQualityProperty;

		/// <summary>
		/// Each DesignerImpl descriptor is shadowed by name, so the property grid and the action
		/// list show DesignerImpl's properties in place of the component's own; a later descriptor
		/// with the same name overwrites an earlier one.
		/// </summary>
		private void InitializeProperties(Map map)
		{
			_designer = new DesignerImpl(map, this);

			foreach (var descriptor in _designer.GetProperties().OfType<PropertyDescriptor>())
			{
				ShadowProperties[descriptor.Name] = descriptor;
			}
		}

		/// <summary>
		/// Applies a new-map template inside one designer transaction, so the default parts and the
		/// layers can be undone together. Empty and Embedded return true, EsriFile returns the
		/// import's result, and any other value returns false after the defaults have been added.
		/// </summary>
		internal bool ProcessTemplate(MapUi.MapTemplateType commandId)
		{
			var result = false;
			DesignerTransactionRunner.Invoke(ReportItem.Site, () =>
			{
				// Runs for every template, Empty included, so each new map receives the default
				// title, legend, viewport, color scale and distance scale.
				EnsureDefaultItems(ReportItem);
				switch (commandId)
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
		/// Every new object passes through the same DefaultStyle before it is attached. Stylize
		/// returns its argument, which lets the styling be nested inside the add and update calls.
		/// </summary>
		private void EnsureDefaultItems(Map map)
		{
			var styler = StyleFactory.Create();
			styler.Stylize(map);

			_designer.Titles.AddWithNotify(new MapTitleDesigner(styler.Stylize(new MapTitle
			{
				Name = "Title",
				Text = "Map",
				DockOutsideViewport = "True",
				Position = ConvertEnum(MapDockableSubItem.MapPosition.TopCenter),
			})));

			_designer.Legends.AddWithNotify(new LegendDesigner(styler.Stylize(new MapLegend()
			{
				Name = "Legend",
				DockOutsideViewport = "True",
				Position = ConvertEnum(MapDockableSubItem.MapPosition.RightTop),
				MapLegendTitle = new MapLegendTitle()
				{
					Caption = "Legend",
				},
			})));

			// The viewport, color scale and distance scale are replaced, not edited:
			// UpdateProperty wraps each styled model object in a new designer of the property's
			// type and assigns that designer through the descriptor.
			this.UpdateProperty(_designer.ViewportProperty, styler.Stylize(new MapViewport
			{
				MapCoordinateSystem = ConvertEnum(MapCoordinateSystem.Geographic),
				MapProjection = ConvertEnum(MapProjection.Mercator),
			}));

            this.UpdateProperty(_designer.ColorScaleProperty, styler.Stylize(new MapColorScale
            {
                Position = ConvertEnum(MapDockableSubItem.MapPosition.LeftBottom),
                MapColorScaleTitle = new MapColorScaleTitle
                {
                    Caption = "Color scale",
                },
            }));

            this.UpdateProperty(_designer.DistanceScaleProperty, styler.Stylize(new MapDistanceScale
            {
                Position = ConvertEnum(MapDockableSubItem.MapPosition.RightBottom),
            }));
		}

		/// <summary>
		/// Loads the bundled map and copies its layers into this map after giving each one a name
		/// and default styles.
		/// </summary>
		private void EmbedMap()
		{
			var map = DeserializeEmbeddedMap(ReportItem.Site);
			var items = new Dictionary<Type, int>();
			foreach (var templateLayer in map.MapLayers)
			{
				var type = templateLayer.GetType();
				int index;
				// Counts layers per concrete type, so the numbers in the names restart for each
				// layer type.
				if (!items.TryGetValue(type, out index))
				{
					index = 0;
				}
				items[type] = ++index;
				// Strips a leading "map" from the type name, so a second MapPolygonLayer becomes
				// "PolygonLayer2"; a type name without that prefix keeps its full name followed by
				// the count.
				templateLayer.Name = type.Name.StartsWith("map", StringComparison.OrdinalIgnoreCase)
					? type.Name.Substring(3) + index.ToString()
					: type.Name + index.ToString();
				DefaultStyles.Apply(templateLayer);
			}

			// The layers are added in a nested transaction; when called from ProcessTemplate it
			// runs inside the outer template transaction.
			DesignerTransactionRunner.Invoke(ReportItem.Site, new Action(() =>
			{
				_designer.Layers.AddRangeWithNotify(map.MapLayers);
			}));
		}

		internal static Map DeserializeEmbeddedMap(IServiceProvider serviceProvider)
		{
			// The stream is disposed once deserialization has returned the map.
			using (var mapFile = new MemoryStream(MapWizard.EmbeddedMap))
			{
				return DeserializeItem<Map>(serviceProvider, mapFile);
			}
		}

		/// <summary>
		/// Needs an IComponentSerializationProvider from the service provider, or throws
		/// InvalidOperationException. It also needs a serializer for T that implements
		/// IComponentSerializationService, or throws NotSupportedException.
		/// </summary>
		private static T DeserializeItem<T>(IServiceProvider serviceProvider, Stream stream)
		{
			var serializationProvider = serviceProvider.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
			if (serializationProvider == null)
			{
				throw new InvalidOperationException("No required IComponentSerializationProvider service");
			}
			var serializer = serializationProvider.GetSerializer(typeof(T)) as IComponentSerializationService;
			if (serializer == null)
			{
				throw new NotSupportedException();
			}
			return (T)serializer.Deserialize(stream);
		}

		/// <summary>
		/// Asks the user for a file and a quality setting, decodes the records and adds one vector
		/// layer built from them. Returns false when the dialog is cancelled or when the decoder
		/// reported an error.
		/// </summary>
		private bool EmbedFromEsriFile()
		{
			bool hasError = false;
			using (var dialog = new OpenFileDialog()
			{
				Filter = MapWizard.EsriFilesFilter,
			})
			using (var qc = new EsriQualityControl())
			{
				// The quality control is shown inside the file dialog; cancelling returns false
				// without touching the map.
				if (dialog.ShowDialog(null, qc) != DialogResult.OK)
				{
					return false;
				}

				var oldCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					var file = dialog.FileName;
					// Quality is passed as a fraction of the control's maximum; for example a
					// value of 30 with a maximum of 100 gives 0.3.
					var ratio = (float)qc.Value / qc.MaxValue;
					DesignerTransactionRunner.Invoke(ReportItem.Site, delegate ()
					{
						// Decoding errors are shown through IUIService and recorded in hasError,
						// which alone decides the return value whether or not a layer was added.
						// Without a UI service the exception is rethrown inside the transaction.
						IEnumerable<EsriRecord> records = EsriDataDecoder.Decode(file, ratio, (Exception ex) =>
						{
							hasError = true;
							var uiService = ReportItem.Site.GetService(typeof(IUIService)) as IUIService;
							if (uiService != null)
							{
								uiService.ShowError(ex.Message);
							}
							else
							{
								throw ex;
							}
						});

						// With no records, or when no layer could be built, the map stays
						// unchanged.
						if (records == null)
						{
							return;
						}

						// CreateLayer picks the layer kind from the first record and returns null
						// when the sequence is empty.
						var layer = CreateLayer(records);
						if (layer == null)
						{
							return;
						}
						DefaultStyles.Apply(layer);
						var layerDesigner = _designer.Layers.CreateDesigner(layer);
						_designer.Layers.AddWithNotify(layerDesigner);
						
						// we was ignoring wkid from esri file's projection info - need to set default coordinate system and projection in the report
						_designer.Viewport.CoordinateSystem.SetValue(_designer.Viewport, (ExpressionInfo)MapCoordinateSystem.Geographic.ToString());
						_designer.Viewport.ProjectionProperty.SetValue(_designer.Viewport, (ExpressionInfo)MapProjection.Mercator.ToString());
					});
				}
				finally
				{
					// The cursor is restored even when decoding or the transaction throws.
					Cursor.Current = oldCursor;
				}
			}
			return !hasError;
		}

		/// <summary>
		/// Fills an existing vector layer designer from decoded records, choosing the spatial
		/// collection that matches the designer type; any other layer designer raises
		/// NotSupportedException.
		/// </summary>
		internal static void InitializeLayer(VectorLayerDesigner layerDesigner, IEnumerable<EsriRecord> records)
		{
			switch (layerDesigner)
			{
				case PolygonLayerDesigner _:
					FillLayer(layerDesigner, ((VectorLayerDesigner.PolygonLayerSpatialDataDesigner)layerDesigner.SpatialData).Polygons, records, SpatialType.Polygon);
					break;
				case LineLayerDesigner _:
					FillLayer(layerDesigner, ((VectorLayerDesigner.LineLayerSpatialDataDesigner)layerDesigner.SpatialData).Lines, records, SpatialType.Line);
					break;
				case PointLayerDesigner _:
					FillLayer(layerDesigner, ((VectorLayerDesigner.PointLayerSpatialDataDesigner)layerDesigner.SpatialData).Points, records, SpatialType.Point);
					break;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Keeps only the records whose shape matches the layer's kind, then replaces both the
		/// field definitions and the spatial elements; the field definitions come from the first
		/// matching record alone.
		/// </summary>
		private static void FillLayer<T, TD>(VectorLayerDesigner layerDesigner, DesignCollection<T, TD> collection, IEnumerable<EsriRecord> records, SpatialType type)
			where T : MapSpatialElement
			where TD : class, IItemDesigner<T>
		{
			if (records == null)
			{
				return;
			}

			var items = records
				.Where(e => ResolveSpatialType(e) == type)
				.Select(g => new { record = g, element = CreateSpatialElement(g) })
				.ToArray();

			// With no matching records, the layer keeps its current fields and elements.
			if (items.Length == 0)
            {
                return;
            }

			layerDesigner.FieldDefinitions.ReplaceAllWithNotify(GetFieldDefinitions(items[0].record));
			collection.ReplaceAllWithNotify(items.Select(h => (T)h.element));
		}

		/// <summary>
		/// Builds a layer whose kind is fixed by the first record and skips later records of
		/// another kind; for example polygon, point, polygon yields a polygon layer with two
		/// polygons. If the first record has an unknown shape, CreateLayer throws
		/// NotSupportedException.
		/// </summary>
		private static MapLayer CreateLayer(IEnumerable<EsriRecord> records)
		{
			var type = SpatialType.Unknown;
			MapLayer result = null;

			foreach (var record in records)
			{
				var currType = ResolveSpatialType(record);
				// Only the first record creates the layer and fixes its type and field
				// definitions.
				if (result == null)
				{
					type = currType;
					result = CreateLayer(record, currType);
				}

				if (currType != type)
				{
					continue;
				}

				var element = CreateSpatialElement(record);
				switch (type)
				{
					case SpatialType.Polygon:
						((MapPolygonLayer)result).MapPolygons.Add((MapPolygon)element);
						break;
					case SpatialType.Line:
						((MapLineLayer)result).MapLines.Add((MapLine)element);
						break;
					case SpatialType.Point:
						((MapPointLayer)result).MapPoints.Add((MapPoint)element);
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Each kind gets a fixed first-numbered name, and the field definitions are copied from
		/// the given record.
		/// </summary>
		private static MapLayer CreateLayer(EsriRecord record, SpatialType type)
		{
			switch (type)
			{
				case SpatialType.Polygon:
					var polygonLayer = new MapPolygonLayer { Name = "PolygonLayer1" };
					polygonLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));
					return polygonLayer;
				case SpatialType.Line:
					var lineLayer = new MapLineLayer { Name = "LineLayer1" };
					lineLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));
					return lineLayer;
				case SpatialType.Point:
					var pointLayer = new MapPointLayer { Name = "PointLayer1" };
					pointLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));
					return pointLayer;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// A record without attribute data yields no field definitions; otherwise each field's
		/// DbfType is mapped through GetMapDataType.
		/// </summary>
		private static IEnumerable<MapFieldDefinition> GetFieldDefinitions(EsriRecord record)
		{
			if (record.Data == null)
			{
				return Enumerable.Empty<MapFieldDefinition>();
			}
			return record.Data.Fields.Select(f => new MapFieldDefinition { Name = f.Name, DataType = GetMapDataType(f.Type) });
		}

		/// <summary>
		/// Single and multi-part shapes map to the same kind, so a multipoint record lands in a
		/// point layer; every other shape is Unknown.
		/// </summary>
		private static SpatialType ResolveSpatialType(EsriRecord record)
		{
			switch (record.Shape)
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
		/// Creates the element for the record's kind and stores its shape as a base64
		/// well-known-binary string in big-endian byte order, plus one map field per attribute
		/// column.
		/// </summary>
		private static MapSpatialElement CreateSpatialElement(EsriRecord record)
		{
			MapSpatialElement element;
			switch (ResolveSpatialType(record))
			{
				case SpatialType.Point:
					element = new MapPoint();
					break;
				case SpatialType.Line:
					element = new MapLine();
					break;
				case SpatialType.Polygon:
					element = new MapPolygon();
					break;
				default:
					throw new NotSupportedException();
			}

			element.VectorData = WkCoder.ToBase64String(record.Shape, WkCoder.WkbByteOrder.BigEndian);

			// Each field's value is taken by its ordinal from the record's data; records without
			// data get no fields.
			if (record.Data != null)
			{
				element.MapFields.AddRange(record.Data.Fields.Select(f => new MapField
				{
					Name = f.Name,
					Value = record.Data.GetInvariantString(f.Ordinal)
				}));
			}

			return element;
		}

		/// <summary>
		/// Float and Double both map to Float, and any unlisted DbfType falls back to String.
		/// </summary>
		private static MapDataType GetMapDataType(DbfType type)
		{
			switch (type)
			{
				case DbfType.Char: return MapDataType.String;
				case DbfType.Long: return MapDataType.Integer;
				case DbfType.Float:
				case DbfType.Double: return MapDataType.Float;
				case DbfType.Numeric: return MapDataType.Decimal;
				case DbfType.Logical: return MapDataType.Boolean;
				case DbfType.Date: return MapDataType.DateTime;
				default: return MapDataType.String;
			}
		}

		/// <summary>
		/// Unknown marks shapes that none of the three layer kinds accepts.
		/// </summary>
		private enum SpatialType
		{
			Unknown,
			Point,
			Line,
			Polygon,
		}

		/// <summary>
		/// Answers from its own dictionary first and defers to the parent for every other service
		/// type; both constructor arguments are required.
		/// </summary>
		private class MapServiceProvider : IServiceProvider
		{
			private readonly IServiceProvider _parent;
			private readonly IDictionary<Type, object> _services;
			public MapServiceProvider(IServiceProvider parent, IDictionary<Type, object> services)
			{
				if (parent == null)
				{
					throw new ArgumentNullException(nameof(parent));
				}

				if (services == null)
				{
					throw new ArgumentNullException(nameof(services));
				}
				_parent = parent;
				_services = services;
			}

			public object GetService(Type serviceType)
			{

				object service;
				// A service registered in the dictionary hides the parent's service of the same
				// type.
				return !_services.TryGetValue(serviceType, out service) ? _parent.GetService(serviceType) : service;
			}
		}

		/// <summary>
		/// Gives newly created point and polygon layers their default marker settings; layers of
		/// any other type pass through untouched.
		/// </summary>
		internal static class DefaultStyles
		{
			private static void Process<TValue>(object value, Action<TValue> action)
				where TValue : class
			{
				var item = value as TValue;
				if (item != null)
				{
					action(item);
				}
			}

			/// <summary>
			/// Point layers get circle markers. Polygon layers get circle center-point markers that
			/// start hidden, which AreCenterPointsShown then reports as not shown.
			/// </summary>
			public static void Apply(MapLayer layer)
			{
				Process<MapPointLayer>(layer, pointLayer =>
				{
					pointLayer.MapPointTemplate.MapMarker = new MapMarker
					{
						MapMarkerStyle = ExpressionInfo.FromString(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapMarkerStyle.Circle.ToString())
					};
				});
				Process<MapPolygonLayer>(layer, polygonLayer =>
				{
					polygonLayer.MapCenterPointTemplate.MapMarker = new MapMarker
					{
						MapMarkerStyle = ExpressionInfo.FromString(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapMarkerStyle.Circle.ToString())
					};
					polygonLayer.MapCenterPointTemplate.Hidden = ExpressionInfo.FromString("true");
				});
			}
		}

		/// <summary>
		/// Constructs a designer of the property's type around value; that type needs a constructor
		/// taking this single argument, or Activator throws. The designer is assigned through the
		/// descriptor, and an IComponentInternal result then gets an ItemSite tied to this
		/// property.
		/// </summary>
		private void UpdateProperty<T>(PropertyDescriptor property, T value)
		{
			object obj2 = Activator.CreateInstance(property.PropertyType, new object[] { value });
            property.SetValue(null, obj2);
            if (obj2 is IComponentInternal)
            {
                ((IComponentInternal)obj2).Site = new ItemSite(_designer, obj2 as IComponent, property);
            }
		}

		/// <summary>
		/// Uses the "G" format, which yields the member name; for example MapProjection.Mercator
		/// becomes "Mercator".
		/// </summary>
		private static string ConvertEnum<T>(T value)
		{
			return Enum.Format(typeof(T), value, "G");
		}

		/// <summary>
		/// Copies the tiles the preview has already loaded for the layer into the layer as embedded
		/// tiles, all in one transaction.
		/// </summary>
		internal void EmbedTiles(TileLayerDesigner layerDesigner)
		{
			var layer = (MapTileLayer)layerDesigner.Component;
			MapTile[] tiles = DesignTimeMap.GetLoadedTiles(layer).ToArray();
			// If the preview has loaded no tiles, the existing embedded tiles are kept.
			if (tiles.Length == 0)
			{
				return;
			}

			// EndTransaction sits in finally, so a failed add still closes the transaction.
			StartTransaction();
			try
			{
				layerDesigner.Tiles.Clear();
				foreach (var tile in tiles)
				{
					layerDesigner.Tiles.AddWithNotify(new TileLayerDesigner.TileDesigner(tile));
				}
			}
			finally
			{
				EndTransaction();
			}
		}

		internal void ResetEmbededTiles(TileLayerDesigner layerDesigner)
		{
			StartTransaction();
			try
			{
				// ToList takes a snapshot, because removing items from the collection while
				// enumerating it would invalidate the enumerator.
				foreach (var tile in layerDesigner.Tiles.ToList())
				{
					layerDesigner.Tiles.RemoveWithNotify(tile);
				}
			}
			finally
			{
				EndTransaction();
			}
		}

		/// <summary>
		/// Refreshes the embedded tiles only for layers whose source is Embedded; other layers are
		/// left alone.
		/// </summary>
		internal void ReembedTiles(TileLayerDesigner layerDesigner)
		{
			if (layerDesigner.Source == TileLayerDesigner.TileLayerSource.Embedded)
			{
				ResetEmbededTiles(layerDesigner);
				EmbedTiles(layerDesigner);
			}
		}

		/// <summary>
		/// Pairs with EndComponentUpdate around a layer deletion; OnDelete and OnDeleteMapLayer
		/// close the update in finally.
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

		ComponentUpdate IComponentUpdateProvider.ComponentUpdate => _componentUpdate;

		/// <summary>
		/// Insertion and deletion both run the collection change in a designer transaction, so it
		/// can be undone as one step.
		/// </summary>
		private void InsertMapLayer(LayerDesigner layerDesigner)
		{
			DesignerTransactionRunner.Invoke(ReportItem.Site, new Action(() =>
			{
				_designer.Layers.AddWithNotify(layerDesigner);
			}));
		}

		private void DeleteMapLayer(LayerDesigner layer)
		{
			DesignerTransactionRunner.Invoke(ReportItem.Site, new Action(() =>
			{
				_designer.Layers.RemoveWithNotify(layer);
			}));
		}

		internal enum MoveDirection
		{
			Left,
			Right,
			Up,
			Down,
		}

		/// <summary>
		/// Builds the smart-tag items for the map and handles its context commands; each command
		/// names its status method in its UICommand attribute.
		/// </summary>
		internal sealed class MapActionList : DesignerActionList
		{
			private const string MapCommandSet = "25E51843-4FFF-4D70-817C-ADE01A6864A0";
			private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
			private const int DeleteCommand = 17;
			private const int AddTileLayerCommand = 768;
			private const int AddPointLayerCommand = 769;
			private const int AddPolygonLayerCommand = 770;
			private const int AddLineLayerCommand = 771;
			private const int EditMapLayerCommand = 772;
			private const int DeleteMapLayerCommand = 773;
			private const int EmbedSpatialDataCommand = 774;
			private const int EmbedTilesCommand = 775;
			private const int LayerDataCommand = 776;
			private const int LayerShowCenterPointsCommand = 777;
			private const int LayerCenterPointPropertiesCommand = 784;
			private const int EmbedAllSpatialDataCommand = 785;
			private const int EmbedVisibleSpatialDataCommand = 786;

			private readonly Map map;
			private readonly MapDesigner designer;
			/// <summary>
			/// Throws ArgumentException when the designer's item is not a Map.
			/// </summary>
			public MapActionList(MapDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				map = this.designer.ReportItem;
				if (map == null)
				{
					throw new ArgumentException("designer");
				}
			}

			/// <summary>
			/// Items are assembled in order: the two categories, the shadowed map properties, the
			/// general designer items, then the items inferred from the commands.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var col = new DesignerActionItemCollection();
				col.Add(new ActionCategoryItem("Appearance"));
				col.Add(new ActionCategoryItem("Data"));

				foreach (PropertyDescriptor property in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(property, typeof(Map)))
					{
						// Properties declared on MapDesigner are edited against the designer, and
						// all others against the map model.
						col.Add(new PropertyActionItem(property,
							ReferenceEquals(property.ComponentType, typeof(MapDesigner))
							? (IComponent)designer
							: (IComponent)designer.ReportItem));
					}
				}

				var colInherited = designer.GetGeneralActionList(this);
				foreach (DesignerActionItem i in colInherited)
				{
					col.Add(i);
				}

				InferCommandItems(this, col);
				return col;
			}

			[UICommand(MapCommandSet, DeleteMapLayerCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnDeleteMapLayer(ICollection args, out ICollection results)
			{
				results = null;
				designer.StartComponentUpdate();
				try
				{
					// Command arguments, when given, carry the layer as their first element;
					// otherwise the current selection is used, and anything that is not a
					// LayerDesigner is ignored.
					var layerDesigner = (args != null ? ((object[])args)[0] : designer.SelectedItem) as LayerDesigner;
					if (layerDesigner != null)
					{
						designer.DeleteMapLayer(layerDesigner);
					}
					return CommandStatus.NoError;
				}
				finally
				{
					designer.EndComponentUpdate();
				}
			}

			[UICommand(MapCommandSet, AddTileLayerCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnAddTileLayer(ICollection args, out ICollection results)
			{
				results = null;
				return AddLayer<MapTileLayer>();
			}

			[UICommand(MapCommandSet, AddPointLayerCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnAddPointLayer(ICollection args, out ICollection results)
			{
				results = null;
				return AddLayer<MapPointLayer>();
			}

			[UICommand(MapCommandSet, AddPolygonLayerCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnAddPolygonLayer(ICollection args, out ICollection results)
			{
				results = null;
				return AddLayer<MapPolygonLayer>();
			}

			[UICommand(MapCommandSet, AddLineLayerCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnAddLineLayer(ICollection args, out ICollection results)
			{
				results = null;
				return AddLayer<MapLineLayer>();
			}

			[UICommand(MapCommandSet, EmbedSpatialDataCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnEmbedSpatialData(ICollection args, out ICollection results)
			{
				results = null;
				return CommandStatus.NoError;
			}

			[UICommand(MapCommandSet, EmbedAllSpatialDataCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnEmbedAllSpatialData(ICollection args, out ICollection results)
			{
				results = null;
				return EmbedSpatialData(args, VectorLayerDesigner.SpatialDataVisibility.All);
			}

			[UICommand(MapCommandSet, EmbedVisibleSpatialDataCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnEmbedVisibleSpatialData(ICollection args, out ICollection results)
			{
				results = null;
				return EmbedSpatialData(args, VectorLayerDesigner.SpatialDataVisibility.OnlyVisible);
			}

			[UICommand(MapCommandSet, LayerShowCenterPointsCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnShowCenterPoints(ICollection args, out ICollection results)
			{
				var layer = (PolygonLayerDesigner)designer.SelectedItem;
				var shown = ExpressionInfo.FromString("true");
				var hidden = ExpressionInfo.FromString("false");
				// Toggles visibility: when center points are currently shown, Hidden is set to
				// "true", otherwise to "false". The cast expects a polygon layer selection, the
				// only case in which the status method makes this command visible.
				var value = AreCenterPointsShown(layer) ? shown : hidden;
				layer.CenterPointTemplate.HiddenProperty.SetValue(layer.CenterPointTemplate, value);
				results = null;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Opens the center-point settings only when a polygon layer is selected.
			/// </summary>
			[UICommand(MapCommandSet, LayerCenterPointPropertiesCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnCenterPointProperties(ICollection args, out ICollection results)
			{
				if (designer.SelectedItem is PolygonLayerDesigner layer)
				{
					ShowUI(layer.CenterPoint);
				}
				results = null;
				return CommandStatus.NoError;
			}

			[UICommand(MapCommandSet, LayerDataCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnLayerData(ICollection args, out ICollection results)
			{
				Cursor.Current = Cursors.WaitCursor;
				if (designer.SelectedItem is VectorLayerDesigner layer)
				{
					ShowUI(layer.LayerData);
				}
				Cursor.Current = Cursors.Default;
				results = null;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Only switches the selected tile layer's source to Embedded; any other selection is
			/// ignored.
			/// </summary>
			[UICommand(MapCommandSet, EmbedTilesCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnEmbedTiles(ICollection args, out ICollection results)
			{
				Cursor.Current = Cursors.WaitCursor;
				if (designer.SelectedItem is TileLayerDesigner layerDesigner)
				{
					layerDesigner.Source = TileLayerDesigner.TileLayerSource.Embedded;
				}
				Cursor.Current = Cursors.Default;
				results = null;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Embeds the layer's spatial data with the chosen visibility; finally resets the
			/// cursor to Default, not to its previous value.
			/// </summary>
			private CommandStatus EmbedSpatialData(ICollection args, VectorLayerDesigner.SpatialDataVisibility visibility)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					var layer = (args != null ? ((object[])args)[0] : designer.SelectedItem) as VectorLayerDesigner;
					layer?.EmbedSpatialData(visibility);
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Creates a layer designer for T, lets the user configure it in the smart dialog and
			/// adds it to the map only when the dialog returns OK; on cancel the layer is dropped.
			/// </summary>
			private CommandStatus AddLayer<T>()
			{
				var layerDesigner = designer.Layers.CreateInstance(typeof(T));
				// The new designer is sited under the map component, with an empty name, before
				// its wizard is built.
				layerDesigner.Site = new ItemSite(Component, layerDesigner, string.Empty);
				IWizardProvider wizardProvider = layerDesigner;
				// Vector layers are configured through their LayerData wizard, and other layers
				// through the layer designer itself.
				if (layerDesigner is VectorLayerDesigner)
				{
					wizardProvider = ((VectorLayerDesigner)layerDesigner).LayerData;
				}
				var result = ShowSmartDialog(wizardProvider);
				if (result == DialogResult.OK)
				{
					designer.InsertMapLayer(layerDesigner);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Puts the wizard into the smart panel host and shows it modally, through IUIService
			/// when that service is available and through the host itself otherwise.
			/// </summary>
			private DialogResult ShowSmartDialog(IWizardProvider objectWizard)
			{
				var sitePair = Component.Site;
				var hostService = (DesignerActionService2)sitePair.GetService(typeof(DesignerActionService2));
				var panelHost = hostService.DesignerActionPanelHost;
				panelHost.SmartPanelControl.WizardGroup = (WizardGroup)objectWizard.CreateWizard();
				var uiservice = sitePair.GetService(typeof(IUIService)) as IUIService;
				return uiservice == null ? panelHost.ShowDialog() : uiservice.ShowDialog(panelHost);
			}

			/// <summary>
			/// Opens the designer action UI for the layer taken from the arguments or from the
			/// selection.
			/// </summary>
			[UICommand(MapCommandSet, EditMapLayerCommand, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnEditMapLayer(ICollection args, out ICollection results)
			{
				results = null;
				if (((args != null ? ((object[])args)[0] : designer.SelectedItem)) is LayerDesigner layerDesigner)
				{
					ShowUI(layerDesigner);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Deletes only when a layer is selected; with any other selection it returns without
			/// deleting anything.
			/// </summary>
			[UICommand(StandardCommandSet, DeleteCommand, "UpdateDeleteCommandStatus")]
			public CommandStatus OnDelete(ICollection args, out ICollection results)
			{
				results = null;
				if (designer.SelectedItem is LayerDesigner layerDesigner)
				{
					designer.StartComponentUpdate();
					try
					{
						designer.DeleteMapLayer(layerDesigner);
					}
					finally
					{
						designer.EndComponentUpdate();
					}
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Does nothing for a null component, a component without a site, or a missing
			/// DesignerActionUIService.
			/// </summary>
			private void ShowUI(IComponent component)
			{
				if (component != null && component.Site != null)
				{
					var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					service?.ShowUI(component);
				}
			}

			/// <summary>
			/// Works in two passes. The first decides whether the selection fits the command and
			/// sets the check state; the second turns that result into the shown and enabled flags.
			/// </summary>
			private CommandState UpdateSelectedItemCommandStatus(int commandID)
			{
				var isChecked = false;
				bool visible;
				switch (commandID)
				{
					case EditMapLayerCommand:
					case AddTileLayerCommand:
					case AddPointLayerCommand:
					case AddPolygonLayerCommand:
					case AddLineLayerCommand:
					case DeleteMapLayerCommand:
						// Edit, delete and add commands all depend on whether a layer is selected;
						// the second pass inverts this for the add commands.
						visible = designer.SelectedItem is LayerDesigner;
						break;

					case EmbedSpatialDataCommand:
					case EmbedAllSpatialDataCommand:
					case EmbedVisibleSpatialDataCommand:
						visible = IsCompatibleItemForSpatialDataEmbeding(designer.SelectedItem);
						break;

					case LayerShowCenterPointsCommand:
						var layer1 = designer.SelectedItem as PolygonLayerDesigner;
						visible = layer1 != null;
						// Checked mirrors whether the polygon layer's center points are currently
						// shown.
						isChecked = visible && AreCenterPointsShown(layer1);
						break;

					case LayerCenterPointPropertiesCommand:
						visible = designer.SelectedItem is PolygonLayerDesigner;
						break;

					case EmbedTilesCommand:
						visible = designer.SelectedItem is TileLayerDesigner;
						break;

					case LayerDataCommand:
						visible = designer.SelectedItem is VectorLayerDesigner;
						break;

					default:
						visible = false;
						break;
				}

				bool shown;
				bool enable;
				switch (commandID)
				{
					// Embedding is shown for vector layers with spatial data but disabled when the
					// data-set spatial field is an expression.
					case EmbedSpatialDataCommand:
						shown = visible;
						enable = visible && !IsDataSetSpatialFieldExpression(designer.SelectedItem);
						break;

					case LayerCenterPointPropertiesCommand:
						shown = visible;
						enable = visible && AreCenterPointsShown((PolygonLayerDesigner)designer.SelectedItem);
						break;

					// Add-layer commands are shown when no layer is selected, for example when the
					// map itself is selected, and are always enabled; with a layer selected they
					// are hidden and edit and delete appear instead.
					case AddTileLayerCommand:
					case AddPointLayerCommand:
					case AddPolygonLayerCommand:
					case AddLineLayerCommand:
						shown = !visible;
						enable = true;
						break;

					default:
						shown = visible;
						enable = visible;
						break;
				}

				return new CommandState(shown, enable, isChecked);
			}

			/// <summary>
			/// True for a vector layer whose spatial data exists and has a type other than None.
			/// </summary>
			private static bool IsCompatibleItemForSpatialDataEmbeding(IComponent selectedItem)
			{
				return selectedItem is VectorLayerDesigner designer && designer.SpatialData != null && designer.SpatialData.Type != VectorLayerDesigner.SpatialDataType.None;
			}

			/// <summary>
			/// True only for a vector layer whose data-set spatial field is set and is written as
			/// an expression.
			/// </summary>
			public static bool IsDataSetSpatialFieldExpression(IComponent selectedItem)
			{
				return selectedItem is VectorLayerDesigner designer && designer.SpatialData != null && (designer.SpatialData.DataSetSpatialField != null && designer.SpatialData.DataSetSpatialField.IsExpression);
			}

			/// <summary>
			/// Delete is shown whenever the adorner is visible and enabled only when a layer is
			/// selected.
			/// </summary>
			private CommandState UpdateDeleteCommandStatus(int commandID)
			{
				var visible = designer.SelectedItem is LayerDesigner;
				return new CommandState(designer.AdornerVisible, visible, false);
			}

			/// <summary>
			/// Any value other than the expression "true", a missing value included, counts as
			/// shown.
			/// </summary>
			private static bool AreCenterPointsShown(PolygonLayerDesigner layer)
			{
				return !Equals(layer.CenterPointTemplate.HiddenProperty.GetValue(layer.CenterPointTemplate), ExpressionInfo.FromString("true"));
			}
		}

		/// <summary>
		/// Holds the design-time view of the map model: the sub-designers, the collections and the
		/// property descriptors that MapDesigner shadows.
		/// </summary>
		private sealed class DesignerImpl : ItemDesignerBase
		{
			private readonly Map _map;
			private ColorScaleDesigner _colorScale;
			private DistanceScaleDesigner _distanceScale;
			private ViewportDesigner _viewport;

			/// <summary>
			/// A missing color scale, distance scale, viewport or page break is created and stored
			/// back on the map, so every sub-designer wraps a live model object.
			/// </summary>
			public DesignerImpl(Map map, MapDesigner mapDesigner)
			{
				_map = map;
				Site = map.Site;

				_colorScale = new ColorScaleDesigner(map.MapColorScale ?? (map.MapColorScale = new MapColorScale()));
				_distanceScale = new DistanceScaleDesigner(map.MapDistanceScale ?? (map.MapDistanceScale = new MapDistanceScale()));
				_viewport = new ViewportDesigner(map.MapViewport ?? (map.MapViewport = new MapViewport()));

				PageBreak = new PageBreakDesigner(map.PageBreak ?? (map.PageBreak = new PageBreak()));
				Titles = MapTitleCollection.New(map);
				Legends = LegendCollection.New(map);
				Layers = LayerCollection.New(map, mapDesigner, Site);

				// The two anti-aliasing descriptors are stored so that MapDesigner can hand them
				// out; the other map properties are only registered.
				AntiAliasingProperty = AddProperty(map, _ => _.AntiAliasing, Categories.Appearance);
				TextAntiAliasingQualityProperty = AddProperty(map, _ => _.TextAntiAliasingQuality, Categories.Appearance);
				AddProperty(map, _ => _.ShadowIntensity, Categories.Appearance);

				AddProperty(map, _ => _.MaximumSpatialElementCount, Categories.Spatial);
				AddProperty(map, _ => _.MaximumTotalPointCount, Categories.Spatial);

				AddProperty(map, _ => _.TileLanguage, Categories.International, new TypeConverterAttribute(typeof(LanguageExpressionInfoConverter)));

				AddProperty(map, _ => _.AccessibleDescription, Categories.Misc, new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyAccessibleDescriptionDescription));

				// These properties of DesignerImpl itself expose the sub-designers and collections
				// as Elements entries. The color scale, distance scale and viewport descriptors
				// are kept for UpdateProperty in EnsureDefaultItems.
				ColorScaleProperty = AddProperty(this, _ => _.ColorScale, Categories.Elements);
				DistanceScaleProperty = AddProperty(this, _ => _.DistanceScale, Categories.Elements);
				ViewportProperty = AddProperty(this, _ => _.Viewport, Categories.Elements);

				// Page-break settings are offered only for reports that are not dashboard reports.
				if (!DesignerHelpers.IsDashboardReport(map))
				{
					AddProperty(this, _ => _.PageBreak, Categories.General);
				}

				TitlesProperty = AddProperty(this, _ => _.Titles, Categories.Elements);
				LegendsProperty = AddProperty(this, _ => _.Legends, Categories.Elements);
				LayersProperty = AddProperty(this, _ => _.Layers, Categories.Elements);

				// Style editing is limited to the listed border, background and international
				// settings.
				Style = new StyleDesigner(map.Style, map);
				Style.SetRdl2008();
				RegisterStyles(this, Style,
					Styles.BorderStyle, Styles.BorderWidth, Styles.BorderColor,
					Styles.BackgroundColor, Styles.BackgroundGradientType, Styles.BackgroundGradientEndColor,
					Styles.Calendar, Styles.Language, Styles.NumeralLanguage, Styles.Direction, Styles.NumeralVariant);
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor AntiAliasingProperty { get; private set; }
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor TextAntiAliasingQualityProperty { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor ColorScaleProperty { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor DistanceScaleProperty { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor ViewportProperty { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor LayersProperty { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor TitlesProperty { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public PropertyDescriptor LegendsProperty { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public StyleDesigner Style { get; private set; }

			/// <summary>
			/// Assigning a new designer also replaces the map's color scale with that designer's
			/// model object, which keeps designer and model in step; DistanceScale and Viewport
			/// follow the same rule.
			/// </summary>
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ColorScaleDesigner ColorScale
			{
				get { return _colorScale; }
				private set
				{
					_colorScale = value;
					_map.MapColorScale = (MapColorScale)value.RomObject;
				}
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public DistanceScaleDesigner DistanceScale
			{
				get { return _distanceScale; }
				private set
				{
					_distanceScale = value;
					_map.MapDistanceScale = (MapDistanceScale)value.RomObject;
				}
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ViewportDesigner Viewport
			{
				get { return _viewport; }
				private set
				{
					_viewport = value;
					_map.MapViewport = (MapViewport)value.RomObject;
				}
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ItemDesignerBase PageBreak { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public MapTitleCollection Titles { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public LegendCollection Legends { get; private set; }

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public LayerCollection Layers { get; private set; }

			/// <summary>
			/// Exposes only the break location, the disabled flag and the page-number reset of the
			/// map's page break.
			/// </summary>
			private sealed class PageBreakDesigner : ItemDesignerBase
			{
				public PageBreakDesigner(PageBreak item)
				{
					AddProperty(item, x => x.BreakLocation);
					AddProperty(item, x => x.Disabled);
					AddProperty(item, x => x.ResetPageNumber);
				}
			}
		}

		/// <summary>
		/// The single place that chooses the styling for new map parts; it returns DefaultStyle.
		/// </summary>
		private static class StyleFactory
		{
			public static IMapStyle Create()
			{
				return new DefaultStyle();
			}
		}

		private interface IMapStyle
		{
			T Stylize<T>(T item);
		}

		private class DefaultStyle : IMapStyle
		{
			/// <summary>
			/// Runs every typed overload whose type matches the runtime type of item and returns
			/// the same instance, so the calls can be nested.
			/// </summary>
			public T Stylize<T>(T item)
			{
				Apply<Map>(item, Stylize);
				Apply<MapTitle>(item, Stylize);
				Apply<MapLegend>(item, Stylize);
				Apply<MapViewport>(item, Stylize);
				Apply<MapColorScale>(item, Stylize);
				Apply<MapDistanceScale>(item, Stylize);
				return item;
			}

			private static void Apply<TValue>(object value, Action<TValue> action)
				where TValue : class
			{
				var item = value as TValue;
				if (item != null)
				{
					action(item);
				}
			}

			/// <summary>
			/// The map is a designer component, so its settings go through StylizeComponent and the
			/// component's property descriptors instead of direct reflection.
			/// </summary>
			private static void Stylize(Map map)
			{
				var styler = new Settings<Map>
				{
					{ x => x.Style.BackgroundColor, "#9FB7C1" },
					{ x => x.Style.BackgroundGradientType, "TopBottom" },
					{ x => x.Style.BackgroundGradientEndColor, "#61818C" },
				};
				StylizeComponent(map, styler);
			}

			/// <summary>
			/// Sets margins, a gradient background, the border, the shadow and the meridian and
			/// parallel label styles directly on the model through Stylize&lt;T&gt;.
			/// </summary>
			private static void Stylize(MapViewport viewport)
			{
				var styler = new Settings<MapViewport>
				{
					{ x => x.LeftMargin, "20pt" },
					{ x => x.RightMargin, "0pt" },
					{ x => x.TopMargin, "2pt" },
					{ x => x.BottomMargin, "20pt" },

					{ x => x.Style.BackgroundGradientType, ConvertEnum(Tools.Enums.BackgroundGradientType.TopBottom) },
					{ x => x.Style.BackgroundColor, "#DFE3E6" },
					{ x => x.Style.BackgroundGradientEndColor, "#D3D7DA" },
					{ x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.Solid) },
					{ x => x.Style.BorderColor.Default, "White" },
					{ x => x.Style.ShadowOffset, "1pt" },

					{ x => x.MapMeridians.ShowLabels, "True" },
					{ x => x.MapMeridians.Style.BorderColor.Default, "#C3CAD0" },
					{ x => x.MapMeridians.Style.FontFamily, "Verdana" },
					{ x => x.MapMeridians.Style.FontSize, "8pt" },
					{ x => x.MapMeridians.Style.Format, "#°E;#°W;0°" },
					{ x => x.MapMeridians.Style.Color, "#5E5E5E" },

					{ x => x.MapParallels.ShowLabels, "True" },
					{ x => x.MapParallels.Style.BorderColor.Default, "#C3CAD0" },
					{ x => x.MapParallels.Style.FontFamily, "Verdana" },
					{ x => x.MapParallels.Style.FontSize, "8pt" },
					{ x => x.MapParallels.Style.Format, "#°N;#°S;0°" },
					{ x => x.MapParallels.Style.Color, "#5E5E5E" },
				};
				Stylize(viewport, styler);
			}

			private static void Stylize(MapTitle title)
			{
				var styler = new Settings<MapTitle>
				{
					{ x => x.LeftMargin, "2pt" },
					{ x => x.RightMargin, "2pt" },
					{ x => x.TopMargin, "2pt" },
					{ x => x.BottomMargin, "2pt" },

					{ x => x.Style.BackgroundColor, "#00FFFFFF" },
					{ x => x.Style.BackgroundGradientType, ConvertEnum(Tools.Enums.BackgroundGradientType.None) },
					{ x => x.Style.BorderColor.Default, "Gray" },
					{ x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None) },
					{ x => x.Style.FontFamily, "Verdana" },
					{ x => x.Style.FontSize, "20pt" },
					{ x => x.Style.FontWeight, ConvertEnum(Tools.Enums.FontWeight.Bold) },
					{ x => x.Style.Color, "White" },
					{ x => x.Style.ShadowOffset, "0pt" },
				};
				Stylize(title, styler);
			}

			private static void Stylize(MapLegend legend)
			{
				var styler = new Settings<MapLegend>
				{
					{ x => x.LeftMargin, "0pt" },
					{ x => x.RightMargin, "2pt" },
					{ x => x.TopMargin, "2pt" },
					{ x => x.BottomMargin, "2pt" },

					{ x => x.Style.BackgroundColor, "#BDBDBD" },
					{ x => x.Style.BackgroundGradientType, ConvertEnum(Tools.Enums.BackgroundGradientType.None) },
					{ x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None) },
					{ x => x.Style.FontFamily, "Verdana" },
					{ x => x.Style.Color, "#5E5E5E" },
					{ x => x.Style.ShadowOffset, "1pt" },

					{ x => x.MapLegendTitle.Style.BackgroundColor, "#00FFFFFF" },
					{ x => x.MapLegendTitle.Style.FontFamily, "Verdana" },
					{ x => x.MapLegendTitle.Style.FontSize, "12pt" },
					{ x => x.MapLegendTitle.Style.FontWeight, ConvertEnum(Tools.Enums.FontWeight.Bold) },
					{ x => x.MapLegendTitle.Style.Color, "#5E5E5E" },
				};
				Stylize(legend, styler);
			}

			private static void Stylize(MapColorScale scale)
			{
				var styler = new Settings<MapColorScale>
				{
					{ x => x.LeftMargin, "0pt" },
					{ x => x.RightMargin, "0pt" },
					{ x => x.TopMargin, "0pt" },
					{ x => x.BottomMargin, "0pt" },

					{ x => x.TickMarkLength, "2pt" },
					{ x => x.ColorBarBorderColor, "#5e5e5e" },
					{ x => x.HideEndLabels, "False" },
					{ x => x.NoDataText, "No data" },

					{ x => x.Style.BackgroundGradientType, ConvertEnum(Tools.Enums.BackgroundGradientType.None) },
					{ x => x.Style.BackgroundColor, "White" },
					{ x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None) },
					{ x => x.Style.BorderColor.Default, "#5e5e5e" },
					{ x => x.Style.FontFamily, "Verdana" },
					{ x => x.Style.Format, "#,##0.##" },
					{ x => x.Style.Color, "#5e5e5e" },
					{ x => x.Style.ShadowOffset, "1pt" },

					{ x => x.MapColorScaleTitle.Style.FontFamily, "Verdana" },
					{ x => x.MapColorScaleTitle.Style.FontSize, "10pt" },
					{ x => x.MapColorScaleTitle.Style.FontWeight, ConvertEnum(Tools.Enums.FontWeight.Bold) },
					{ x => x.MapColorScaleTitle.Style.Color, "#5E5E5E" },
				};
				Stylize(scale, styler);
			}

			private static void Stylize(MapDistanceScale scale)
			{
				var styler = new Settings<MapDistanceScale>
				{
					{ x => x.LeftMargin, "0pt" },
					{ x => x.RightMargin, "0pt" },
					{ x => x.TopMargin, "0pt" },
					{ x => x.BottomMargin, "0pt" },

					{ x => x.ScaleColor, "#b4b4b4" },
					{ x => x.ScaleBorderColor, "#b4b4b4" },

					{ x => x.Style.BackgroundGradientType, ConvertEnum(Tools.Enums.BackgroundGradientType.None) },
					{ x => x.Style.BackgroundColor, "White" },
					{ x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None) },
					{ x => x.Style.BorderColor.Default, "Gray" },
					{ x => x.Style.FontFamily, "Verdana" },
					{ x => x.Style.FontSize, "10pt" },
					{ x => x.Style.Color, "#5E5E5E" },
					{ x => x.Style.ShadowOffset, "0pt" },
				};
				Stylize(scale, styler);
			}

			/// <summary>
			/// Walks each property path from the root object down to the owner of the last property
			/// and sets that property, converting the value first.
			/// </summary>
			private static void Stylize<T>(T item, IDictionary<Expression<Func<T, object>>, object> styler)
			{
				foreach (var setting in styler)
				{
					var expression = setting.Key;
					object value = setting.Value;
					object owner = item;
					PropertyInfo propertyInfo = null;
					// Traverse yields members from the last to the first, so Reverse restores path
					// order: for x => x.MapMeridians.Style.Color the loop reads MapMeridians, then
					// its Style, and sets Color on that Style. Non-property members are filtered
					// out.
					var members = Traverse(expression).Reverse().OfType<PropertyInfo>().ToArray();
					for (var i = 0; i < members.Length; i++)
					{
						propertyInfo = members[i];
						if (propertyInfo == null)
						{
							break;
						}
						// Every member except the last moves owner one step down; the last member
						// is the property to set.
						if (i < members.Length - 1)
						{
							owner = propertyInfo.GetValue(owner, null);
						}
					}
					if (propertyInfo != null)
					{
						var converter = TypeDescriptor.GetConverter(propertyInfo.PropertyType);
						// A value that the property type's converter accepts is converted by it;
						// otherwise StringExpressionInfoConverter turns the value into an
						// expression.
						value = value != null && converter.CanConvertFrom(value.GetType())
							? converter.ConvertFrom(value)
							: new StringExpressionInfoConverter().ConvertFrom(value);
						propertyInfo.SetValue(owner, value, null);
					}
				}
			}

			/// <summary>
			/// Matches each setting to a component property descriptor by the name of the path's
			/// last member only; for example x =&gt; x.Style.BackgroundColor looks up
			/// "BackgroundColor". Settings without such a descriptor are skipped.
			/// </summary>
			private static void StylizeComponent<T>(T component, IDictionary<Expression<Func<T, object>>, object> styler) where T: IComponent
			{
				var properties = TypeDescriptor.GetProperties(component).OfType<PropertyDescriptor>().ToDictionary(l => l.Name, m => m);
				foreach (var setting in styler)
				{
					var name = Traverse(setting.Key).First().Name;
					var value = setting.Value;
					PropertyDescriptor property;
					if (!properties.TryGetValue(name, out property))
						continue;
					var owner = (IComponent)component;
					// For report items the designer from the host becomes the context owner when
					// the host can supply one.
					if (owner is GrapeCity.ActiveReports.PageReportModel.ReportItem)
					{
						var host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
						if (host != null)
							owner = host.GetDesigner(component) as IComponent;
					}
					var context = new StyleDesigner.StyleTypeDescriptorContext(owner, property);
					// Values go through the descriptor's converter with the style context when it
					// has one, and are otherwise set as given.
					property.SetValue(null, property.Converter != null ? property.Converter.ConvertFrom(context, null, value)
						: value);
				}
			}

			/// <summary>
			/// Yields the members of a property chain from the last access back to the first; an
			/// expression that is not a member lambda yields nothing.
			/// </summary>
			private static IEnumerable<MemberInfo> Traverse(Expression expression)
			{
				for (var memberExpression = GetMemberInfo(expression);
					memberExpression != null;
					memberExpression = memberExpression.Expression as MemberExpression)
				{
					yield return memberExpression.Member;
				}
			}

			/// <summary>
			/// A lambda that returns a value-type property as object wraps the member access in a
			/// Convert node, while one returning a reference type such as a string does not; any
			/// other body gives null.
			/// </summary>
			private static MemberExpression GetMemberInfo(Expression method)
			{
				var lambda = method as LambdaExpression;
				if (lambda == null)
				{
					return null;
				}
				MemberExpression memberExpr = null;
				if (lambda.Body.NodeType == ExpressionType.Convert)
				{
					memberExpr = ((UnaryExpression)lambda.Body).Operand as MemberExpression;
				}
				else if (lambda.Body.NodeType == ExpressionType.MemberAccess)
				{
					memberExpr = lambda.Body as MemberExpression;
				}
				return memberExpr;
			}

			/// <summary>
			/// Lets styling tables be written with collection initializers keyed by property-path
			/// lambdas.
			/// </summary>
			private class Settings<TElement> : Dictionary<Expression<Func<TElement, object>>, object>
			{
			}
		}
	}
}
