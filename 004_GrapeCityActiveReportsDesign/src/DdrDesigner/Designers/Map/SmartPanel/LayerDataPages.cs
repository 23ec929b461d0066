/*
 * Builds the wizard pages that configure where a vector map layer gets its spatial data, how its
 * records are filtered, and how dataset fields bind to spatial fields. The general page shows four
 * radio buttons for the spatial source kind, and below them a subpanel that matches the selection:
 * embedded, linked file, dataset or analytical data region. Each page builds its controls in
 * InitializeControls against one shared VectorLayerDesigner and binds its editors to properties of
 * that designer's SpatialData or LayerData. The linked and embedded panels place their controls by
 * hand and ignore layout requests until their controls exist. Two collection editors supply
 * per-item editors and list rows for field definitions and binding pairs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Rdl;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	/// <summary>
	/// The implementation of the panels showing in the map wizard.
	/// </summary>
	internal static class LayerDataPages
	{
		#region GeneralPage - first panel, selecting the type of the spatial field data.
		public class GeneralPage : ItemBasePage<VectorLayerDesigner>
		{
			/// <summary>
			/// The subpanel currently shown under the radio buttons; SwitchPanel removes it and
			/// adds a replacement each time the source type changes.
			/// </summary>
			private ItemBasePage<VectorLayerDesigner>? _lastPanel;

			public GeneralPage(IServiceProvider serviceProvider)
				: base(serviceProvider, "General_Panel") { }

			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner designer)
			{
				var sp = ServiceProvider;

				EventHandler radioButtonCheckedChanged = (sender, args) =>
				{
					// Each button's Tag holds its enum value, set in its initializer below, so
					// this one handler serves all four buttons.
					var sourceType = (VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType)((Control)sender).Tag;

					// autochecked=false != !checked state.
					// when autocheck is set to 'false' the control changes it's
					// state and raises OnCheckedChanged, and then, if autocheck
					// is set to 'false', it does not raise OnClick
					if (((RadioButton)sender).Checked)
					{
						// The new type is stored first, then optional properties are published,
						// and then SwitchPanel reads designer.SpatialData.Type, so this order
						// decides which subpanel appears.
						designer.SpatialData.TypeProperty.SetValue(designer.SpatialData, sourceType);
						designer.LayerData.PublishOptionalProperties();
						SwitchPanel(designer);
					}
				};

				Controls.Add(new ControlGroupHeadingLabel(sp)
				{
					Text = Resources.SmartPanels.Map.SpatialDataSource
				});

				// Checked is set in the initializer, before the handler is attached, so building
				// the buttons does not call SwitchPanel. The initial subpanel comes from the
				// explicit call at the end of this method.
				var rbEmbedded = new RadioButtonEx(sp)
				{
					Text = Resources.SmartPanels.Map.Embedded,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded,
					Checked = designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded
				};
				rbEmbedded.CheckedChanged += radioButtonCheckedChanged;

				var rbLinked = new RadioButtonEx(sp)
				{
					Text = Resources.SmartPanels.Map.Linked,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.File,
					Checked = designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.File
				};
				rbLinked.CheckedChanged += radioButtonCheckedChanged;

				var rbDataset = new RadioButtonEx(sp)
				{
					Text = Resources.SmartPanels.Map.Dataset,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataSet,
					Checked = designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataSet
				};
				rbDataset.CheckedChanged += radioButtonCheckedChanged;

				var rbAnalyticalData = new RadioButtonEx(sp)
				{
					Text = Resources.SmartPanels.Map.AnalyticalData,
					Indentions = 1,
					Tag = VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataRegion,
					Checked = designer.SpatialData.Type == VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataRegion
				};
				rbAnalyticalData.CheckedChanged += radioButtonCheckedChanged;
				// The enabled state is recomputed each time the button becomes visible, so it
				// follows any change to LayerData.DataSetName made since it was last shown.
				rbAnalyticalData.VisibleChanged += (o, eventArgs) =>
				{
					if (!rbAnalyticalData.Visible)
						return;

					// The analytical option is usable only when the layer data names a dataset, as
					// both a non-empty string and a value that differs from an empty
					// ExpressionInfo. For example, an unset dataset name leaves the button
					// disabled.
					rbAnalyticalData.Enabled =
						!string.IsNullOrEmpty(designer.LayerData.DataSetName) &&
						designer.LayerData.DataSetName != (ExpressionInfo)string.Empty;
				};

				Controls.Add(rbEmbedded);
				Controls.Add(rbLinked);
				Controls.Add(rbDataset);
				Controls.Add(rbAnalyticalData);

				// Shows the subpanel for the type the designer already holds, because no
				// CheckedChanged fired during construction.
				SwitchPanel(designer);
			}

			/// <summary>
			/// Replaces the current subpanel with a new one chosen by SpatialData.Type, attaches it
			/// to the same designer and adds it back to Controls.
			/// </summary>
			private void SwitchPanel(VectorLayerDesigner designer)
			{
				var sp = ServiceProvider;

				// On the first call _lastPanel is still null, because no subpanel has been shown
				// yet.
				Controls.Remove(_lastPanel);

				// A type that matches none of these cases leaves _lastPanel unchanged, so the
				// panel just removed is added back.
				switch (designer.SpatialData.Type)
				{
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataSet:
						_lastPanel = new DatasetPanel(sp);
						// Every subpanel here is newly constructed, so each one is attached as a
						// first activation.
						_lastPanel.Attach(designer, firstActivation: true);
						break;
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.DataRegion:
						_lastPanel = new AnalyticalDataPanel(sp);
						_lastPanel.Attach(designer, firstActivation: true);
						break;
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.Embedded:
						_lastPanel = new EmbeddedPanel(sp);
						_lastPanel.Attach(designer, firstActivation: true);
						break;
					case VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType.File:
						_lastPanel = new LinkedPanel(sp);
						_lastPanel.Attach(designer, firstActivation: true);
						break;
				}

				Controls.Add(_lastPanel);
			}
		}
		#endregion
		// /GeneralPage

		#region AnalyticalDataPanel.
		public class AnalyticalDataPanel : ItemBasePage<VectorLayerDesigner>
		{
			public AnalyticalDataPanel(IServiceProvider serviceProvider)
				: base(serviceProvider, "Analyticaldata_Panel") { }

			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner designer)
			{
				// One editor, bound by property name to the data-region vector data of the spatial
				// data designer.
				var fieldEditor = CreateEditor(
					Resources.SmartPanels.Map.FieldName,
					designer.SpatialData,
					designer.SpatialData.DataRegionVectorDataProperty.Name);

				Controls.Add(fieldEditor);
			}
		}
		#endregion
		// /AnalyticalDataPanel.

		#region DatasetPanel - panel showing when spatial vectors's source - DataSet.
		public class DatasetPanel : ItemBasePage<VectorLayerDesigner>
		{
			public DatasetPanel(IServiceProvider serviceProvider)
				: base(serviceProvider, "Dataset_Panel") { }

			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner designer)
			{
				// Both editors write to SpatialData. The dataset on AnalyticalPage belongs to
				// LayerData instead, and that one controls whether the analytical radio button is
				// enabled.
				var datasetEditor = CreateEditor(
					Resources.SmartPanels.Map.DataSetName,
					designer.SpatialData,
					designer.SpatialData.DataSetNameProperty.Name);

				var fieldEditor = CreateEditor(
					Resources.SmartPanels.Map.FieldName,
					designer.SpatialData,
					designer.SpatialData.DataSetSpatialFieldProperty.Name);

				Controls.Add(datasetEditor);
				Controls.Add(fieldEditor);
			}
		}
		#endregion
		// /DatasetPanel

		#region LinkedPanel - panel showing when spatial vectors's source is linked.
		public class LinkedPanel : ItemBasePage<VectorLayerDesigner>
		{
			/// <summary>
			/// False while InitializeControls creates the controls. While it is false, DoLayout
			/// returns before it touches the unassigned editor or button.
			/// </summary>
			private bool _isInitialized;
			/// <summary>
			/// Marked non-null with null! because InitializeControls assigns it before
			/// _isInitialized becomes true.
			/// </summary>
			private TypedValueEditor _fileEditor = null!;
			private ButtonEx _browseButton = null!;
			/// <summary>
			/// Height of the laid-out content below the last control; an empty size means a layout
			/// is still needed.
			/// </summary>
			private Size _cachedLayoutSize = Size.Empty;

			public LinkedPanel(IServiceProvider serviceProvider)
				: base(serviceProvider, "Linked_Panel") { }

			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner designer)
			{
				_isInitialized = false;

				_fileEditor = CreateEditor(
					Resources.SmartPanels.Map.FileName,
					designer.SpatialData,
					designer.SpatialData.ShapeFileSourceProperty.Name);

				// AutoSize is set, but DoLayout still sets the width explicitly from the measured
				// text.
				_browseButton = new ButtonEx(ServiceProvider) { Text = Resources.SmartPanels.Map.Browse, AutoSize = true };

				_browseButton.Click += (a, b) =>
				{
					using (var openFileDialog = new OpenFileDialog { Filter = Resources.MapWizard.EsriFilesFilter })
					{
						// The dialog is owned by this panel; on Cancel nothing changes.
						if (openFileDialog.ShowDialog(this) != DialogResult.OK)
						{
							return;
						}

						// The chosen path is shown in the editor first and then written through
						// the property descriptor, so the editor shows the path even if the write
						// below throws.
						var value = ExpressionInfo.FromString(openFileDialog.FileName);
						_fileEditor.Value = value;
						try
						{
							designer.SpatialData.ShapeFileSourceProperty.SetValue(designer.SpatialData, value);
						}
						catch (Exception exception)
						{
							// With an IUIService available the error is shown and swallowed;
							// without one, the exception is rethrown to the caller of the click
							// handler.
							var uiService = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
							if (uiService != null)
							{
								uiService.ShowError(exception.Message);
								return;
							}

							throw;
						}
					}
				};

				Controls.Add(_fileEditor);
				Controls.Add(_browseButton);

				_isInitialized = true;
			}

			/// <summary>
			/// Clears the stored size on every layout pass, so DoLayout always recomputes
			/// positions, for example after a resize.
			/// </summary>
			protected override void OnLayout(LayoutEventArgs levent)
			{
				base.OnLayout(levent);

				// Layout will be done in case of any changes
				_cachedLayoutSize = Size.Empty;
				DoLayout();
			}

			private void DoLayout()
			{
				if (!_isInitialized)
				{
					return;
				}
				if (!_cachedLayoutSize.IsEmpty)
				{
					return;
				}

				// Layout is suspended while the bounds are set and is performed once when the
				// transaction is disposed.
				using (new SuspendLayoutTransaction(this, performLayoutOnDispose: true))
				{
					int yCoordinateForNextElement = 0;
					// File edit box should be indented as a tree
					int indention = LayoutUtils.GetIndention(ControlRendering, _fileEditor);
					// The horizontal space between the editor and the button.
					int gutter = LayoutUtils.GetGutter(ControlRendering, _fileEditor, _browseButton);
					// The editor takes the remaining width. For example, a client width of 300,
					// indention 16, gutter 6 and button 60 give an editor 218 wide; the button
					// then starts at 16+218+6=240 and ends at 300.
					int buttonWidth = GetBrowseButtonWidth();

					// _fileEditor
					_fileEditor.SetBounds(
						indention,
						yCoordinateForNextElement,
						ClientSize.Width - (gutter + indention + buttonWidth),
						0,
						BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					// _browseButton
					_browseButton.SetBounds(
						_fileEditor.Right + gutter,
						_fileEditor.Bottom - _browseButton.Height,
						buttonWidth,
						0,
						BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					// Height is left out of BoundsSpecified, so each control keeps its own height,
					// and the button is aligned to the editor's bottom edge.
					yCoordinateForNextElement = _fileEditor.Bottom;

					// Stores the panel width and the bottom of the lowest control as the content
					// size.
					_cachedLayoutSize = new Size(Width, yCoordinateForNextElement);
				}
			}

			/// <summary>
			/// Measures the button caption with the button's font, limited to the client width, and
			/// adds the button's text padding. For example, text 41.6 wide plus padding 16 gives
			/// 58.
			/// </summary>
			private int GetBrowseButtonWidth()
			{
				int returnValue;
				using (var graphics = CreateGraphics())
				{
					var size = graphics.MeasureString(_browseButton.Text, _browseButton.Font, ClientSize.Width);
					returnValue = Convert.ToInt32(size.Width) + ((ButtonInfo)_browseButton.ControlInfo).ButtonTextPadding;
				}

				return returnValue;
			}
		}
		#endregion
		// /LinkedPanel

		#region EmbeddedPanel - panel for selecting ESRI data and pushing it into FieldDefinitions.
		public class EmbeddedPanel : ItemBasePage<VectorLayerDesigner>
		{
			/// <summary>
			/// Keeps DoLayout from running while InitializeControls is still creating the controls.
			/// </summary>
			private bool _isInitialized;
			private LabelEx _importLabel = null!;
			private ButtonEx _browseButton = null!;
			private FieldsCollectionEditor _fieldsEditor = null!;
			private Size _cachedLayoutSize = Size.Empty;

			public EmbeddedPanel(IServiceProvider serviceProvider)
				: base(serviceProvider, "Embedded_Panel") { }

			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner designer)
			{
				_isInitialized = false;

				_importLabel = new LabelEx(ServiceProvider)
				{
					Text = Resources.SmartPanels.Map.ImportSpatialDataFromFile
				};

				_browseButton = new ButtonEx(ServiceProvider) { Text = Resources.SmartPanels.Map.Browse, AutoSize = true };

				// The editor works directly on the designer's FieldDefinitions collection.
				_fieldsEditor = new FieldsCollectionEditor(ServiceProvider, designer.FieldDefinitions);

				_browseButton.Click += (a, b) =>
				{
					using (var openFileDialog = new OpenFileDialog { Filter = Resources.MapWizard.EsriFilesFilter })
					using (var fileQuality = new EsriQualityControl())
					{
						// The quality control is passed as an extra control for the open dialog.
						// Cancelling returns before anything is decoded.
						if (FileDialogExtension.ShowDialog(openFileDialog, null, fileQuality) != DialogResult.OK)
						{
							return;
						}

						var shxFilename = openFileDialog.FileName;
						// The quality setting is turned into a fraction. For example, a value of
						// 50 with a maximum of 100 gives 0.5, which is passed to the decoder.
						var fraction = fileQuality.Value / (float)fileQuality.MaxValue;
						// The decoder reports errors through this callback. It shows the message
						// when an IUIService exists and throws the exception otherwise.
						var esriRecords = EsriDataDecoder.Decode(shxFilename, fraction,
							ex =>
							{
								if (ServiceProvider.GetService(typeof(IUIService)) is IUIService uiService)
								{
									uiService.ShowError(ex.Message);
									return;
								}

								throw ex;
							});

						// The decoded records are handed to MapDesigner.InitializeLayer together
						// with this layer's designer.
						MapDesigner.InitializeLayer(designer, esriRecords);
					}
				};

				Controls.Add(_importLabel);
				Controls.Add(_browseButton);
				Controls.Add(_fieldsEditor);

				_isInitialized = true;
			}

			protected override void OnLayout(LayoutEventArgs levent)
			{
				base.OnLayout(levent);

				// Layout will be done in case of any changes
				_cachedLayoutSize = Size.Empty;
				// As in LinkedPanel, clearing the stored size first makes DoLayout run on every
				// layout pass.
				DoLayout();
			}

			private void DoLayout()
			{
				if (!_isInitialized)
				{
					return;
				}
				if (!_cachedLayoutSize.IsEmpty)
				{
					return;
				}

				using (new SuspendLayoutTransaction(this, performLayoutOnDispose: true))
				{
					int yCoordinateForNextElement = 0;
					// File edit box should be indented as a tree
					int indention = LayoutUtils.GetIndention(ControlRendering, _importLabel);
					int gutter = LayoutUtils.GetGutter(ControlRendering, _importLabel, _browseButton);
					int importLabelWidth = GetControlWidth(_importLabel);
					int browseButtonWidth = GetControlWidth(_browseButton);

					// _importLabel
					_importLabel.SetBounds(
						indention,
						yCoordinateForNextElement,
						importLabelWidth,
						0,
						BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					// _browseButton
					_browseButton.SetBounds(
						_importLabel.Right + gutter,
						_importLabel.Bottom - _browseButton.Height,
						browseButtonWidth,
						0,
						BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					// The vertical gap between the label row and the fields editor.
					var gap = LayoutUtils.GetGap(ControlRendering, _importLabel, _browseButton);
					yCoordinateForNextElement = _importLabel.Bottom + gap;

					// _fieldsEditor
					_fieldsEditor.SetBounds(
						indention,
						yCoordinateForNextElement,
						ClientSize.Width,
						0,
						BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					yCoordinateForNextElement = _fieldsEditor.Bottom;

					// The stored height ends at the bottom of the fields editor, the lowest
					// control.
					_cachedLayoutSize = new Size(Width, yCoordinateForNextElement);
				}
			}

			/// <summary>
			/// Returns the measured text width of the control, plus the browse button's text
			/// padding.
			/// </summary>
			private int GetControlWidth(Control control)
			{
				int returnValue;
				using (var graphics = CreateGraphics())
				{
					var size = graphics.MeasureString(control.Text, control.Font, ClientSize.Width);
					returnValue = Convert.ToInt32(size.Width) + ((ButtonInfo)_browseButton.ControlInfo).ButtonTextPadding;
				}

				return returnValue;
			}
		}
		#endregion
		// /EmbeddedPanel

		#region Specialized CollectionEditor for list of FieldDefinitions.
		private class FieldsCollectionEditor : CollectionEditor<MapFieldDefinition, MapFieldDefinitionDesigner>
		{
			public FieldsCollectionEditor(
				IServiceProvider serviceProvider,
				DesignCollection<MapFieldDefinition, MapFieldDefinitionDesigner> collection)
				: base(serviceProvider, collection, Resources.SmartPanels.Map.SpatialFields)
			{
				// Initialize is called after the base constructor has stored the collection and
				// title.
				Initialize();
			}

			/// <summary>
			/// The iterator yields two editors, for name and data type, both bound to a throwaway
			/// designer. Each time the sequence is enumerated, a new designer is made.
			/// </summary>
			protected override IEnumerable<Control> CreateItemEditors()
			{
				// This item designer does not participate in the design collection.
				// Its own properties used just to initialize the editors.
				// These editors are returned as direct children, so will be added to the panel.
				var itemDesigner = new MapFieldDefinitionDesigner(
					component: new MapFieldDefinition());

				// Editors are bound by property name to the throwaway designer, with labels above
				// the inputs.
				var nameEditor = new TypedValueEditor(
					ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Map.FieldName,
					itemDesigner, itemDesigner.NameProperty.Name);

				yield return nameEditor;

				var typeEditor = new TypedValueEditor(
					ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Map.FieldType,
					itemDesigner, itemDesigner.DataTypeProperty.Name);

				yield return typeEditor;
			}

			protected override ListViewItem ToNestedViewItem(MapFieldDefinitionDesigner itemDesigner)
			{
				// Each row in the nested list shows only the field name.
				return new ListViewItem(itemDesigner.Component.Name);
			}
		}
		#endregion
		// /FieldsCollectionEditor

		#region FilterPage.
		public class FilterPage : ItemBasePage<VectorLayerDesigner>
		{
			public FilterPage(IServiceProvider serviceProvider)
				: base(serviceProvider, "Filter_Panel") { }

			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner designer)
			{
				// The filters panel edits LayerData.Filters through the provider below.
				Controls.Add(new FiltersPagePanel(ServiceProvider, new LayerDataFiltersPropertyProvider(designer.LayerData)));
			}
		}

		private sealed class LayerDataFiltersPropertyProvider : IFiltersPropertyProvider
		{
			private readonly VectorLayerDesigner.LayerDataDesigner _layerDataDesigner;

			public LayerDataFiltersPropertyProvider(VectorLayerDesigner.LayerDataDesigner layerDataDesigner)
			{
				_layerDataDesigner = layerDataDesigner;
			}

			/// <summary>
			/// Reports the layer data designer as the component that owns the filters.
			/// </summary>
			public IComponent Owner => _layerDataDesigner;

			/// <summary>
			/// Looks up the Filters property descriptor by name on the designer's runtime type.
			/// </summary>
			public PropertyDescriptor PropertyDescriptor
				=> TypeDescriptor.GetProperties(_layerDataDesigner.GetType())[nameof(VectorLayerDesigner.LayerDataDesigner.Filters)];

			public IList<Filter> Filters => _layerDataDesigner.Filters;

			public void Update()
			{
			}
		}

		internal sealed class FiltersPagePanel : FiltersPageBase
		{
			public FiltersPagePanel(IServiceProvider serviceProvider, IFiltersPropertyProvider filtersPropertyProvider)
				: base(serviceProvider, filtersPropertyProvider)
			{
			}
		}
		#endregion
		// /FilterPage.

		#region AnalyticalPage - panel for data set to feature field mappings.
		public class AnalyticalPage : ItemBasePage<VectorLayerDesigner>
		{
			public AnalyticalPage(IServiceProvider serviceProvider)
				: base(serviceProvider, "Analytical_Panel") { }

			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner designer)
			{
				var datasetEditor = CreateEditor(
					Resources.SmartPanels.Map.DataSetName,
					designer.LayerData,
					designer.LayerData.DataSetNameProperty.Name);

				// Edits LayerData.BindingFieldPairs. It gets the layer designer so that the item
				// designers it creates can reach the layer.
				var bindingFieldsEditor = new BindingFieldsCollectionEditor(ServiceProvider,
					designer.LayerData.BindingFieldPairs, Resources.SmartPanels.Map.AnalyticalDataGridTitle, designer);

				Controls.Add(datasetEditor);
				// A 10-pixel-high empty label that separates the dataset editor from the grid.
				Controls.Add(new Label { Height = 10 });
				Controls.Add(bindingFieldsEditor);
			}

			/// <summary>
			/// Also serves as the service provider of its item designers' site, which is why it
			/// implements IServiceProvider.
			/// </summary>
			private class BindingFieldsCollectionEditor : CollectionEditor<MapBindingFieldPair, VectorLayerDesigner.MapBindingFieldPairDesigner>, IServiceProvider
			{
				/// <summary>
				/// Column keys for the three nested list columns: spatial field, separator and
				/// analytical expression.
				/// </summary>
				private const string SpatialFieldColumnKey = "spatial";
				private const string DelimeterColumnKey = "separator";
				private const string AnalyticalFieldColumnKey = "analytical";
				private const string Delimeter = "::";
				/// <summary>
				/// Fixed pixel width of the separator column; the other two columns share what is
				/// left.
				/// </summary>
				private const int DelimeterWidth = 20;
				private readonly VectorLayerDesigner _layerDesigner;

				public BindingFieldsCollectionEditor(
					IServiceProvider serviceProvider,
					DesignCollection<MapBindingFieldPair, VectorLayerDesigner.MapBindingFieldPairDesigner> collection,
					string toolbarTitle, VectorLayerDesigner layerDesigner)
					: base(serviceProvider, collection, toolbarTitle)
				{
					// Assigned before Initialize, so the field is already set when
					// CreateItemEditors reads it.
					_layerDesigner = layerDesigner;
					Initialize();
				}

				/// <summary>
				/// The item designer gets an ItemSite built from this editor's Site and this editor
				/// as service provider. This gives the field name editor access to
				/// IMapSpatialDataProvider through GetService.
				/// </summary>
				protected override IEnumerable<Control> CreateItemEditors()
				{
					// This item designer does not participate in the design collection.
					// Its own properties used just to initialize the editors.
					// These editors are returned as direct children, so will be added to the panel.
					var itemDesigner = new VectorLayerDesigner.MapBindingFieldPairDesigner(new MapBindingFieldPair(), _layerDesigner)
					{
						Site = new ItemSite(() => Site, this)
					};

					var fieldNameEditor =
											new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
												Resources.SmartPanels.Map.AnalyticalDataFieldNameLabel,
												itemDesigner, itemDesigner.FieldNameProperty.Name);

					yield return fieldNameEditor;

					// The second editor binds to the binding expression, the analytical side of
					// the pair.
					var fieldValueEditor =
						new TypedValueEditor(
							ServiceProvider, LayoutStyle.LabelAbove,
							Resources.SmartPanels.Map.AnalyticalDataFieldValueLabel,
							itemDesigner, itemDesigner.BindingExpressionProperty.Name);

					yield return fieldValueEditor;
				}

				protected override ListViewItem ToNestedViewItem(VectorLayerDesigner.MapBindingFieldPairDesigner itemDesigner)
				{
					// Builds one row with three cells that line up with the three columns: field
					// name, the "::" separator and the binding expression, with the text shortened
					// for display.
					var component = itemDesigner.Component;
					return new ListViewItem(new[]
					{
						ReportHelper.ShortenDisplayText((string) component.FieldName),
						Delimeter,
						ReportHelper.ShortenDisplayText((string) component.BindingExpression)
					});
				}

				protected override ListView InitializeNestedView()
				{
					// A single-selection details view with full-row selection and no border.
					var view = new ListViewEx(ServiceProvider) { MultiSelect = false, View = View.Details, FullRowSelect = true, BorderStyle = BorderStyle.None };

					view.Columns.Add(SpatialFieldColumnKey);
					view.Columns.Add(DelimeterColumnKey);
					view.Columns.Add(AnalyticalFieldColumnKey);

					return view;
				}

				protected override void LayoutNestedView(ListView view)
				{
					// Columns 0 and 2 split the width left after the separator. For example, a
					// width of 220 gives (220-20)/2 = 100 each; a width of 221 also gives 100
					// each, leaving one pixel unused.
					view.Columns[0].Width = view.Columns[2].Width = (view.Width - DelimeterWidth) / 2;
					view.Columns[1].Width = DelimeterWidth;
				}

				/// <summary>
				/// Answers only IMapSpatialDataProvider, with a new SpatialDataProvider for this
				/// layer on each call; any other service type gets null.
				/// </summary>
				public object? GetService(Type serviceType)
				{
					if (serviceType != typeof(IMapSpatialDataProvider))
						return null;

					return new SpatialDataProvider(_layerDesigner);
				}
			}
		}
		#endregion
		// /AnalyticalPage
	}
}
