/*
 * Provides the report designer for a map item: it wraps the map model in designer objects, serves
 * smart-panel commands, and draws a cached design-time preview. Initialize fills in a missing
 * viewport and view, builds DesignerImpl (which exposes the map's scales, viewport, titles,
 * legends and layers as property descriptors copied into ShadowProperties), then creates the MapUi
 * and the MapActionList and subscribes to the title, legend and layer lists. The action list works
 * through the designer's SelectedItem and its Insert/Delete layer methods, and opens wizards in
 * the smart panel. ProcessTemplate seeds a new map with styled defaults, then adds layers from a
 * built-in serialized map or from an ESRI shape file. Most edits run inside designer transactions,
 * and model or list changes invalidate the cached DesignTimeMap and the behavior service so the
 * preview redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Components;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Esri;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.ActiveReports.Rendering.Tools.Image;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignResources = GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using DataOutputPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapPages.DataOutputPage;
	using GeneralPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapPages.GeneralPage;
	using VisibilityPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.MapPages.VisibilityPage;
	using Rectangle = System.Drawing.Rectangle;
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;
	using BackgroundGradientType = GrapeCity.ActiveReports.PageReportModel.BackgroundGradientType;
	using FontWeight = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight;

	/// <summary>
	/// Kept off the toolbox. Carries the designer, the component-update provider for add and delete
	/// actions, and the wizard used by the smart panel.
	/// </summary>
	[ToolboxItem(false)]
	sealed public class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, DirectReferenceDesigner, IWizardProvider
	{
			/// <summary>
			/// Smart-panel actions for the map. Each UICommand method has a matching status
			/// callback named in its attribute. All command methods read or change state through
			/// the owning MapDesigner, mostly its SelectedItem.
			/// </summary>
			internal sealed class MapActionList : DesignerActionList
			{
				private readonly Map map;
				private readonly MapDesigner designer;

				/// <summary>
				/// The designer must already wrap a Map. The check reads designer.ReportItem, so it
				/// must run after the designer's base initialization has set the component.
				/// </summary>
				public MapActionList(MapDesigner designer)
					: base(designer.Component)
					{
						this.designer = designer;
						this.map = designer.ReportItem;

						// ReportItem casts with as, so a non-map component arrives here as null
						// and construction fails.
						if(map == null)
						{
							throw new ArgumentException("designer");
						}
					}

				/// <summary>
				/// Builds the panel list in this order: two headers, the designer properties from
				/// the shadow descriptors, the general actions, and then the command items inferred
				/// from the UICommand attributes.
				/// </summary>
				public sealed override DesignerActionItemCollection GetSortedActionItems()
				{
					var actions = new DesignerActionItemCollection();
					actions.Add(new DesignerActionHeaderItem("Appearance"));
					actions.Add(new DesignerActionHeaderItem("Data"));

					var properties = designer.ShadowProperties.PropertyDescriptors;
					foreach (PropertyDescriptor property in properties)
					{
						if((ReportComponentDesigner.IsDesignerProperty(property, typeof(Map))))
						{
							// A shadow descriptor declared on MapDesigner must be edited against
							// the designer instance. Any other descriptor is edited against the
							// Map model object.
							actions.Add(new DesignerActionPropertyItem(property, property.ComponentType == typeof(MapDesigner) ? designer : designer.ReportItem as IComponent));
						}
					}
					foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
					{
						actions.Add(item);
					}

					InferCommandItems(this, actions);

					return actions;
				}
				
				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x305, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnDeleteMapLayer(ICollection args,
					out ICollection invokeArgs)
				{
					// When args is supplied, its first element is the layer to act on. Otherwise
					// the current selection is used. Anything that is not a LayerDesigner is
					// ignored.
					invokeArgs = null;
					// Opens the ComponentUpdate that IComponentUpdateProvider exposes during the
					// removal. The finally block always disposes and clears it, even if the delete
					// throws.
					designer.StartComponentUpdate();
					try
					{
						var layer = (args != null ? ((object[])args)[0] : designer.SelectedItem) as LayerDesigner;
						if (layer != null)
						{
							designer.DeleteMapLayer(layer);
						}
					}
					finally
					{
						designer.EndComponentUpdate();
					}
					return CommandStatus.NoError;
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x300, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnAddTileLayer(ICollection args,
					out ICollection invokeArgs)
				{
					invokeArgs = null;
					// Each add-layer command differs only in the model type passed to AddLayer.
					// The new layer is added only if the user confirms its wizard.
					return AddLayer<MapTileLayer>();
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x301, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnAddPointLayer(ICollection args,
					out ICollection invokeArgs)
				{
					invokeArgs = null;
					return AddLayer<MapPointLayer>();
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x302, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnAddPolygonLayer(ICollection args,
					out ICollection invokeArgs)
				{
					invokeArgs = null;
					return AddLayer<MapPolygonLayer>();
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x303, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnAddLineLayer(ICollection args,
					out ICollection invokeArgs)
				{
					invokeArgs = null;
					return AddLayer<MapLineLayer>();
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x306, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnEmbedSpatialData(ICollection args, out ICollection invokeArgs)
				{
					// Returns success without changing anything. The two embed commands below do
					// the work for all or only visible data.
					invokeArgs = null;
					return CommandStatus.NoError;
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x311, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnEmbedAllSpatialData(ICollection args, out ICollection invokeArgs)
				{
					invokeArgs = null;
					return EmbedSpatialData(args, VectorLayerDesigner.SpatialDataVisibility.All);
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x312, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnEmbedVisibleSpatialData(ICollection args, out ICollection invokeArgs)
				{
					invokeArgs = null;
					return EmbedSpatialData(args, VectorLayerDesigner.SpatialDataVisibility.OnlyVisible);
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x309, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnShowCenterPoints(ICollection args, out ICollection invokeArgs)
				{
					// Toggles the Hidden expression of the polygon layer's center-point template.
					// If the points currently count as shown, Hidden becomes true, otherwise
					// false. The cast assumes the status callback only enabled this command for a
					// polygon layer.
					var polygonLayer = (PolygonLayerDesigner)designer.SelectedItem;
					// The strings are lower-cased so that the stored expression matches the
					// lower-case true form that AreCenterPointsShown compares against.
					var shown = ExpressionInfo.FromString(bool.TrueString.ToLower());
					var hidden = ExpressionInfo.FromString(bool.FalseString.ToLower());
					ExpressionInfo value = AreCenterPointsShown(polygonLayer) ? shown : hidden;
					polygonLayer.CenterPointTemplate.HiddenProperty.SetValue(polygonLayer.CenterPointTemplate, value);
					invokeArgs = null;
					return CommandStatus.NoError;
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x310, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnCenterPointProperties(ICollection args, out ICollection invokeArgs)
				{
					var selectedItem = designer.SelectedItem as PolygonLayerDesigner;
					if (selectedItem != null)
					{
						// Opens the editor for the center-point sub-designer only when a polygon
						// layer is selected. ShowUI then also requires that the component has a
						// site.
						this.ShowUI(selectedItem.CenterPoint);
					}
					invokeArgs = null;
					return CommandStatus.NoError;
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x308, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnLayerData(ICollection args, out ICollection invokeArgs)
				{
					// The wait cursor covers the possibly slow opening of the layer-data editor.
					// Cursor.Default is restored afterwards, not the earlier cursor.
					Cursor.Current = Cursors.WaitCursor;
					VectorLayerDesigner layer = designer.SelectedItem as VectorLayerDesigner;
					if (layer != null)
					{
						ShowUI(layer.LayerData);
					}
					Cursor.Current = Cursors.Default;
					invokeArgs = null;
					return CommandStatus.NoError;
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x307, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnEmbedTiles(ICollection args, out ICollection invokeArgs)
				{
					Cursor.Current = Cursors.WaitCursor;
					var layer = designer.SelectedItem as TileLayerDesigner;
					if (layer != null)
					{
						// Switching the source to Embedded is all this command does. Copying the
						// tiles happens in whatever handles that source change on the layer
						// designer.
						layer.Source = TileLayerDesigner.TileLayerSource.Embedded;
					}
					Cursor.Current = Cursors.Default;
					invokeArgs = null;
					return CommandStatus.NoError;
				}

				/// <summary>
				/// Shared by the two embed commands. The target layer is resolved the same way as
				/// for delete: args[0] when present, else the selection. The visibility value
				/// decides whether all data or only visible data is embedded.
				/// </summary>
				private CommandStatus EmbedSpatialData(ICollection args, VectorLayerDesigner.SpatialDataVisibility visibility)
				{
					Cursor.Current = Cursors.WaitCursor;
					try
					{
						var layer = (args != null ? ((object[])args)[0] : designer.SelectedItem) as VectorLayerDesigner;
						if (layer != null)
						{
							layer.EmbedSpatialData(visibility);
						}
					}
					finally
					{
						// The cursor is reset in finally, so an exception while embedding does not
						// leave the wait cursor showing.
						Cursor.Current = Cursors.Default;
					}
				
					return CommandStatus.NoError;
				}

				/// <summary>
				/// The layer designer is created and sited before it is added, so its wizard can
				/// resolve services through the map component. If the dialog is cancelled, the
				/// instance is simply dropped and the model stays unchanged.
				/// </summary>
				private CommandStatus AddLayer<T>()
				{
					var layer = designer.Layers.CreateInstance(typeof(T));

					layer.Site = new ItemSite(this.Component as IComponent, layer, string.Empty);

					// Tile layers run their own wizard. Vector layers run the wizard of their
					// LayerData sub-designer instead, which sets up their data source.
					IWizardProvider wizardProvider = layer;
					var vectorLayer = layer as VectorLayerDesigner;
					if(vectorLayer != null)
					{
						wizardProvider = vectorLayer.LayerData;
					}
					if (ShowSmartDialog(wizardProvider) == DialogResult.OK)
					{
						designer.InsertMapLayer(layer);
					}
					
					return CommandStatus.NoError;
				}

				/// <summary>
				/// Installs the provider's wizard as the smart panel's current group and shows the
				/// panel host modally. The cast requires CreateWizard to return a WizardGroup. The
				/// host's own ShowDialog is used only when no IUIService is available.
				/// </summary>
				private DialogResult ShowSmartDialog(IWizardProvider wizardProvider)
				{
					var site = this.Component.Site;
					var service = (DesignerActionPanelManager)site.GetService(typeof (DesignerActionPanelManager));
					var host = service.DesignerActionPanelHost;
					
					host.SmartPanelControl.WizardGroup = (WizardGroup)wizardProvider.CreateWizard();

					var uiService = site.GetService(typeof(IUIService)) as IUIService;
					if (uiService == null)
					{
						return host.ShowDialog();
					}
					return uiService.ShowDialog(host);
				}

				[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x304, "UpdateSelectedItemCommandStatus")]
				public CommandStatus OnEditMapLayer(ICollection args,
					out ICollection invokeArgs)
				{
					invokeArgs = null;
					// Same target resolution as the other layer commands. A null or non-layer
					// target is a no-op that still reports NoError.
					var layer = (args != null ? ((object[])args)[0] : designer.SelectedItem)as LayerDesigner;
					if (layer != null)
					{
						this.ShowUI(layer);
					}
					return CommandStatus.NoError;
				}

				/// <summary>
				/// Handles the standard delete command while the map is in focus. The selected map
				/// layer is removed instead of the whole report item.
				/// </summary>
				[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x11, "UpdateDeleteCommandStatus")]
				public CommandStatus OnDelete(ICollection args, out ICollection invokeArgs)
				{
					invokeArgs = null;
					var layer = designer.SelectedItem as LayerDesigner;
					if(layer != null)
					{
						designer.StartComponentUpdate();
						try
						{
							designer.DeleteMapLayer(layer);
						}
						finally
						{
							designer.EndComponentUpdate();
						}
					}
					return CommandStatus.NoError;
				}

				/// <summary>
				/// Does nothing for a null or unsited component, or when no DesignerActionUIService
				/// is registered.
				/// </summary>
				private void ShowUI(IComponent component)
				{
					if(component != null && component.Site != null)
					{
						var uiService = this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (uiService != null)
						{
							uiService.ShowUI(component);
						}
					}
				}

				/// <summary>
				/// Computes visibility, enabled state and check mark in two passes. The first pass
				/// decides whether the current selection suits the command. The second turns that
				/// into visible and enabled flags. Commands not listed in the first switch keep
				/// isCompatibleItem false.
				/// </summary>
				private CommandState UpdateSelectedItemCommandStatus(int commandId)
				{
					bool isChecked = false;
					
					var isCompatibleItem = false;
					
					switch (commandId)
					{
						case 0x300:
						case 0x301:
						case 0x302:
						case 0x303:
						case 0x304:
						case 0x305:
							// The edit and delete layer commands (0x304, 0x305) share this test
							// and later fall into the default branch, so they are visible and
							// enabled only while a layer is selected.
							isCompatibleItem = designer.SelectedItem is LayerDesigner;
							break;
						case 0x306:
						case 0x311:
						case 0x312:
							isCompatibleItem = IsCompatibleItemForSpatialDataEmbeding(designer.SelectedItem);
							break;
						case 0x309:
							{
								var polygonLayer = designer.SelectedItem as PolygonLayerDesigner;
								isCompatibleItem = polygonLayer != null;
								// The toggle command shows as checked exactly when the selected
								// polygon layer's center points are shown.
								isChecked = isCompatibleItem && AreCenterPointsShown(polygonLayer);
								break;
							}
						case 0x310:
							isCompatibleItem = designer.SelectedItem is PolygonLayerDesigner;
							break;
						case 0x307:
							isCompatibleItem = designer.SelectedItem is TileLayerDesigner;
							break;
						case 0x308:
							isCompatibleItem = designer.SelectedItem is VectorLayerDesigner;
							break;
						}

					bool visible;
					bool enabled;
					switch (commandId)
					{
						case 0x300:
						case 0x301:
						case 0x302:
						case 0x303:
							// The add-layer commands are inverted: they appear only when no layer
							// is selected, and they are always enabled.
							visible = !isCompatibleItem;
							enabled = true;
							break;
						case 0x306:
							visible = isCompatibleItem;
							// Single-layer embedding stays visible for any layer that is not yet
							// embedded. It is disabled when the data-set spatial field is an
							// expression.
							enabled = isCompatibleItem && !IsDataSetSpatialFieldExpression(designer.SelectedItem);
							break;
						case 0x310:
							visible = isCompatibleItem;
							// Center-point properties are enabled only while the center points are
							// shown. The cast is safe here because isCompatibleItem already proved
							// the type.
							enabled = isCompatibleItem && AreCenterPointsShown((PolygonLayerDesigner)designer.SelectedItem);
							break;
						default:
							visible = isCompatibleItem;
							enabled = isCompatibleItem;
							break;
					}
		
					return new CommandState(visible, enabled, isChecked);
				}

				/// <summary>
				/// True only for a vector layer that has spatial data whose source type is anything
				/// other than Embedded. Every other case, including null, returns false.
				/// </summary>
				private static bool IsCompatibleItemForSpatialDataEmbeding(IComponent component)
				{
					var vectorLayer = component as VectorLayerDesigner;
					if (vectorLayer != null)
					{
						if (vectorLayer.SpatialData != null)
						{
							return vectorLayer.SpatialData.Type != VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded;
						}
					}
					return false;
				}

				/// <summary>
				/// False for non-vector layers, for layers without spatial data, and when no
				/// data-set spatial field is set. Otherwise it reports whether that field is an
				/// expression.
				/// </summary>
				public static bool IsDataSetSpatialFieldExpression(IComponent component)
				{
					var vectorLayer = component as VectorLayerDesigner;
					if (vectorLayer != null)
					{
						if (vectorLayer.SpatialData != null)
						{
							if (vectorLayer.SpatialData.DataSetSpatialField != null)
							{
								return vectorLayer.SpatialData.DataSetSpatialField.IsExpression;
							}
						}
					}
					return false;
				}

				private CommandState UpdateDeleteCommandStatus(int commandId)
				{
					// Delete stays visible whenever the map adorner is visible, but is enabled
					// only with a layer selected.
					var enabled = designer.SelectedItem is LayerDesigner;
					return new CommandState(designer.AdornerVisible, enabled, false);
				}

				/// <summary>
				/// Points count as shown unless the Hidden value equals the expression true. An
				/// unset or false Hidden therefore means shown.
				/// </summary>
				private static bool AreCenterPointsShown(PolygonLayerDesigner polygonLayer)
				{
					var shown = ExpressionInfo.FromString(true.ToString().ToLower());
					var areCenterPointsShown = !object.Equals(polygonLayer.CenterPointTemplate.HiddenProperty.GetValue(polygonLayer.CenterPointTemplate), shown);
					return areCenterPointsShown;
				}
			}
		/// <summary>
		/// Looks services up in the supplied dictionary first and falls back to the parent provider
		/// for every other type. Both arguments are required and checked in the constructor.
		/// </summary>
		private class MapServiceProvider : IServiceProvider
			{
				private readonly IServiceProvider _parent;
				private readonly IDictionary<Type, object> _services;

				public MapServiceProvider(IServiceProvider parent, IDictionary<Type, object> services)
				{
					if(parent == null)
					{
						throw new ArgumentNullException("parent");
					}
					if(services == null)
					{
						throw new ArgumentNullException("services");
					}

					_parent = parent;
					_services = services;
				}

				public object GetService(Type serviceType)
				{
					object result;
					return _services.TryGetValue(serviceType, out result) ? result : _parent.GetService(serviceType);
				}
			}

		/// <summary>
		/// Applies marker defaults to a layer by its runtime type. Tile and line layers are left
		/// untouched.
		/// </summary>
		internal static class DefaultStyles
			{
				private static void Process<TValue>(object component, Action<TValue> processor) where TValue : class
				{
					var value = component as TValue;
					if(value != null)
					{
						processor(value);
					}
				}

				public static void Apply(MapLayer layer)
				{
					// Point layers get circle markers.
					Process(layer, (MapPointLayer l) => { l.MapPointTemplate.MapMarker = new MapMarker { MapMarkerStyle = ExpressionInfo.FromString(MapMarkerStyle.Circle.ToString()) }; });
					Process(layer, (MapPolygonLayer l) =>
						{
							// Polygon layers get circle center-point markers that start hidden.
							// The lower-case true matches the form used by the show-center-points
							// toggle.
							l.MapCenterPointTemplate.MapMarker = new MapMarker { MapMarkerStyle = ExpressionInfo.FromString(MapMarkerStyle.Circle.ToString())};
							l.MapCenterPointTemplate.Hidden = ExpressionInfo.FromString(bool.TrueString.ToLower());
						});
				}
			}

		internal enum MoveDirection
			{
				Left,
				Right,
				Up,
				Down
			}

		/// <summary>
		/// Wraps the Map model in designer objects and property descriptors. The descriptors it
		/// stores are used later by MapDesigner for ShadowProperties and UpdateProperty.
		/// </summary>
		sealed class DesignerImpl : ItemDesignerBase
			{
				private readonly Map _map;
				private ColorScaleDesigner _colorScale;
				private DistanceScaleDesigner _distanceScale;
				private ViewportDesigner _viewport;

				public DesignerImpl(Map report, MapDesigner designer)
				{
					_map = report;
					Site = report.Site;
					// Each `??` with assignment both creates the missing model object and stores
					// it on the map. After construction, the map always has a color scale,
					// distance scale, viewport and page break.
					_colorScale = new ColorScaleDesigner(report.MapColorScale ?? (report.MapColorScale = new MapColorScale()));
					_distanceScale = new DistanceScaleDesigner(report.MapDistanceScale ?? (report.MapDistanceScale = new MapDistanceScale()));
					_viewport = new ViewportDesigner(report.MapViewport ?? (report.MapViewport = new MapViewport()));
					PageBreak = new PageBreakDesigner(report.PageBreak ?? (report.PageBreak = new PageBreak()));
					Titles = MapTitleCollection.New(report);
					Legends = LegendCollection.New(report);
					// Unlike the title and legend collections, the layer collection also receives
					// the MapDesigner and the site, so its layer designers can reach the owning
					// map designer.
					Layers = LayerCollection.New(report, designer, Site);

					// Only some of the returned descriptors are kept. The anti-aliasing ones are
					// exposed by MapDesigner, and the element descriptors are used by
					// UpdateProperty to swap whole sub-objects.
					AntiAliasingProperty = AddProperty(report, (Map x) => x.AntiAliasing, Categories.Appearance);
					TextAntiAliasingQualityProperty = AddProperty(report, (Map x) => x.TextAntiAliasingQuality, Categories.Appearance);
					AddProperty(report, (Map x) => x.ShadowIntensity, Categories.Appearance);
					AddProperty(report, (Map x) => x.MaximumSpatialElementCount, Categories.Spatial);
					AddProperty(report, (Map x) => x.MaximumTotalPointCount, Categories.Spatial);
					AddProperty(report, (Map x) => x.TileLanguage, Categories.International, new TypeConverterAttribute(typeof(LanguageExpressionInfoConverter)));
					AddProperty(report, (Map x) => x.AccessibleDescription, Categories.Misc, new DescriptionAttribute(DesignResources.Ddr.Resources.PropertyAccessibleDescriptionDescription));

					// These descriptors target this DesignerImpl rather than the Map. Setting them
					// goes through the private setters below, which also write the wrapped model
					// object back into the map.
					ColorScaleProperty = AddProperty(this, (DesignerImpl x) => x.ColorScale, Categories.Elements);
					DistanceScaleProperty = AddProperty(this, (DesignerImpl x) => x.DistanceScale, Categories.Elements);
					ViewportProperty = AddProperty(this, (DesignerImpl x) => x.Viewport, Categories.Elements);
					AddProperty(this, (DesignerImpl x) => x.PageBreak, Categories.General);
					TitlesProperty = AddProperty(this, (DesignerImpl x) => x.Titles, Categories.Elements);
					LegendsProperty = AddProperty(this, (DesignerImpl x) => x.Legends, Categories.Elements);
					LayersProperty = AddProperty(this, (DesignerImpl x) => x.Layers, Categories.Elements);

					Style = new StyleDesigner(report.Style, report);
					// Switches the style designer to its RDL 2008 mode before the style properties
					// are registered.
					Style.SetRdl2008();

					RegisterStyles(this, Style, Styles.BorderStyle, Styles.BorderWidth, Styles.BorderColor, Styles.BackgroundColor, Styles.BackgroundGradientType, Styles.BackgroundGradientEndColor, Styles.Calendar, Styles.Language, Styles.NumeralLanguage, Styles.Direction, Styles.NumeralVariant);
				}

				public PropertyDescriptor AntiAliasingProperty { get; private set; }
				public PropertyDescriptor TextAntiAliasingQualityProperty { get; private set; }
				public PropertyDescriptor ColorScaleProperty { get; private set; }
				public PropertyDescriptor DistanceScaleProperty { get; private set; }
				public PropertyDescriptor ViewportProperty { get; private set; }
				public PropertyDescriptor LayersProperty { get; private set; }
				public PropertyDescriptor TitlesProperty { get; private set; }
				public PropertyDescriptor LegendsProperty { get; private set; }
				public StyleDesigner Style { get; private set; }

				/// <summary>
				/// Replacing a scale or viewport designer also replaces the Map's model object with
				/// the new designer's RomObject, so the designer and the model never drift apart.
				/// </summary>
				public ColorScaleDesigner ColorScale { get { return _colorScale; } private set { _colorScale = value; _map.MapColorScale = (MapColorScale)value.RomObject; } }
				public DistanceScaleDesigner DistanceScale { get { return _distanceScale; } private set { _distanceScale = value; _map.MapDistanceScale = (MapDistanceScale)value.RomObject; } }
				public ViewportDesigner Viewport { get { return _viewport; } private set { _viewport = value; _map.MapViewport = (MapViewport)value.RomObject; } }
				public ItemDesignerBase PageBreak { get; private set; }
				public MapTitleCollection Titles { get; private set; }
				public LegendCollection Legends { get; private set; }
				public LayerCollection Layers { get; private set; }

				/// <summary>
				/// Exposes the break location, disabled flag and page-number reset of the map's
				/// PageBreak as flat properties.
				/// </summary>
				private sealed class PageBreakDesigner : ItemDesignerBase
				{
					public PageBreakDesigner(PageBreak pageBreak)
					{
						AddProperty(pageBreak, x => x.BreakLocation);
						AddProperty(pageBreak, x => x.Disabled);
						AddProperty(pageBreak, x => x.ResetPageNumber);
					}
				}
			}

		/// <summary>
		/// Geometry family of an ESRI record. Unknown covers shapes that are not points, curves or
		/// surfaces, including their multi forms.
		/// </summary>
		private enum SpatialType
			{
				Unknown,
				Point,
				Line,
				Polygon,
			}
		/// <summary>
		/// Applies default appearance to a model element and returns the same element, so the call
		/// can sit inline in an object creation.
		/// </summary>
		private interface IMapStyle
			{
				TElement Stylize<TElement>(TElement element);
			}

		private static class StyleFactory
			{
				public static IMapStyle Create()
				{
					return new DefaultStyle();
				}
			}

		/// <summary>
		/// Dispatches on the element's runtime type to a fixed set of literal settings. Types it
		/// does not handle pass through unchanged.
		/// </summary>
		private class DefaultStyle : IMapStyle
			{
				public TElement Stylize<TElement>(TElement element)
				{
					Apply((Map item) => { Stylize(item); }, element);
					Apply((MapTitle item) => { Stylize(item); }, element);
					Apply((MapLegend item) => { Stylize(item); }, element);
					Apply((MapViewport item) => { Stylize(item); }, element);
					Apply((MapColorScale item) => { Stylize(item); }, element);
					Apply((MapDistanceScale item) => { Stylize(item); }, element);
					return element;
				}

				/// <summary>
				/// Calls processor only when the value can be cast to TValue, so at most one
				/// Stylize overload runs for a given element.
				/// </summary>
				private static void Apply<TValue>(Action<TValue> processor, object value) where TValue : class
				{
					var typedValue = value as TValue;
					if(typedValue != null)
					{
						processor(typedValue);
					}
				}

				/// <summary>
				/// The Map is a designer component whose style values are reached through its own
				/// property descriptors, so it goes through StylizeComponent. Every other element
				/// type is set by reflection.
				/// </summary>
				private static void Stylize(Map target)
				{
					var settings = new Settings<Map>
						{
							{x => x.Style.BackgroundColor, "#9FB7C1"},
							{x => x.Style.BackgroundGradientType, "TopBottom"},
							{x => x.Style.BackgroundGradientEndColor, "#61818C"}
						};
					StylizeComponent(target, settings);
				}

				/// <summary>
				/// Enum-valued entries use ConvertEnum to produce the enum member name. Each string
				/// is later converted to the property's own type by Stylize.
				/// </summary>
				private static void Stylize(MapViewport target)
				{
					var settings = new Settings<MapViewport>
						{
							{x => x.LeftMargin, "20pt"},
							{x => x.RightMargin, "0pt"},
							{x => x.TopMargin, "2pt"},
							{x => x.BottomMargin, "20pt"},
							{x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.TopBottom)},
							{x => x.Style.BackgroundColor, "#DFE3E6"},
							{x => x.Style.BackgroundGradientEndColor, "#D3D7DA"},
							{x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.Solid)},
							{x => x.Style.BorderColor.Default, "White"},
							{x => x.Style.ShadowOffset, "1pt"},
							{x => x.MapMeridians.ShowLabels, bool.TrueString},
							{x => x.MapMeridians.Style.BorderColor.Default, "#C3CAD0"},
							{x => x.MapMeridians.Style.FontFamily, "Verdana"},
							{x => x.MapMeridians.Style.FontSize, "8pt"},
							{x => x.MapMeridians.Style.Format, "#°E;#°W;0°"},
							{x => x.MapMeridians.Style.Color, "#5E5E5E"},
							{x => x.MapParallels.ShowLabels, bool.TrueString},
							{x => x.MapParallels.Style.BorderColor.Default, "#C3CAD0"},
							{x => x.MapParallels.Style.FontFamily, "Verdana"},
							{x => x.MapParallels.Style.FontSize, "8pt"},
							{x => x.MapParallels.Style.Format, "#°N;#°S;0°"},
							{x => x.MapParallels.Style.Color, "#5E5E5E"}
						};
					Stylize(target, settings);
				}

				private static void Stylize(MapTitle target)
				{
					var settings = new Settings<MapTitle>
						{
							{x => x.LeftMargin, "2pt"},
							{x => x.RightMargin, "2pt"},
							{x => x.TopMargin, "2pt"},
							{x => x.BottomMargin, "2pt"},
							{x => x.Style.BackgroundColor, "#00FFFFFF"},
							{x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.None)},
							{x => x.Style.BorderColor.Default, "Gray"},
							{x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None)},
							{x => x.Style.FontFamily, "Verdana"},
							{x => x.Style.FontSize, "20pt"},
							{x => x.Style.FontWeight, ConvertEnum(FontWeight.Bold)},
							{x => x.Style.Color, "White"},
							{x => x.Style.ShadowOffset, "0pt"}
						};
					Stylize(target, settings);
				}

				private static void Stylize(MapLegend target)
				{
					var settings = new Settings<MapLegend>
						{
							{x => x.LeftMargin, "0pt"},
							{x => x.RightMargin, "2pt"},
							{x => x.TopMargin, "2pt"},
							{x => x.BottomMargin, "2pt"},
							{x => x.Style.BackgroundColor, "#BDBDBD"},
							{x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.None)},
							{x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None)},
							{x => x.Style.FontFamily, "Verdana"},
							{x => x.Style.Color, "#5E5E5E"},
							{x => x.Style.ShadowOffset, "1pt"},
							{x => x.MapLegendTitle.Style.BackgroundColor, "#00FFFFFF"},
							{x => x.MapLegendTitle.Style.FontFamily, "Verdana"},
							{x => x.MapLegendTitle.Style.FontSize, "12pt"},
							{x => x.MapLegendTitle.Style.FontWeight, ConvertEnum(FontWeight.Bold)},
							{x => x.MapLegendTitle.Style.Color, "#5E5E5E"}
						};
					Stylize(target, settings);
				}

				private static void Stylize(MapColorScale target)
				{
					var settings = new Settings<MapColorScale>
						{
							{x => x.LeftMargin, "0pt"},
							{x => x.RightMargin, "0pt"},
							{x => x.TopMargin, "0pt"},
							{x => x.BottomMargin, "0pt"},
							{x => x.TickMarkLength, "2pt"},
							{x => x.ColorBarBorderColor, "#5e5e5e"},
							{x => x.HideEndLabels, false.ToString()},
							{x => x.NoDataText, "No data"},
							{x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.None)},
							{x => x.Style.BackgroundColor, "White"},
							{x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None)},
							{x => x.Style.BorderColor.Default, "#5e5e5e"},
							{x => x.Style.FontFamily, "Verdana"},
							{x => x.Style.Format, "#,##0.##"},
							{x => x.Style.Color, "#5e5e5e"},
							{x => x.Style.ShadowOffset, "1pt"},
							{x => x.MapColorScaleTitle.Style.FontFamily, "Verdana"},
							{x => x.MapColorScaleTitle.Style.FontSize, "10pt"},
							{x => x.MapColorScaleTitle.Style.FontWeight, ConvertEnum(FontWeight.Bold)},
							{x => x.MapColorScaleTitle.Style.Color, "#5E5E5E"}
						};
					Stylize(target, settings);
				}

				private static void Stylize(MapDistanceScale target)
				{
					var settings = new Settings<MapDistanceScale>
						{
							{x => x.LeftMargin, "0pt"},
							{x => x.RightMargin, "0pt"},
							{x => x.TopMargin, "0pt"},
							{x => x.BottomMargin, "0pt"},
							{x => x.ScaleColor, "#b4b4b4"},
							{x => x.ScaleBorderColor, "#b4b4b4"},
							{x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.None)},
							{x => x.Style.BackgroundColor, "White"},
							{x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None)},
							{x => x.Style.BorderColor.Default, "Gray"},
							{x => x.Style.FontFamily, "Verdana"},
							{x => x.Style.FontSize, "10pt"},
							{x => x.Style.Color, "#5E5E5E"},
							{x => x.Style.ShadowOffset, "0pt"}
						};
					Stylize(target, settings);
				}

				/// <summary>
				/// Maps a property-path lambda to its raw value. It exists so the setting blocks
				/// can use collection-initializer syntax.
				/// </summary>
				private class Settings<TElement> : Dictionary<Expression<Func<TElement, object>>, object>
				{
				}

				/// <summary>
				/// Walks each lambda path through the live object graph and sets its leaf property.
				/// For x =&gt; x.Style.BackgroundColor, Traverse yields BackgroundColor then Style.
				/// The reversed chain is therefore [Style, BackgroundColor]: owner becomes
				/// target.Style, and BackgroundColor is set on it. Every intermediate object on the
				/// path must already exist, because GetValue returning null would make SetValue
				/// fail.
				/// </summary>
				private static void Stylize<T>(T target, IDictionary<Expression<Func<T, object>>, object> parameters)
				{
					foreach (var parameter in parameters)
					{
						Expression<Func<T, object>> property = parameter.Key;
						object value = parameter.Value;
						object owner = target;

						PropertyInfo targetProperty = null;
						// A lambda that is not a property access gives an empty chain.
						// targetProperty then stays null, and the entry is skipped below.
						PropertyInfo[] chain = Traverse(property).Reverse().OfType<PropertyInfo>().ToArray();
						for (int i = 0; i < chain.Length; i++)
						{
							targetProperty = chain[i];
							if (targetProperty == null)
							{
								break;
							}
							// Only the properties before the last one are dereferenced. The last
							// one is the property to set.
							if (i < chain.Length - 1)
							{
								owner = targetProperty.GetValue(owner, null);
							}
						}

						if (targetProperty == null)
						{
							continue;
						}

						// The value goes through the property type's TypeDescriptor converter when
						// that converter accepts its runtime type, such as parsing "20pt" or a
						// color string. Otherwise, including when the value is null, it goes
						// through StringExpressionInfoConverter.
						System.ComponentModel.TypeConverter converter = TypeDescriptor.GetConverter(targetProperty.PropertyType);
						if (value != null && converter.CanConvertFrom(value.GetType()))
						{
							value = converter.ConvertFrom(value);
						}
						else
						{
							var valueConverter = new StringExpressionInfoConverter();
							value = valueConverter.ConvertFrom(value);
						}
						targetProperty.SetValue(owner, value, null);
					}
				}

				/// <summary>
				/// Sets the values through the component's TypeDescriptor properties. Entries are
				/// matched by the leaf member name of each lambda only, so x =&gt;
				/// x.Style.BackgroundColor updates the descriptor named BackgroundColor. Names with
				/// no matching descriptor are skipped without error.
				/// </summary>
				private static void StylizeComponent<T>(T target, IDictionary<Expression<Func<T, object>>, object> parameters) where T : IComponent
				{
					var properties = TypeDescriptor.GetProperties(target)
												   .OfType<PropertyDescriptor>()
												   .ToDictionary(x => x.Name, x => x);

					foreach (var parameter in parameters)
					{
						var name = Traverse(parameter.Key).First().Name;
						object value = parameter.Value;

						PropertyDescriptor property;
						if (properties.TryGetValue(name, out property))
						{
							IComponent component = (IComponent)target;
							// For a report item, the conversion context is built around its
							// designer obtained from the designer host. The report item itself is
							// used only when no host is available.
							if (component is ReportItem)
							{
								var host = target.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
								if (host != null)
								{
									component = host.GetDesigner(target) as IComponent;
								}
							}
							var targetSite = new StyleDesigner.StyleTypeDescriptorContext(component, property);
							property.SetValue(null, property.Converter != null ? property.Converter.ConvertFrom(targetSite, null, value) : value);
						}
					}
				}

				/// <summary>
				/// Yields the member of each step of a member-access chain, starting from the
				/// outermost access and moving toward the lambda parameter. It stops at the first
				/// non-member expression.
				/// </summary>
				private static IEnumerable<MemberInfo> Traverse(Expression method)
				{
					var target = GetMemberInfo(method);
					for (; target != null; target = target.Expression as MemberExpression)
					{
						yield return target.Member;
					}
				}

				/// <summary>
				/// Unwraps the Convert node that the object-typed lambda body can contain and
				/// returns the inner member access. Any other body shape gives null.
				/// </summary>
				private static MemberExpression GetMemberInfo(Expression method)
				{
					var lambda = method as LambdaExpression;
					if (lambda == null) return null;

					MemberExpression memberExpr = null;
					if (lambda.Body.NodeType == ExpressionType.Convert)
					{
						memberExpr = ((UnaryExpression) lambda.Body).Operand as MemberExpression;
					}
					else if(lambda.Body.NodeType == ExpressionType.MemberAccess)
					{
						memberExpr = lambda.Body as MemberExpression;
					}
					return memberExpr;
				}
			}

		/// <summary>
		/// Non-null only between StartComponentUpdate and EndComponentUpdate, which the layer
		/// delete actions wrap around their removal.
		/// </summary>
		ComponentUpdate IComponentUpdateProvider.ComponentUpdate { get { return _componentUpdate; } }

		protected internal override bool IsAllowedInsideReportPart { get; }

		private ComponentUpdate _componentUpdate;
		private MapUi _mapUi;
		private DesignTimeMap _designTimeMap;
		private DesignerImpl _designer;

		/// <summary>
		/// Registers the map's default design size with the culture service once per type, if that
		/// service exists.
		/// </summary>
		static MapDesigner()
		{
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null)
			{
				cultureService.AddPreferableComponentSize(typeof(MapDesigner), new DesignSize(cultureService.MapDefaultWidth, cultureService.MapDefaultHeight));
			}
		}

		private void StartComponentUpdate()
		{
			_componentUpdate = new ComponentUpdate(Component);
		}

		/// <summary>
		/// Must follow a StartComponentUpdate, because calling it without one dereferences a null
		/// _componentUpdate.
		/// </summary>
		private void EndComponentUpdate()
		{
			_componentUpdate.Dispose();
			_componentUpdate = null;
		}

		/// <summary>
		/// Adds the layer inside a designer transaction on the map's site, so the change is
		/// recorded as one undoable unit.
		/// </summary>
		private void InsertMapLayer(LayerDesigner layer)
		{
			DesignerTransactionRunner.Invoke(ReportItem.Site, () => _designer.Layers.AddWithNotify(layer));
		}

		private void DeleteMapLayer(LayerDesigner layer)
		{
			DesignerTransactionRunner.Invoke(ReportItem.Site, () => _designer.Layers.RemoveWithNotify(layer));
		}

		/// <summary>
		/// Copies the tiles the design-time map has already loaded into the layer as embedded
		/// tiles. If none are loaded, it returns early and any tiles already embedded stay in
		/// place. Otherwise the existing tiles are cleared and all replacements are added inside
		/// one transaction.
		/// </summary>
		internal void EmbedTiles(TileLayerDesigner layer)
		{
			var tileLayer = (MapTileLayer)layer.Component;
			var tiles = DesignTimeMap.GetLoadedTiles(tileLayer).ToArray();
			if (tiles.Length == 0)
			{
				return;
			}
			StartTransaction();
			try
			{
				layer.Tiles.Clear();
				foreach (MapTile tile in tiles)
				{
					layer.Tiles.AddWithNotify(new TileLayerDesigner.TileDesigner(tile));
				}
			}
			finally
			{
				EndTransaction();
			}
		}

		internal void ResetEmbededTiles(TileLayerDesigner layer)
		{
			StartTransaction();
			try
			{
				// The tiles are copied to a list first, because removing from the collection while
				// enumerating it would change it during the loop.
				foreach (var tile in ((IEnumerable<TileLayerDesigner.TileDesigner>)layer.Tiles).ToList())
				{
					layer.Tiles.RemoveWithNotify(tile);
				}
			}
			finally
			{
				EndTransaction();
			}
		}

		/// <summary>
		/// Refreshes embedded tiles by dropping and re-copying them. It does nothing for layers
		/// whose source is not Embedded.
		/// </summary>
		internal void ReembedTiles(TileLayerDesigner layer)
		{
			if (layer.Source == TileLayerDesigner.TileLayerSource.Embedded)
			{
				ResetEmbededTiles(layer);
				EmbedTiles(layer);
			}
		}

		protected internal override bool CanBeReportPart()
		{
			return false;
		}

		/// <summary>
		/// Loads decoded ESRI records into an existing vector layer of the matching kind. Only
		/// records whose geometry matches the layer are used. A vector designer of any other kind
		/// throws NotSupportedException.
		/// </summary>
		internal static void InitializeLayer(VectorLayerDesigner target, IEnumerable<EsriRecord> data)
		{
			if (target is PolygonLayerDesigner)
			{
				FillLayer<MapPolygon, PolygonLayerDesigner.PolygonDesigner>(target, ((VectorLayerDesigner.PolygonLayerSpatialDataDesigner)target.SpatialData).Polygons, data, SpatialType.Polygon);
			}
			else if (target is LineLayerDesigner)
			{
				FillLayer<MapLine, LineLayerDesigner.LineDesigner>(target, ((VectorLayerDesigner.LineLayerSpatialDataDesigner)target.SpatialData).Lines, data, SpatialType.Line);
			}
			else if (target is PointLayerDesigner)
			{
				FillLayer<MapPoint, PointLayerDesigner.PointDesigner>(target, ((VectorLayerDesigner.PointLayerSpatialDataDesigner)target.SpatialData).Points, data, SpatialType.Point);
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Null or non-matching input leaves the layer untouched. Otherwise the field definitions
		/// are taken from the first matching record, and the layer's elements are replaced
		/// wholesale, both with change notification. This assumes every matching record shares that
		/// first record's field layout.
		/// </summary>
		private static void FillLayer<T, TD>(VectorLayerDesigner layer, DesignCollection<T, TD> targetCollection, IEnumerable<EsriRecord> source, SpatialType type)
			where T : MapSpatialElement
			where TD : class, IItemDesigner<T>
		{
			if (source == null)
			{
				return;
			}
			var items = (from record in source
						 where ResolveSpatialType(record) == type
						 select new { record, element = CreateSpatialElement(record) }).ToArray();
			if (items.Length == 0)
			{
				return;
			}

			layer.FieldDefinitions.ReplaceAllWithNotify(GetFieldDefinitions(items[0].record));
			targetCollection.ReplaceAllWithNotify(items.Select(x => (T)x.element));
		}

		/// <summary>
		/// Builds a new model layer whose kind is fixed by the first record. Later records of
		/// another geometry are skipped. For example, [polygon, point, polygon] gives a polygon
		/// layer with two polygons. An empty source returns null, and an Unknown first record
		/// throws NotSupportedException from the overload below.
		/// </summary>
		private static MapLayer CreateLayer(IEnumerable<EsriRecord> source)
		{
			SpatialType type = SpatialType.Unknown;
			MapLayer target = null;

			foreach (EsriRecord record in source)
			{
				SpatialType current = ResolveSpatialType(record);

				if (target == null)
				{
					type = current;
					target = CreateLayer(record, current);
				}

				if (current == type)
				{
					var element = CreateSpatialElement(record);
					switch (type)
					{
						case SpatialType.Polygon:
							((MapPolygonLayer)target).MapPolygons.Add((MapPolygon)element);
							break;
						case SpatialType.Line:
							((MapLineLayer)target).MapLines.Add((MapLine)element);
							break;
						case SpatialType.Point:
							((MapPointLayer)target).MapPoints.Add((MapPoint)element);
							break;
					}
				}
			}

			return target;
		}

		/// <summary>
		/// Names are fixed as PolygonLayer1, LineLayer1 or PointLayer1, and field definitions come
		/// from this one record. Unknown types throw.
		/// </summary>
		private static MapLayer CreateLayer(EsriRecord record, SpatialType type)
		{
			switch (type)
			{
				case SpatialType.Polygon:
					var polygonLayer = new MapPolygonLayer
					{
						Name = "PolygonLayer1",
					};
					polygonLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));
					return polygonLayer;

				case SpatialType.Line:
					var lineLayer = new MapLineLayer
					{
						Name = "LineLayer1",
					};
					lineLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));
					return lineLayer;

				case SpatialType.Point:
					var pointLayer = new MapPointLayer
					{
						Name = "PointLayer1",
					};
					pointLayer.MapFieldDefinitions.AddRange(GetFieldDefinitions(record));
					return pointLayer;

				default:
					throw new NotSupportedException();
			}
		}

		private static IEnumerable<MapFieldDefinition> GetFieldDefinitions(EsriRecord source)
		{
			// A record without attribute data yields no field definitions.
			return source.Data != null ? source.Data.Fields.Select(x => new MapFieldDefinition { Name = x.Name, DataType = GetMapDataType(x.Type) }) : Enumerable.Empty<MapFieldDefinition>();
		}

		private static SpatialType ResolveSpatialType(EsriRecord record)
		{
			GeoShape shape = record.Shape;
			if (shape is GeoPoint || shape is GeoMultiPoint)
				return SpatialType.Point;
			if (shape is GeoCurve || shape is GeoMultiLineString)
				return SpatialType.Line;
			if (shape is GeoSurface || shape is GeoMultiPolygon)
				return SpatialType.Polygon;
			return SpatialType.Unknown;
		}

		/// <summary>
		/// Creates the element matching the record's geometry and stores the shape as base64
		/// well-known binary in big-endian order. Each attribute is copied as a name and value
		/// pair, with the value formatted as an invariant-culture string.
		/// </summary>
		private static MapSpatialElement CreateSpatialElement(EsriRecord record)
		{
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
			mapSpatialElement.VectorData = WkCoder.ToBase64String(record.Shape, WkCoder.WkbByteOrder.BigEndian);
			if (record.Data != null)
			{
				mapSpatialElement.MapFields.AddRange(record.Data.Fields.Select(x => new MapField {Name = x.Name, Value = record.Data.GetInvariantString(x.Ordinal)}));
			}
			return mapSpatialElement;
		}

		/// <summary>
		/// Maps DBF column types to map field types. Float and Double both map to Float, and any
		/// type not listed maps to String.
		/// </summary>
		private static MapDataType GetMapDataType(DbfType type)
		{
			switch (type)
			{
				case DbfType.Char:
					return MapDataType.String;
				case DbfType.Long:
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
		/// Built once, on first access, and cached afterwards. The event handlers only invalidate
		/// it and never rebuild it. A registered ResourceLocator is used if present, otherwise a
		/// default one. The service provider supplies the configuration manager and image locator
		/// itself and delegates every other lookup to the map's site.
		/// </summary>
		internal DesignTimeMap DesignTimeMap
		{
			get
			{
				if (_designTimeMap == null)
				{
					var resourceLocator = Component.Site.GetService(typeof(ResourceLocator)) as ResourceLocator ?? new DefaultResourceLocator();
					var imageLocator = new MapImageLocator(resourceLocator, ImageConverterService.InstanceExport, ReportDesignHelpers.GetReportFromServiceProvider(Component.Site));
					_designTimeMap = new DesignTimeMap(ReportItem, FontsFactory, MetricsProvider, resourceLocator,
						new MapServiceProvider(Component.Site,
							new Dictionary<Type, object>
								{
									{typeof(IConfigurationManager), GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null)},
									{typeof(IMapImageLocator), imageLocator}
								}
							));
				}
				return _designTimeMap;
			}
		}

		/// <summary>
		/// Drawing goes through the cached DesignTimeMap, which may create it here on first use.
		/// </summary>
		internal void Render(Graphics g, Rectangle bounds, float scale, Brush specularBrush, ImageAttributes imageAttributes)
		{
			DesignTimeMap.Render(g, FontsFactory, MetricsProvider, bounds, scale, specularBrush, imageAttributes);
		}

		internal LayerCollection Layers { get { return _designer.Layers; } }
		internal ColorScaleDesigner ColorScale { get { return _designer.ColorScale; } }
		internal DistanceScaleDesigner DistanceScale { get { return _designer.DistanceScale; } }

		internal PropertyDescriptor AntiAliasingProperty { get { return _designer.AntiAliasingProperty; } }
		internal PropertyDescriptor TextAntiAliasingQualityProperty { get { return _designer.TextAntiAliasingQualityProperty; } }

		/// <summary>
		/// Every descriptor built by DesignerImpl becomes a shadow property of the same name. That
		/// is how GetSortedActionItems and the property grid see the map's sub-elements.
		/// </summary>
		private void InitializeProperties(Map component)
		{
			_designer = new DesignerImpl(component, this);
			foreach (PropertyDescriptor property in _designer.GetProperties().OfType<PropertyDescriptor>())
			{
				ShadowProperties[property.Name] = property;
			}
		}

		protected sealed override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_designer != null)
				{
					// The handlers are detached before _designer is disposed and cleared, so later
					// list events cannot reach a designer without its backing object. The null
					// check lets a second Dispose, or one without Initialize, skip this block.
					Layers.ListChanged -= OnLayersChanged;
					this._designer.Legends.ListChanged -= this.OnLegendsChanged;
					this._designer.Titles.ListChanged -= this.OnTitlesChanged;
					_designer.Dispose();
					_designer = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The order matters here. The viewport and its view are created before DesignerImpl wraps
		/// them, and InitializeProperties must run before Layers, MapUi or the action list touch
		/// _designer.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// The accessible name follows the site name at initialization time.
			AccessibleName = component.Site.Name;

			var report = ReportItem;
			if (report.MapViewport == null)
			{
				report.MapViewport = new MapViewport();
			}

			if (report.MapViewport.MapView == null)
			{
				// A missing view is filled with a custom view. That is the only view type
				// ChangeViewportCenter can pan.
				report.MapViewport.MapView = new MapCustomView();
			}

			InitializeProperties(report);

			_mapUi = new MapUi(this);

			ActionLists.Add(new MapActionList(this));

			Layers.ListChanged += OnLayersChanged;
			this._designer.Legends.ListChanged += OnLegendsChanged;
			this._designer.Titles.ListChanged += OnTitlesChanged;
		}

		/// <summary>
		/// Applies a creation template inside one designer transaction, after the default styled
		/// items are in place. Empty and Embedded always report success. EsriFile reports whether
		/// the user chose a file and it decoded without error. Any other template value leaves the
		/// result false.
		/// </summary>
		internal bool ProcessTemplate(MapUi.MapTemplateType templateType)
		{
			var result = false;
			DesignerTransactionRunner.Invoke(ReportItem.Site, () =>
				{
					this.EnsureDefaultItems(this.ReportItem);
					switch(templateType)
					{
						case MapUi.MapTemplateType.Empty:
							result = true;
							break;
						case MapUi.MapTemplateType.Embedded:
							this.EmbedMap();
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
		/// Styles the map itself and adds a Title and a Legend. It then replaces the viewport,
		/// color scale and distance scale with newly built, styled objects, using a geographic
		/// Mercator viewport and fixed dock positions.
		/// </summary>
		private void EnsureDefaultItems(Map item)
		{
			var style = StyleFactory.Create();
			style.Stylize(item);

			this._designer.Titles.AddWithNotify(new MapTitleDesigner(style.Stylize(new MapTitle
			{
				Name = "Title",
				Text = (ExpressionInfo)"Map",
				DockOutsideViewport = (ExpressionInfo)"True",
				Position = (ExpressionInfo)ConvertEnum(MapDockableSubItem.MapPosition.TopCenter)
			})));
			this._designer.Legends.AddWithNotify(new LegendDesigner(style.Stylize(new MapLegend
			{
				Name = "Legend",
				DockOutsideViewport = (ExpressionInfo)"True",
				Position = (ExpressionInfo)ConvertEnum(MapDockableSubItem.MapPosition.RightTop),
				MapLegendTitle = new MapLegendTitle
				{
					Caption = (ExpressionInfo)"Legend"
				}
			})));
			// UpdateProperty wraps the new model object in a new designer and sets it through the
			// stored descriptor. The previous viewport object is replaced, not edited.
			this.UpdateProperty(this._designer.ViewportProperty, style.Stylize(new MapViewport
			{
				MapCoordinateSystem = (ExpressionInfo)ConvertEnum(MapCoordinateSystem.Geographic),
				MapProjection = (ExpressionInfo)ConvertEnum(MapProjection.Mercator)
			}));
			this.UpdateProperty(this._designer.ColorScaleProperty, style.Stylize(new MapColorScale
			{
				Position = (ExpressionInfo)ConvertEnum(MapDockableSubItem.MapPosition.LeftBottom),
				MapColorScaleTitle = new MapColorScaleTitle
				{
					Caption = (ExpressionInfo)"Color scale"
				}
			}));
			this.UpdateProperty(this._designer.DistanceScaleProperty, style.Stylize(new MapDistanceScale
			{
				Position = (ExpressionInfo)ConvertEnum(MapDockableSubItem.MapPosition.RightBottom),
			}));
		}

		/// <summary>
		/// Loads the map built into the designer resources and renames each of its layers by type
		/// with a running count per type. For example, two MapPolygonLayer items become
		/// PolygonLayer1 and PolygonLayer2, because the map prefix is dropped case-insensitively.
		/// It then applies the default marker styles and adds all layers in one transaction.
		/// </summary>
		private void EmbedMap()
		{
			Map map = DeserializeEmbeddedMap(ReportItem.Site);
			var layerNames = new Dictionary<Type, int>();
			foreach (MapLayer item in map.MapLayers)
			{
				var layerType = item.GetType();
				int index;
				if (!layerNames.TryGetValue(layerType, out index))
				{
					index = 0;
				}
				layerNames[layerType] = ++index;
				item.Name = layerType.Name.StartsWith("map", StringComparison.OrdinalIgnoreCase) ? layerType.Name.Substring(3) + index : layerType.Name + index;
				DefaultStyles.Apply(item);
			}
			DesignerTransactionRunner.Invoke(ReportItem.Site, () => _designer.Layers.AddRangeWithNotify(map.MapLayers));
		}

		/// <summary>
		/// The stream is disposed once deserialization returns. The parent provider must supply an
		/// IComponentSerializationProvider.
		/// </summary>
		internal static Map DeserializeEmbeddedMap(IServiceProvider parent)
		{
			using (var ms = new MemoryStream(DesignResources.MapWizard.EmbeddedMap))
			{
				return DeserializeItem<Map>(parent, ms);
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when the serialization provider service is missing, and
		/// NotSupportedException when it has no serializer for T.
		/// </summary>
		private static T DeserializeItem<T>(IServiceProvider parent, Stream stream)
		{
			var provider = parent.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
			if (provider == null)
			{
				throw new InvalidOperationException("No required " + typeof(IComponentSerializationProvider).Name + " service");
			}
			var serializer = provider.GetSerializer(typeof(T)) as IComponentSerializationService;
			if (serializer == null)
			{
				throw new NotSupportedException();
			}
			return (T)serializer.Deserialize(stream);
		}

		/// <summary>
		/// Lets the user pick an ESRI file plus a quality level, then decodes the file into one new
		/// layer and sets the viewport to geographic Mercator. It returns false on cancel or on any
		/// decode error. A file with no usable records returns true, yet adds nothing.
		/// </summary>
		private bool EmbedFromEsriFile()
		{
			bool hasError = false;
			using (var fileDialog = new OpenFileDialog { Filter = DesignResources.MapWizard.EsriFilesFilter })
			using (var control = new EsriQualityControl())
			{
				if(FileDialogExtension.ShowDialog(fileDialog, null, control) != DialogResult.OK)
				{
					return false;
				}

				var oldCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				hasError = false;
				try
				{
					DesignerTransactionRunner.Invoke(ReportItem.Site, () =>
					{
						// The quality passed to the decoder is the slider fraction. For example,
						// Value 50 of MaxValue 100 gives 0.5.
						var values = EsriDataDecoder.Decode(fileDialog.FileName, control.Value / (float)control.MaxValue, error =>
						{
							// Errors are recorded and shown through IUIService when one is
							// available. Decoding is then left to go on or stop as the decoder
							// decides. Without that service, the error is rethrown.
							hasError = true;
							var uiService = ReportItem.Site.GetService(typeof(IUIService)) as IUIService;
							if (uiService != null)
							{
								uiService.ShowError(error.Message);
								return;
							}
							throw error;
						});
						if (values != null)
						{
							var layer = CreateLayer(values);
							if (layer != null)
							{
								DefaultStyles.Apply(layer);

								var layerDesigner = _designer.Layers.CreateDesigner(layer);
								_designer.Layers.AddWithNotify(layerDesigner);
								this._designer.Viewport.CoordinateSystem.SetValue(this._designer.Viewport, (ExpressionInfo)"Geographic");
								this._designer.Viewport.ProjectionProperty.SetValue(this._designer.Viewport, (ExpressionInfo)"Mercator");
							}
						}
					});
				}
				finally
				{
					// The earlier cursor is restored, not the default one, even if decoding
					// throws.
					Cursor.Current = oldCursor;
				}
				return !hasError;
			}
		}

		/// <summary>
		/// Hides the base property with a typed version. It is null when the component is not a
		/// Map.
		/// </summary>
		internal new Map ReportItem
		{
			get { return base.ReportItem as Map; }
		}

		/// <summary>
		/// Selection inside the map (a layer, for example) belongs to the MapUi, which must exist,
		/// so this is valid only after Initialize.
		/// </summary>
		private IComponent SelectedItem
		{
			get { return _mapUi.SelectedItem; }
			set { _mapUi.SelectedItem = value; }
		}

		private bool AdornerVisible
		{
			get { return _mapUi.AdornerVisible; }
		}

		public override Glyph ControlGlyph
		{
			// Null until Initialize has created the MapUi.
			get { return _mapUi == null ? null : _mapUi.ControlGlyph; }
		}

		internal override bool IsTransparent
		{
			get { return IsTransparentItem(); }
		}

		internal override bool IsTransparentParent
		{
			get { return IsParentsTransparent(); }
		}

		/// <summary>
		/// Builds the four-page smart-panel wizard (general, visibility, appearance, data output).
		/// Every page is attached to the same DesignerImpl, so edits in one page are seen by the
		/// others.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			var chart = DesignResources.MapSmartPanel.MapSmartPanelTitle;
			var site = ReportItem.Site;

			var group = new WizardGroup(null, null, site);

			group.AddStep(new GeneralPage(site, this).Attach(_designer, true), chart, DesignResources.MapSmartPanel.StepGeneral, DesignResources.MapSmartPanel.General_16);
			group.AddStep(new VisibilityPage(site, this).Attach(_designer, true), chart, DesignResources.MapSmartPanel.StepVisibility, DesignResources.MapSmartPanel.Visibility_16);
			group.AddStep(new SmartPanel.MapPages.AppearancePage<DesignerImpl>(site).Attach(_designer, true), chart, DesignResources.MapSmartPanel.StepAppearance, DesignResources.MapSmartPanel.Appearance_16);
			group.AddStep(new DataOutputPage(site, this).Attach(_designer, true), chart, DesignResources.MapSmartPanel.StepDataOutput, DesignResources.MapSmartPanel.DataOutput_16);

			return group;
		}

		/// <summary>
		/// Without a selection service, the map reports itself as not selected.
		/// </summary>
		internal bool IsSelected()
		{
			if (this.SelectionService == null)
			{
				return false;
			}
			return this.SelectionService.GetComponentSelected(this.Component);
		}

		/// <summary>
		/// A scale change makes the cached preview invalid, but only if it has already been built.
		/// </summary>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			if(_designTimeMap != null)
			{
				_designTimeMap.Invalidate();
			}
			base.OnScaleChanged(sender, e);
		}

		/// <summary>
		/// Reacts only to changes of components whose site name starts with this map's name. For
		/// those it drops the rendering objects, invalidates the preview and behavior layer, and
		/// refreshes the view adorner for zoom-related members.
		/// </summary>
		protected override void OnComponentChanged (object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			if (e != null && e.Component != null)
			{
				var site = LookupSite(e.Component);
				if (site != null && site.Name.StartsWith(this.ReportItem.Name))
				{
					this.DeleteRenderingObjects();
					if (_designTimeMap != null)
					{
						_designTimeMap.Invalidate();
					}
					if (BehaviorService != null)
					{
						BehaviorService.Invalidate();
					}
					this.InvalidateViewAdorner(e.Member);
				}
			}
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Layer, legend and title list changes all do the same thing: they invalidate the cached
		/// preview and the behavior layer so the map redraws.
		/// </summary>
		private void OnLayersChanged(object sender, ListChangedEventArgs e)
		{
			if (_designTimeMap != null)
			{
				_designTimeMap.Invalidate();
			}
			if (BehaviorService != null)
			{
				BehaviorService.Invalidate();
			}
		}

		private void OnLegendsChanged(object sender, ListChangedEventArgs e)
		{
			if (_designTimeMap != null)
			{
				_designTimeMap.Invalidate();
			}
			if (BehaviorService != null)
			{
				BehaviorService.Invalidate();
			}
		}

		private void OnTitlesChanged(object sender, ListChangedEventArgs e)
		{
			if (_designTimeMap != null)
			{
				_designTimeMap.Invalidate();
			}
			if (BehaviorService != null)
			{
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Finds the site for both public components and internal model components. Any other value
		/// gives null, and the change is then ignored.
		/// </summary>
		private static ISite LookupSite(object value)
		{
			var component = value as IComponent;
			if (component != null)
			{
				return component.Site;
			}
			var componentInternal = value as IComponentInternal;
			if (componentInternal != null)
			{
				return componentInternal.Site;
			}
			return null;
		}

		/// <summary>
		/// Only the zoom-related members need the view adorner redrawn. Other members, and a null
		/// member, leave it alone.
		/// </summary>
		private void InvalidateViewAdorner(MemberDescriptor member)
		{
			if(member == null)
			{
				return;
			}

			switch (member.Name)
			{
				case "MinimumZoom":
				case "MaximumZoom":
				case "Zoom":
					this._mapUi.InvalidateViewAdorner();
					break;
			}
		}

		/// <summary>
		/// The G format gives the member name, for example "TopBottom", which is the text form the
		/// model's expressions expect.
		/// </summary>
		private static string ConvertEnum<T>(T value)
		{
			return Enum.Format(typeof(T), value, "G");
		}

		/// <summary>
		/// Evaluated under the invariant culture, so a stored value such as "1.5" reads the same in
		/// every locale.
		/// </summary>
		private double EvalDouble(ExpressionInfo info)
		{
			return System.Convert.ToDouble(Evaluator.Evaluate(info), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Written with the invariant culture and typed as Float, so the new expression uses a
		/// period as decimal separator in any locale.
		/// </summary>
		private static ExpressionInfo CreateExpression(double value)
		{
			return ExpressionInfo.Parse(value.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);
		}

		/// <summary>
		/// Sets the view's zoom to step clamped to the viewport's minimum and maximum zoom. For
		/// example, with a minimum of 1 and maximum of 20, a step of 25 stores 20 and a step of 0.5
		/// stores 1. Nothing changes unless both limits are constant expressions.
		/// </summary>
		internal void ChangeViewportZoom(double step)
		{
			var view = _designer.Viewport.View;
			var viewport = _designer.Viewport;
			var minZoom = (ExpressionInfo)viewport.MinZoomProperty.GetValue(viewport);
			var maxZoom = (ExpressionInfo)viewport.MaxZoomProperty.GetValue(viewport);

			if (minZoom == null || maxZoom == null || !minZoom.IsConstant || !maxZoom.IsConstant)
			{
				return;
			}

			var minZoomVal = EvalDouble(minZoom);
			var maxZoomVal = EvalDouble(maxZoom);

			ExpressionInfo zoom = CreateExpression(step < minZoomVal
				? minZoomVal
				: step > maxZoomVal
					? maxZoomVal
					: step);
			view.ZoomProperty.SetValue(view, zoom);
		}

		internal void ChangeViewportCenter(MoveDirection direction)
		{
			// Panning only applies to the custom (coordinate-centred) view; other view types have no CenterX
			// or CenterY to shift.
			if(_designer.Viewport.View?.ViewType != ViewType.Custom)
			{
				return;
			}
			var view = _designer.Viewport.View;
			if (view == null)
			{
				return;
			}

			// A non-constant zoom cannot be evaluated here, so no panning is done.
			var zoom = (ExpressionInfo)view.ZoomProperty.GetValue(view);
			if (zoom == null || !zoom.IsConstant)
			{
				return;
			}

			var zoomValue = EvalDouble(zoom);

			// The shift shrinks as the zoom grows. For example, zoom 50 gives 200 / 50 = 4. Left
			// and Up negate it to -4, while Right and Down keep +4.
			var moveFactor = 200d / zoomValue;

			if (direction != MoveDirection.Right && direction != MoveDirection.Down)
			{
				moveFactor *= -1;
			}

			if (direction == MoveDirection.Left || direction == MoveDirection.Right)
			{
				// Horizontal moves change CenterX only, and only when it is a constant expression.
				// Otherwise the move is dropped.
				var centerX = (ExpressionInfo)view.CenterXProperty.GetValue(view);
				if (centerX == null || !centerX.IsConstant)
				{
					return;
				}

				var centerXValue = EvalDouble(centerX) + moveFactor;
				view.CenterXProperty.SetValue(view, CreateExpression(centerXValue));
			}
			else
			{
				// Up and Down change CenterY, under the same constant-only rule as CenterX.
				var centerY = (ExpressionInfo)view.CenterYProperty.GetValue(view);
				if (centerY == null || !centerY.IsConstant)
				{
					return;
				}

				var centerYValue = EvalDouble(centerY) + moveFactor;
				view.CenterYProperty.SetValue(view, CreateExpression(centerYValue));
			}
		}

		/// <summary>
		/// Wraps value in a new instance of the descriptor's property type, calling the constructor
		/// that takes that value, and sets it through the descriptor. For DesignerImpl's element
		/// descriptors, this replaces the sub-designer and its model object on the map. The new
		/// designer is then sited under DesignerImpl.
		/// </summary>
		private void UpdateProperty<T>(PropertyDescriptor propertyDescriptor, T value)
		{
			var target = Activator.CreateInstance(propertyDescriptor.PropertyType, new object[] { value });
			propertyDescriptor.SetValue(null, target);

			var componentInternal = target as IComponentInternal;
			if (componentInternal != null)
			{
				componentInternal.Site = new ItemSite(_designer, componentInternal as IComponent, propertyDescriptor);
			}
		}
	}
}
