/*
 * Builds the smart-panel pages for editing a map vector layer's data: a general page where the
 * spatial data source is chosen, a filter page, and an analytical page that binds spatial fields
 * to analytical expressions. On the general page, choosing a source radio button writes the source
 * type to the layer designer and then swaps in the matching sub-panel (linked file, embedded,
 * dataset, or analytical data field). The linked and embedded panels lay out their own controls by
 * measuring text width and aligning buttons to the bottom of the row beside them. The collection
 * editors build item editors bound to fresh placeholder designers and render each item as
 * list-view text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.Enterprise.Data.Expressions;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static partial class LayerDataPages
	{
		public partial class GeneralPage : ItemBasePage<VectorLayerDesigner>
		{
			public GeneralPage(IServiceProvider provider)
				: base(provider, "General_Panel")
			{
				Font = DesignerUtility.GetDialogFont(provider);
			}

			protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
			{
				IServiceProvider provider = ServiceProvider;
				// Shared by all four source buttons; the button's Tag holds its source type. Only
				// the button that becomes checked acts, since the one being unchecked also raises
				// CheckedChanged. Source type is written first, then optional properties are
				// republished, then the sub-panel is rebuilt from the new type.
				EventHandler radioButton_CheckedChanged = (s, e) =>
				{
					var row = (VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType)((Control)s).Tag;
					if (((RadioButton)s).Checked)
					{
						designer.SpatialData.TypeProperty.SetValue(designer.SpatialData, row);
						designer.LayerData.PublishOptionalProperties();
						SwitchPanel(designer);
					}
				};

				Controls.Add(new ControlGroupHeadingLabel(provider) { Text = MapSmartPanel.SpatialDataSource });

				// Checked is set in the initializer, before the handler is attached, so showing
				// the page with the current type selected does not write the type back or rebuild
				// the panel.
				var embeddedSource = new RadioButtonEx(provider)
				{
					Text = MapSmartPanel.Embedded,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded,
					Checked = designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded
				};
				embeddedSource.CheckedChanged += radioButton_CheckedChanged;

				var linkedSource = new RadioButtonEx(provider)
				{
					Text = MapSmartPanel.Linked,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.File,
					Checked = designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.File,
				};
				linkedSource.CheckedChanged += radioButton_CheckedChanged;

				var datasetSource = new RadioButtonEx(provider)
				{
					Text = MapSmartPanel.Dataset,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataSet,
					Checked = designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataSet
				};
				datasetSource.CheckedChanged += radioButton_CheckedChanged;

				var rbAnalyticalData = new RadioButtonEx(provider)
				{
					Text = MapSmartPanel.AnalyticalData,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataRegion,
					Checked = (designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataRegion)
				};

				rbAnalyticalData.CheckedChanged += radioButton_CheckedChanged;
				// Enabled state is re-evaluated only when the button becomes visible. It stays
				// disabled while the layer's dataset name is null, empty, or parses to the same
				// expression as an empty string, since analytical data needs a dataset.
				rbAnalyticalData.VisibleChanged += (s, e) =>
				{
					if (rbAnalyticalData.Visible)
					{
						rbAnalyticalData.Enabled = !string.IsNullOrEmpty(designer.LayerData.DataSetName) &&
							(ExpressionInfo)designer.LayerData.DataSetName != ExpressionInfo.Parse(string.Empty);
					}
				};

				Controls.Add(embeddedSource);
				Controls.Add(linkedSource);
				Controls.Add(datasetSource);
				Controls.Add(rbAnalyticalData); ;
				// Builds the sub-panel for the type already stored in the designer so the page
				// opens with the matching controls.
				SwitchPanel(designer);
			}

			/// <summary>
			/// Replaces the current sub-panel with a new one for the designer's source type and
			/// attaches it to the designer. If the type matches no case, the previous panel
			/// instance is removed and added back unchanged.
			/// </summary>
			private void SwitchPanel(VectorLayerDesigner designer)
			{
				var provider = ServiceProvider;
				Controls.Remove(_lastPanel);
				switch (designer.SpatialData.Type)
				{
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.File:
						_lastPanel = new LinkedPanel(provider);
						_lastPanel.Attach(designer, true);
						break;
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded:
						_lastPanel = new EmbeddedPanel(provider);
						_lastPanel.Attach(designer, true);
						break;
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataSet:
						_lastPanel = new DatasetPanel(provider);
						_lastPanel.Attach(designer, true);
						break;
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataRegion:
						_lastPanel = new AnalyticalDataPanel(provider);
						_lastPanel.Attach(designer, true);
						break;
				}
				Controls.Add(_lastPanel);
			}
		}

		public class AnalyticalDataPanel : ItemBasePage<VectorLayerDesigner>
		{
			public AnalyticalDataPanel(IServiceProvider provider)
				: base(provider, "Analyticaldata_Panel")
			{
				Font = DesignerUtility.GetDialogFont(provider);
			}

			protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
			{
				// Single editor bound to the spatial data's data-region vector data property,
				// labelled as a field name.
				var analyticalDataFieldEditor = CreateEditor(MapSmartPanel.FieldName, designer.SpatialData, designer.SpatialData.DataRegionVectorDataProperty.Name);
				Controls.Add(analyticalDataFieldEditor);
			}
		}

		public class DatasetPanel : ItemBasePage<VectorLayerDesigner>
		{
			public DatasetPanel(IServiceProvider provider)
				: base(provider, "Dataset_Panel")
			{
				Font = DesignerUtility.GetDialogFont(provider);
			}

			protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
			{
				// Two editors on the spatial data: the dataset name and the field in that dataset
				// holding the spatial values.
				TypedValueEditor nameEditor = CreateEditor(MapSmartPanel.DataSetName, designer.SpatialData, designer.SpatialData.DataSetNameProperty.Name);
				TypedValueEditor nameFieldEditor = CreateEditor(MapSmartPanel.FieldName, designer.SpatialData, designer.SpatialData.DataSetSpatialFieldProperty.Name);
				Controls.Add(nameEditor);
				Controls.Add(nameFieldEditor);
			}
		}

		public partial class LinkedPanel : ItemBasePage<VectorLayerDesigner>
		{
			public LinkedPanel(IServiceProvider provider)
				: base(provider, "Linked_Panel")
			{
				_cachedLayoutSize = Size.Empty;
				Font = DesignerUtility.GetDialogFont(provider);
			}

			/// <summary>
			/// The cached size is cleared on every layout pass, so DoLayout always recomputes
			/// positions for the current width.
			/// </summary>
			protected override void OnLayout(LayoutEventArgs e)
			{
				base.OnLayout(e);
				_cachedLayoutSize = Size.Empty;
				DoLayout();
			}

			private void DoLayout()
			{
				// Nothing is positioned until the panel has been initialized.
				if (!_isInitialized)
					return;
				if (_cachedLayoutSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this))
					{
						int y = 0;
						var left = LayoutUtils.GetIndention(ControlRendering, _fileEditor);
						var gutter = LayoutUtils.GetGutter(ControlRendering, _fileEditor, _browseButton);

						// The file editor takes the remaining width. Example: width 300, indent
						// 10, gutter 6, button 60 gives an editor 224 wide, and the button starts
						// at its right edge plus 6.
						var buttonWidth = GetBrowseButtonWidth();
						_fileEditor.SetBounds(left, y, Size.Width - (gutter + left + buttonWidth), 0, BoundsSpecified.Location | BoundsSpecified.Width);
						// The button's top is the editor's bottom minus the button height, so
						// their bottoms line up even when the editor has a label above its input.
						_browseButton.SetBounds(_fileEditor.Right + gutter, _fileEditor.Bottom - _browseButton.Height, buttonWidth, 0, BoundsSpecified.Location | BoundsSpecified.Width);

						y = _fileEditor.Bottom;
						// Panel height is the bottom of the file editor, the lowest control.
						_cachedLayoutSize = new Size(Width, y);

					}
				}
			}

			/// <summary>
			/// Measures the button caption, wrapped to the client width, and adds the button's text
			/// padding. Convert.ToInt32 rounds the float to the nearest integer, so 47.6 becomes
			/// 48.
			/// </summary>
			private int GetBrowseButtonWidth()
			{
				using (var g = CreateGraphics())
				{
					var measureSize = g.MeasureString(_browseButton.Text, _browseButton.Font, ClientSize.Width);
					return System.Convert.ToInt32(measureSize.Width) + _browseButton.ControlInfo.ButtonTextPadding;
				}
			}
		}

		public partial class EmbeddedPanel : ItemBasePage<VectorLayerDesigner>
		{
			public EmbeddedPanel(IServiceProvider provider)
				: base(provider, "Embedded_Panel")
			{
				_cachedLayoutSize = Size.Empty;
				Font = DesignerUtility.GetDialogFont(provider);
			}

			/// <summary>
			/// As in the linked panel, each layout pass clears the cache and recomputes positions.
			/// </summary>
			protected override void OnLayout(LayoutEventArgs e)
			{
				base.OnLayout(e);
				_cachedLayoutSize = Size.Empty;
				DoLayout();
			}

			private void DoLayout()
			{
				// Layout waits until the panel has been initialized.
				if (!_isInitialized)
					return;
				if (_cachedLayoutSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this))
					{
						int y = 0;
						var left = LayoutUtils.GetIndention(ControlRendering, _importLabel);
						var gutter = LayoutUtils.GetGutter(ControlRendering, _importLabel, _browseButton);
						// Label and browse button share the first row, each sized to its measured
						// text; the fields editor goes below them.
						var labelWidth = GetControlWidth(_importLabel);
						var buttonWidth = GetControlWidth(_browseButton);
						_importLabel.SetBounds(left, y, labelWidth, 0, BoundsSpecified.Location | BoundsSpecified.Width);
						// Bottom-aligns the browse button with the import label.
						_browseButton.SetBounds(_importLabel.Right + gutter, _importLabel.Bottom - _browseButton.Height, buttonWidth, 0, BoundsSpecified.Location | BoundsSpecified.Width);

						var gap = LayoutUtils.GetGap(ControlRendering, _importLabel, _browseButton);
						// The fields editor starts one gap below the label row and spans the
						// client width.
						y = _importLabel.Bottom + gap;
						_fieldsEditor.SetBounds(left, y, ClientSize.Width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

						y = _fieldsEditor.Bottom;
						_cachedLayoutSize = new Size(Width, y);
					}
				}
			}

			/// <summary>
			/// Text width plus the browse button's text padding; the same padding is applied when
			/// measuring the label.
			/// </summary>
			private int GetControlWidth(Control control)
			{
				using (Graphics g = CreateGraphics())
				{
					SizeF measureSize = g.MeasureString(control.Text, control.Font, ClientSize.Width);
					return Convert.ToInt32(measureSize.Width) + _browseButton.ControlInfo.ButtonTextPadding;
				}
			}
		}

		private class FieldsCollectionEditor : CollectionEditor<MapFieldDefinition, MapFieldDefinitionDesigner>
		{
			public FieldsCollectionEditor(IServiceProvider provider, DesignCollection<MapFieldDefinition, MapFieldDefinitionDesigner> items) : base(provider, items, MapSmartPanel.SpatialFields)
			{
				Initialize();
			}

			/// <summary>
			/// Iterator: the placeholder designer is created when enumeration starts, and both
			/// yielded editors (name, then data type) bind to that one designer over a new, empty
			/// field definition.
			/// </summary>
			protected override IEnumerable<Control> CreateItemEditors()
			{
				var fieldDesigner = new MapFieldDefinitionDesigner(null, new MapFieldDefinition());
				var nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.FieldName, fieldDesigner, fieldDesigner.NameProperty.Name);
				yield return nameEditor;
				var columIndex = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.FieldType, fieldDesigner, fieldDesigner.DataTypeProperty.Name);
				yield return columIndex;

			}

			/// <summary>
			/// Each field appears in the list by its name only.
			/// </summary>
			protected override ListViewItem ToNestedViewItem(MapFieldDefinitionDesigner item)
			{
				return new ListViewItem(item.Component.Name);
			}
		}

		public class FilterPage : ItemBasePage<VectorLayerDesigner>
		{
			public FilterPage(IServiceProvider provider)
				: base(provider, "Filter_Panel")
			{
				Font = DesignerUtility.GetDialogFont(provider);
			}

			protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
			{
				// The layer data is wrapped in a filters property provider so the shared filters
				// panel can edit its filters.
				Controls.Add(new FiltersPagePanel(ServiceProvider, new LayerDataFiltersPropertyProvider(designer.LayerData)));
			}
		}

		/// <summary>
		/// Represents panel for editing the filters on the <see cref="LayerData.LayerData"/>.
		/// </summary>
		internal sealed class FiltersPagePanel : FiltersPageBase
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="FiltersPagePanel"/> with given 
			/// <paramref name="serviceProvider"/>, <paramref name="provider"/>.
			/// </summary>
			/// <param name="serviceProvider">The service provider.</param>
			/// <param name="provider">The filters properties provider.</param>
			public FiltersPagePanel(IServiceProvider serviceProvider, IFiltersPropertyProvider provider)
				: base(serviceProvider, provider)
			{
			}
		}

		public partial class AnalyticalPage : ItemBasePage<VectorLayerDesigner>
		{
			public AnalyticalPage(IServiceProvider provider)
				: base(provider, "Analytical_Panel")
			{
				Font = DesignerUtility.GetDialogFont(provider);
			}

			protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
			{
				// Dataset name editor on the layer data, separate from the spatial data's dataset
				// name edited on the general page.
				TypedValueEditor nameEditor = CreateEditor(MapSmartPanel.DataSetName, designer.LayerData, designer.LayerData.DataSetNameProperty.Name);
				var bindingFieldsCollectionEditor = new BindingFieldsCollectionEditor(ServiceProvider,
																					  designer.LayerData.BindingFieldPairs,
																						MapSmartPanel.AnalyticalDataGridTitle,
																					  designer);
				Controls.Add(nameEditor);
				// A 3-pixel empty label used as vertical spacing between the name editor and the
				// bindings grid.
				Controls.Add(new Label() { Height = 3 });
				Controls.Add(bindingFieldsCollectionEditor);
			}

			private partial class BindingFieldsCollectionEditor : CollectionEditor<MapBindingFieldPair, VectorLayerDesigner.MapBindingFieldPairDesigner>, System.IServiceProvider
			{
				public BindingFieldsCollectionEditor(IServiceProvider provider,
					DesignCollection<MapBindingFieldPair, VectorLayerDesigner.MapBindingFieldPairDesigner> items, string titleText,
					VectorLayerDesigner layerDesigner) : base(provider, items, titleText)
				{
					// Stored before Initialize runs because the overridden item-editor and
					// GetService methods read it.
					_layerDesigner = layerDesigner;
					Initialize();
				}

				protected override IEnumerable<Control> CreateItemEditors()
				{
					MapBindingFieldPair bindingFieldPair = new MapBindingFieldPair();
					// The pair designer gets a site built from a deferred lookup of this editor's
					// Site and from this editor itself, which answers IMapSpatialDataProvider
					// requests in GetService.
					var bindingFieldPairDesigner = new VectorLayerDesigner.MapBindingFieldPairDesigner(bindingFieldPair, _layerDesigner) { Site = new ItemSite(() => Site, this, string.Empty) };
					var fieldNameEditor = new TypedValueEditor(ServiceProvider,
						LayoutStyle.LabelAbove,
						MapSmartPanel.AnalyticalDataFieldNameLabel,
						bindingFieldPairDesigner,
						nameof(MapBindingFieldPair.FieldName));
					// Yields the field-name editor, then the binding-expression editor, both bound
					// to the same placeholder pair.
					yield return fieldNameEditor;

					var bindingExpressionEditor = new TypedValueEditor(ServiceProvider,
						LayoutStyle.LabelAbove,
						MapSmartPanel.AnalyticalDataFieldValueLabel,
						bindingFieldPairDesigner, nameof(MapBindingFieldPair.BindingExpression));
					yield return bindingExpressionEditor;
				}

				protected override ListViewItem ToNestedViewItem(VectorLayerDesigner.MapBindingFieldPairDesigner bindingFieldPairDesigner)
				{
					var bindingFieldPair = bindingFieldPairDesigner.Component;
					// Three entries matching the three columns from InitializeNestedView: spatial
					// field name, the delimiter, then the analytical expression, each shortened
					// for display. Reordering one list requires reordering the other.
					return new ListViewItem(new[] { DesignerHelper.ShortenDisplayText((string)bindingFieldPair.FieldName), Delimeter, DesignerHelper.ShortenDisplayText((string)bindingFieldPair.BindingExpression) });
				}

				protected override ListView InitializeNestedView()
				{
					// Single-select, details view with full-row selection, so each binding pair
					// reads as one row.
					var rtn = new ListViewEx(ServiceProvider)
					{
						MultiSelect = false,
						View = View.Details,
						FullRowSelect = true,
						BorderStyle = BorderStyle.None
					};
					rtn.Columns.Add(SpatialFieldColumnKey);
					rtn.Columns.Add(DelimeterColumnKey);
					rtn.Columns.Add(AnalyticalFieldColumnKey);
					return rtn;
				}

				protected override void LayoutNestedView(ListView listView)
				{
					// The two text columns split what the delimiter column leaves. Example: width
					// 250 and delimiter 20 gives 115 each; with an odd remainder, integer division
					// drops the spare pixel.
					listView.Columns[0].Width = listView.Columns[2].Width = (listView.Width - DelimeterWidth) / 2;
					listView.Columns[1].Width = DelimeterWidth;
				}

				public object GetService(Type serviceType)
				{
					// A new SpatialDataProvider over the layer designer is created on every
					// request; any other service type returns null.
					return serviceType == typeof(IMapSpatialDataProvider) ? new SpatialDataProvider(_layerDesigner) : null;
				}
			}

		}
	}
}
