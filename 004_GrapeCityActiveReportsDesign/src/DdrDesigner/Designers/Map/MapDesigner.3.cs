/*
 * Commands for a map report item's smart tag, together with the rules that set each command's
 * state. Each command handler works on the designer's selected layer, or on the first item of the
 * passed values. It then opens an editing UI, embeds tiles or spatial data, runs a wizard to add a
 * layer, or deletes a layer. Two status methods look at that same selection to build the
 * CommandState of each command ID. The nested helpers include a service provider that puts local
 * services in front of a parent, and default marker styles for new point and polygon layers.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Windows.Forms.Design.Behavior;

	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignViews;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Documents;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportExplorer;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportExplorer.Filters;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportExplorer.Tree.ContextMenu;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Adorners;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
	using Enterprise.Data.Expressions;

	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
	{
		#region ActionList

		internal sealed partial class MapActionList : DesignerActionList
		{
			/// <summary>
			/// The third attribute argument names UpdateSelectedItemCommandStatus as the state
			/// method; it enables ID 776 only when the selection is a VectorLayerDesigner.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 776, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnLayerData(ICollection values, out ICollection resultValues)
			{
				Cursor.Current = Cursors.WaitCursor;
				if (designer.SelectedItem is VectorLayerDesigner layerDesigner)
				{
					// The editing UI is shown for the layer's LayerData component, not for the
					// layer itself.
					ShowUI(layerDesigner.LayerData);
				}

				Cursor.Current = Cursors.Default;
				resultValues = null;
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 775, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnEmbedTiles(ICollection values, out ICollection resultValues)
			{
				Cursor.Current = Cursors.WaitCursor;
				if (designer.SelectedItem is TileLayerDesigner activeReportsMapTileLayerDesigner)
				{
					activeReportsMapTileLayerDesigner.Source = TileLayerDesigner.TileLayerSource.Embedded;
				}

				Cursor.Current = Cursors.Default;
				resultValues = null;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// A non-null values must hold at least one item, because First throws on an empty
			/// sequence. The finally block restores the cursor even if embedding throws.
			/// </summary>
			private CommandStatus EmbedSpatialData(ICollection values, VectorLayerDesigner.SpatialDataVisibility type)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					if ((values != null ? values.Cast<object>().First() : designer.SelectedItem) is VectorLayerDesigner layer)
					{
						layer.EmbedSpatialData(type);
					}
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}

				return CommandStatus.NoError;
			}

			private CommandStatus AddLayer<T>()
			{
				var layer = designer.Layers.CreateInstance(typeof(T));
				// The new layer is given a site before the wizard runs, so the wizard can reach
				// the map component's services through it.
				layer.Site = new ItemSite(Component, layer, string.Empty);
				IWizardProvider wizardProvider = layer;
				if (layer is VectorLayerDesigner polygonLayerDesigner)
				{
					// A vector layer's wizard comes from its LayerData rather than from the layer
					// itself.
					wizardProvider = polygonLayerDesigner.LayerData;
				}

				// The layer is inserted into the map only when the dialog returns OK; on any other
				// result it is never inserted.
				if (ShowSmartDialog(wizardProvider) == DialogResult.OK)
				{
					designer.InsertMapLayer(layer);
				}
				return CommandStatus.NoError;
			}

			private DialogResult ShowSmartDialog(IWizardProvider wizard)
			{
				var site = Component.Site;
				var smartService = (DesignerActionService)site.GetService(typeof(DesignerActionService));
				var panel = smartService.DesignerActionPanelHost;

				// The wizard group must be placed in the panel before the dialog opens, because
				// the panel shows whatever group it holds.
				panel.SmartPanelControl.WizardGroup = (WizardGroup)wizard.CreateWizard();

				var uiService = site.GetService(typeof(IUIService)) as IUIService;
				// IUIService is used to show the dialog modally when the site provides it;
				// otherwise the panel shows itself.
				return uiService == null
					? panel.ShowDialog()
					: uiService.ShowDialog(panel);
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 772, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnEditMapLayer(ICollection values, out ICollection resultValues)
			{
				resultValues = null;
				if ((values != null ? values.Cast<object>().First() : designer.SelectedItem) is LayerDesigner component)
				{
					ShowUI(component);
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Show the UI Control for the specified component.
			/// </summary>
			private void ShowUI(IComponent comp)
			{
				// Nothing happens if the component has no site or the DesignerActionUIService
				// cannot be found.
				if (comp?.Site != null
					&& Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService service)
					service.ShowUI(comp);
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteCommandStatus")]
			public CommandStatus OnDelete(ICollection values, out ICollection resultValues)
			{
				resultValues = null;
				if (designer.SelectedItem is LayerDesigner component)
				{
					// The deletion is bracketed by Start/EndComponentUpdate, and the finally block
					// ensures the update is closed even when DeleteMapLayer throws.
					designer.StartComponentUpdate();
					try
					{
						designer.DeleteMapLayer(component);
					}
					finally
					{
						designer.EndComponentUpdate();
					}
				}

				return CommandStatus.NoError;
			}

			private CommandState UpdateSelectedItemCommandStatus(int nCmdID)
			{
				bool result = false;
				bool flag = false;
				// The first switch decides whether the selection suits the command ID (flag) and,
				// for ID 777 only, the value passed as the third CommandState argument. IDs that
				// are not listed leave every flag false.
				switch (nCmdID)
				{
					case 768:
					case 769:
					case 770:
					case 771:
					case 772:
					case 773:
						flag = designer.SelectedItem is LayerDesigner;
						break;
					case 774:
					case 785:
					case 786:
						flag = IsCompatibleItemForSpatialDataEmbeding(designer.SelectedItem);
						break;
					case 777:
						if (designer.SelectedItem is PolygonLayerDesigner polygonLayer)
						{
							flag = true;
							result = AreCenterPointsShown(polygonLayer);
						}
						else
						{
							flag = false;
						}

						break;
					case 784:
						flag = designer.SelectedItem is PolygonLayerDesigner;
						break;
					case 775:
						flag = designer.SelectedItem is TileLayerDesigner;
						break;
					case 776:
						flag = designer.SelectedItem is VectorLayerDesigner;
						break;
				}

				bool flag2;
				bool flag3;
				// The second switch maps flag to the first (flag3) and second (flag2) CommandState
				// arguments. For example, with a TileLayerDesigner selected, ID 770 gives flag
				// true, so flag2 is true and flag3 is false. IDs 785 and 786 fall to the default
				// case.
				switch (nCmdID)
				{
					default:
						flag3 = (flag2 = flag);
						break;
					case 768:
					case 769:
					case 770:
					case 771:
						flag2 = true;
						flag3 = !flag;
						break;
					case 784:
						// The cast is safe because flag is true only when the selection is a
						// PolygonLayerDesigner.
						flag2 = flag && AreCenterPointsShown((PolygonLayerDesigner)designer.SelectedItem);
						flag3 = flag;
						break;
					case 774:
						flag2 = flag && !IsDataSetSpatialFieldExpression(designer.SelectedItem);
						flag3 = flag;
						break;
				}

				return new CommandState(flag3, flag2, result);
			}

			private static bool IsCompatibleItemForSpatialDataEmbeding(IComponent item)
			{
				if (item is VectorLayerDesigner vectorLayer)
				{
					if (vectorLayer.SpatialData != null)
					{
						// Embedding applies only to vector layers whose spatial data exists and is
						// not already Native.
						return vectorLayer.SpatialData.Type != SpatialDataType.Native;
					}
				}

				return false;
			}

			public static bool IsDataSetSpatialFieldExpression(IComponent item) =>
				item is VectorLayerDesigner vectorLayer
				&& vectorLayer.SpatialData?.DataSetSpatialField != null
				&& vectorLayer.SpatialData.DataSetSpatialField.IsExpression;

			private CommandState UpdateDeleteCommandStatus(int nCmdID)
			{
				var flag = designer.SelectedItem is LayerDesigner;
				// The first argument follows the adorner's visibility; the second is true only
				// when a layer is selected.
				return new CommandState(designer.AdornerVisible, flag, false);
			}

			/// <summary>
			/// Only a Hidden value equal to the expression "true" counts as hidden. Null, "false"
			/// or any other expression counts as shown. Polygon layers styled by
			/// DefaultStyles.Apply therefore start with their center points not shown.
			/// </summary>
			private static bool AreCenterPointsShown(PolygonLayerDesigner polygonLayer) =>
				!Equals(polygonLayer.CenterPointTemplate.HiddenProperty.GetValue(polygonLayer.CenterPointTemplate), ExpressionInfo.FromString("true"));
		}

		#endregion ActionList

		private partial class MapServiceProvider : IServiceProvider
		{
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
				// A service in the local dictionary takes precedence; any other type is passed on
				// to the parent provider.
				if (!_services.TryGetValue(serviceType, out var result))
				{
					return _parent.GetService(serviceType);
				}
				return result;
			}
		}

		internal static class DefaultStyles
		{
			/// <summary>
			/// The action runs only when the node is of type TValue, so a layer that matches
			/// neither type in Apply is left unchanged.
			/// </summary>
			static private void Process<TValue>(object node, Action<TValue> process) where TValue : class
			{
				if (node is TValue model)
				{
					process(model);
				}
			}

			public static void Apply(MapLayer layer)
			{
				Process<MapPointLayer>(layer, (p) =>
					p.MapPointTemplate.MapMarker =
					new MapMarker
					{
						MapMarkerStyle = ExpressionInfo.FromString(MapMarkerStyle.Circle.ToString())
					});

				// Polygon layers get circle center-point markers with Hidden set to "true", so
				// AreCenterPointsShown reports false until the user changes it.
				Process<MapPolygonLayer>(layer, (p) =>
				{
					p.MapCenterPointTemplate.MapMarker =
					new MapMarker
					{
						MapMarkerStyle = ExpressionInfo.FromString(MapMarkerStyle.Circle.ToString())
					};

					((MapSpatialElementTemplate)p.MapCenterPointTemplate).Hidden = ExpressionInfo.FromString("true");
				});
			}
		}
	}
}
