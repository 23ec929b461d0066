/*
 * Builds the smart-panel pages for a map point layer: a General page that edits the marker
 * template, and a rule page that edits a data-bound marker rule with its list of markers. Editors
 * are bound by property name to the designers passed to InitializeControls. The General page
 * listens to the component-change service and rebuilds its image editors when the style of the
 * template's marker changes. It unsubscribes on Dispose. The markers collection editor builds its
 * item editors against placeholder designers and shows or hides the image editors as the selection
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Map;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class PointLayerPages
	{
		public class GeneralPage : ItemBasePage<MarkerTemplateDesigner>
		{
			/// <summary>
			/// Kept so the component-change handler, which runs outside InitializeControls, can
			/// reach the template and its marker.
			/// </summary>
			private MarkerTemplateDesigner _designer;
			/// <summary>
			/// Image editors added by UpdateLiveEditors, tracked so they can be taken off the page
			/// before the next rebuild.
			/// </summary>
			private readonly List<Control> _editors = new List<Control>();

			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, MarkerTemplateDesigner designer)
			{
				_designer = designer;

				AddEditor(SmartPanels.Map.PointLayerGeneralLabelText, designer, designer.LabelProperty.Name);
				AddEditor(SmartPanels.Map.PointLayerGeneralLabelPlacement, designer, designer.LabelPlacementProperty.Name);
				AddTable(new[,]
				{
					{
						CreateEditor(SmartPanels.Map.PointLayerGeneralOffsetX, designer, designer.OffsetXProperty.Name),
						CreateEditor(SmartPanels.Map.PointLayerGeneralOffsetY, designer, designer.OffsetYProperty.Name),
					},
				});
				AddEditor(SmartPanels.Map.PointLayerGeneralSize, designer, designer.SizeProperty.Name);
				// Marker style lives on the template's Marker designer, not on the template
				// itself; OnComponentChanged watches this same property.
				AddEditor(SmartPanels.Map.LayerMarkerTypeLabel, designer.Marker, designer.Marker.MarkerStyleProperty.Name);

				// Adds image editors now if the marker already has an image; later rebuilds come
				// from OnComponentChanged.
				UpdateLiveEditors(designer);

				// If no change service is offered, the image editors stay as built here.
				if (ServiceProvider.GetService(typeof(IComponentChangeService)) is IComponentChangeService changeService)
				{
					changeService.ComponentChanged += OnComponentChanged;
				}
			}

			protected override void Dispose(bool disposing)
			{
				// Detaches the handler added in InitializeControls; otherwise the change service
				// keeps a reference to this page and would call into it after disposal.
				if (ServiceProvider.GetService(typeof(IComponentChangeService)) is IComponentChangeService changeService)
				{
					changeService.ComponentChanged -= OnComponentChanged;
				}

				base.Dispose(disposing);
			}

			private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
			{
				// Only a marker-style change on this template's marker triggers a rebuild; other
				// components, other members and a null member are ignored.
				if (e.Component == _designer.Marker)
				{
					if (e.Member != null && e.Member.Equals(_designer.Marker.MarkerStyleProperty))
					{
						UpdateLiveEditors(_designer);
					}
				}
			}

			/// <summary>
			/// Removes the tracked editors, then, if the marker has an image designer, appends
			/// editors for source, value and MIME type, plus a row pairing transparent color with
			/// resize mode. With no image designer, the page is left without image editors.
			/// </summary>
			private void UpdateLiveEditors(MarkerTemplateDesigner designer)
			{
				foreach (Control editor in _editors)
				{
					Controls.Remove(editor);
				}

				MapMarkerImageDesigner imageDesigner = designer.Marker.Image;
				if (imageDesigner != null)
				{
					_editors.Add(AddEditor(SmartPanels.Map.PointLayerGeneralImageSource, imageDesigner, imageDesigner.SourceProperty.Name));
					_editors.Add(AddEditor(SmartPanels.Map.PointLayerGeneralImageValue, imageDesigner, imageDesigner.ValueProperty.Name));
					_editors.Add(AddEditor(SmartPanels.Map.PointLayerGeneralMimeType, imageDesigner, imageDesigner.MimeTypeProperty.Name));
					_editors.Add(AddTable(new[,]
					{
						{
							CreateEditor(SmartPanels.Map.PointLayerGeneralTransparent, imageDesigner, imageDesigner.TransparentColorProperty.Name),
							CreateEditor(SmartPanels.Map.PointLayerGeneralAutofit, imageDesigner, imageDesigner.ResizeModeProperty.Name),
						},
					}));
				}
			}
		}

		public class MarkerRuleGeneralPage : ItemBasePage<MarkerRuleDesigner>
		{
			public MarkerRuleGeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, MarkerRuleDesigner designer)
			{
				AddEditor(SmartPanels.Map.MarkerRuleDataFieldLabel, designer, designer.DataValueProperty.Name);
				// An empty label 8 pixels high acts as vertical spacing between the data field
				// editor and the markers list.
				Controls.Add(new LabelEx(ServiceProvider, null) { Height = 8, Text = "" });
				controls.Add(new MarkersCollectionEditor(ServiceProvider, designer.Markers));
			}
		}

		/// <summary>
		/// Lists the rule's markers by style and shows one set of editors for the selected marker:
		/// a marker-type editor, plus image editors that are visible only while that marker has an
		/// image.
		/// </summary>
		private class MarkersCollectionEditor : CollectionEditor<GrapeCity.ActiveReports.PageReportModel.MapMarker, MarkerDesigner>
		{
			private MarkerDesigner _stubDesigner;
			private TypedValueEditor _markerTypeEditor;
			private readonly List<Control> _imageEditors = new List<Control>();

			public MarkersCollectionEditor(IServiceProvider serviceProvider, DesignCollection<GrapeCity.ActiveReports.PageReportModel.MapMarker, MarkerDesigner> collection)
				: base(serviceProvider, collection)
			{
				Initialize();
			}

			protected override IEnumerable<Control> CreateItemEditors()
			{
				// The type editor needs a designer when it is built, so it binds to a designer
				// over a new, unattached MapMarker; OnUpdateItemEditors rebinds it to this stub
				// when the selection is cleared.
				_stubDesigner = new MarkerDesigner(new GrapeCity.ActiveReports.PageReportModel.MapMarker());
				_markerTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.Map.LayerMarkerTypeLabel, _stubDesigner, _stubDesigner.MarkerStyleProperty.Name);
				// Changing the type re-runs the selection update, so image editor visibility is
				// checked again.
				_markerTypeEditor.ValueChanged += (sender, args) => OnUpdateItemEditors(SelectedItem);
				yield return _markerTypeEditor;

				var imageDesigner = new MapMarkerImageDesigner(new GrapeCity.ActiveReports.PageReportModel.MapMarkerImage());
				var valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.Map.PointLayerGeneralImageValue, imageDesigner, imageDesigner.ValueProperty.Name);
				var sourceEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.Map.PointLayerGeneralImageSource, imageDesigner, imageDesigner.SourceProperty.Name);
				var mimeTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.Map.PointLayerGeneralMimeType, imageDesigner, imageDesigner.MimeTypeProperty.Name);
				var transparentColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.Map.PointLayerGeneralTransparent, imageDesigner, imageDesigner.TransparentColorProperty.Name);
				var resizeModeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.Map.PointLayerGeneralAutofit, imageDesigner, imageDesigner.ResizeModeProperty.Name);
				_imageEditors.Add(valueEditor);
				// Two controls are tracked, the value editor and a 2-by-2 table holding the other
				// four, so toggling them covers all five editors.
				_imageEditors.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						sourceEditor,
						mimeTypeEditor,
					},
					{
						transparentColorEditor,
						resizeModeEditor,
					},
				}));

				foreach (var imageEditor in _imageEditors)
				{
					yield return imageEditor;
				}
			}

			protected override void OnUpdateItemEditors(MarkerDesigner selectedItem)
			{
				// With nothing selected, the type editor is rebound to the stub and the image
				// editors are hidden, and base.OnUpdateItemEditors is not called.
				if (selectedItem == null)
				{
					_markerTypeEditor.ComponentProperty = ComponentProperty.Create(_stubDesigner, _markerTypeEditor.ComponentProperty.PropertyName);
					foreach (Control imageEditor in _imageEditors)
					{
						imageEditor.Visible = false;
					}
					return;
				}

				UpdateLiveEditors(selectedItem);
			}

			private void UpdateLiveEditors(MarkerDesigner designer)
			{
				// A marker without an image designer hides every image editor; the base call then
				// handles the selected item.
				bool isVisible = designer.Image != null;
				foreach (Control imageEditor in _imageEditors)
				{
					imageEditor.Visible = isVisible;
				}

				base.OnUpdateItemEditors(SelectedItem);
			}

			protected override ListViewItem ToNestedViewItem(MarkerDesigner itemDesigner)
			{
				return new ListViewItem(itemDesigner.Component.MapMarkerStyle.ToString());
			}
		}
	}
}
