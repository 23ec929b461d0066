/*
 * Defines smart-panel pages for editing point-layer markers on a map. GeneralPage binds fixed
 * editors to a marker template and rebuilds a set of image editors when the marker's style
 * changes. It listens to the component change service from initialization until disposal.
 * MarkerRuleGeneralPage shows a data field editor above a list of markers. MarkersCollectionEditor
 * edits the selected marker, binds to a stub marker when nothing is selected, and shows its image
 * editors only when that marker has an image.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	/// <summary>
	/// This is a container class for Marker Layer Designer Smart Panel Pages.
	/// </summary>
	internal static partial class PointLayerPages
	{
		/// <summary>
		/// Represents a General Page for the Point Layer Designer Smart Panel.
		/// Suits for the well known marker types and a custom image source markers.
		/// </summary>
		public partial class GeneralPage : ItemBasePage<MarkerTemplateDesigner>
		{
			public GeneralPage(IServiceProvider provider) : base(provider, "General_Panel")
			{
				// Holds the image editors added by UpdateLiveEditors, so that a later call can
				// remove them from Controls.
				_editors = new List<Control>();
			}

			protected override void InitializeControls(ControlCollection controls, MarkerTemplateDesigner component)
			{
				// Stored so that OnComponentChanged can reach the current marker after
				// initialization.
				_designer = component;
				AddEditor(MapSmartPanel.PointLayerGeneralLabelText, component, component.LabelProperty.Name);
				AddEditor(MapSmartPanel.PointLayerGeneralLabelPlacement, component, component.LabelPlacementProperty.Name);

				// Offset X and Offset Y share one table row.
				AddTable(new TypedValueEditor[,] { { CreateEditor(MapSmartPanel.PointLayerGeneralOffsetX, component, component.OffsetXProperty.Name),
													CreateEditor(MapSmartPanel.PointLayerGeneralOffsetY, component, component.OffsetYProperty.Name) } });

				AddEditor(MapSmartPanel.PointLayerGeneralSize, component, component.SizeProperty.Name);

				// The style editor is bound to the nested marker, not the template, so
				// OnComponentChanged watches the marker component.
				AddEditor(MapSmartPanel.LayerMarkerTypeLabel, component.Marker, component.Marker.MarkerStyleProperty.Name);

				//Dynamic editors
				UpdateLiveEditors(component);

				// The handler is attached after the first build, so only later style changes cause
				// a rebuild. Dispose detaches it again.
				IComponentChangeService service = ServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (service != null)
					service.ComponentChanged += OnComponentChanged;
			}

			protected override void Dispose(bool disposing)
			{
				// Detaching the handler here stops the service from calling into a disposed page.
				IComponentChangeService service = ServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (service != null)
					service.ComponentChanged -= OnComponentChanged;
				base.Dispose(disposing);
			}

			private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
			{
				// Only a change to the marker's style property counts. Other components, other
				// members and a null Member are ignored.
				if (e.Component == _designer.Marker)
				{
					if (e.Member != null && e.Member.Equals(_designer.Marker.MarkerStyleProperty))
					{
						UpdateLiveEditors(_designer);
					}
				}
			}

			/// <summary>
			/// Removes each control tracked in _editors from the panel. If the marker now has an
			/// image designer, it adds editors for source, value and MIME type, plus one row for
			/// transparent color and resize mode, and records them all. With no image, nothing is
			/// added back.
			/// </summary>
			private void UpdateLiveEditors(MarkerTemplateDesigner component)
			{
				//remove previous live editors
				foreach (Control c in _editors)
				{
					Controls.Remove(c);
				}

				MapMarkerImageDesigner imageDesigner = component.Marker.Image;
				if (imageDesigner != null)
				{
					_editors.Add(AddEditor(MapSmartPanel.PointLayerGeneralImageSource, imageDesigner, imageDesigner.SourceProperty.Name));
					_editors.Add(AddEditor(MapSmartPanel.PointLayerGeneralImageValue, imageDesigner, imageDesigner.ValueProperty.Name));
					_editors.Add(AddEditor(MapSmartPanel.PointLayerGeneralMimeType, imageDesigner, imageDesigner.MimeTypeProperty.Name));

					_editors.Add(AddTable(new TypedValueEditor[,] { { CreateEditor(MapSmartPanel.PointLayerGeneralTransparent, imageDesigner, imageDesigner.TransparentColorProperty.Name),
																	CreateEditor(MapSmartPanel.PointLayerGeneralAutofit, imageDesigner, imageDesigner.ResizeModeProperty.Name) } }));
				}
			}
		}

		public class MarkerRuleGeneralPage : ItemBasePage<MarkerRuleDesigner>
		{
			public MarkerRuleGeneralPage(IServiceProvider provider) : base(provider, "General_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, MarkerRuleDesigner component)
			{
				AddEditor(MapSmartPanel.MarkerRuleDataFieldLabel, component, component.DataValueProperty.Name);
				// An empty label 8 pixels high adds vertical space before the collection editor.
				Controls.Add(new LabelEx(ServiceProvider, null) { Height = 8, Text = ""});
				controls.Add(new MarkersCollectionEditor(ServiceProvider, component.Markers));
			}
		}

		private partial class MarkersCollectionEditor : CollectionEditor<MapMarker, MarkerDesigner>
		{
			public MarkersCollectionEditor(IServiceProvider provider, DesignCollection<MapMarker, MarkerDesigner> items) : base(provider, items)
			{
				// The list must exist before CreateItemEditors runs, because that method adds to
				// it.
				_imageEditors = new List<Control>();
				this.Initialize();
			}

			/// <summary>
			/// Yields the marker type editor first, then the image value editor, then a 2x2 table
			/// of source, MIME type, transparent color and resize mode. Because this is an
			/// iterator, the fields are set only when the result is enumerated. The image editors
			/// start bound to a new stub image.
			/// </summary>
			protected override IEnumerable<Control> CreateItemEditors()
			{
				_stubDesigner = new MarkerDesigner(new MapMarker());
				_markerTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.LayerMarkerTypeLabel,
					_stubDesigner, _stubDesigner.MarkerStyleProperty.Name);
				// A style change made in this editor re-checks which image editors are visible for
				// the selected marker.
				_markerTypeEditor.ValueChanged += MarkerStyleChanged;
				yield return _markerTypeEditor;

				var stub = new MapMarkerImageDesigner(new MapMarkerImage());
				var valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralImageValue, stub, stub.ValueProperty.Name);
				var sourceEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralImageSource, stub, stub.SourceProperty.Name);
				var mimeTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralMimeType, stub, stub.MimeTypeProperty.Name);
				var transparentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralTransparent, stub, stub.TransparentColorProperty.Name);
				var autofitEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralAutofit, stub, stub.ResizeModeProperty.Name);
				_imageEditors.Add(valueEditor);
				_imageEditors.Add(
					TableLayoutContainer.Create(ServiceProvider, new[,] { { sourceEditor, mimeTypeEditor },
																		{ transparentEditor, autofitEditor } } ));

				foreach (Control c in _imageEditors)
					yield return c;
			}

			protected override void OnUpdateItemEditors(MarkerDesigner md)
			{
				// With no selection, the type editor is rebound to the stub marker under the same
				// property name and the image editors are hidden. The base update is skipped.
				if (md == null)
				{
					_markerTypeEditor.ComponentProperty = ComponentProperty.Create(
						_stubDesigner, _markerTypeEditor.ComponentProperty.Property.Name);
					foreach (var c in _imageEditors)
						c.Visible = false;
					return;
				}

				UpdateLiveEditors(md);
			}

			/// <summary>
			/// Shows the image editors only when the marker has an image. Then the base update runs
			/// for SelectedItem, not for md.
			/// </summary>
			private void UpdateLiveEditors(MarkerDesigner md)
			{
				bool image = md.Image != null;

				foreach (var c in _imageEditors)
				{
					c.Visible = image;
				}

				base.OnUpdateItemEditors(SelectedItem);
			}

			protected override ListViewItem ToNestedViewItem(MarkerDesigner designer)
			{
				// Each list entry is labelled with the ToString text of the marker's style.
				return new ListViewItem(designer.Component.MapMarkerStyle.ToString());
			}

			private void MarkerStyleChanged(object sender, EventArgs e)
			{
				UpdateLiveEditors(this.SelectedItem);
			}
		}
	}
}
