/*
 * Builds the smart-panel pages that edit a map vector layer's data: where its spatial data comes
 * from, its filters, and how analytical dataset fields bind to spatial fields. GeneralPage holds
 * four source radio buttons. Picking one writes the source type into the layer's spatial data and
 * swaps in the matching sub-panel: dataset, analytical data region, embedded import, or linked
 * file. The embedded and linked panels lay out their own controls on every layout pass. The filter
 * and analytical pages wrap the layer's filters and binding-field pairs in generic collection and
 * filter editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Esri;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    using SpatialDataSourceType = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.VectorLayerDesigner.SpatialDataDesigner.SpatialDataSourceType;

    internal static class LayerDataPages
    {
        public class GeneralPage : ItemBasePage<VectorLayerDesigner>
        {
            /// <summary>
            /// The source sub-panel now shown under the radio buttons. SwitchPanel removes it from
            /// Controls before creating a replacement, so only one sub-panel is present at a time.
            /// </summary>
            private ItemBasePage<VectorLayerDesigner>? _lastPanel;

            public GeneralPage(IServiceProvider serviceProvider)
                : base(serviceProvider, "General_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
            {
                // One handler serves all four radio buttons, and each button's Tag holds its
                // source type. Checking a button raises CheckedChanged on both the newly checked
                // and the newly unchecked button. The Checked test lets only the newly selected
                // one write the type, publish optional properties and rebuild the sub-panel, so
                // each switch happens once.
                EventHandler radioChangedHandler = (sender, args) =>
                {
                    SpatialDataSourceType sourceType = (SpatialDataSourceType)((Control)sender!).Tag!;
                    if (((RadioButton)sender!).Checked)
                    {
                        designer.SpatialData.TypeProperty.SetValue(designer.SpatialData, sourceType);
                        designer.LayerData.PublishOptionalProperties();
                        SwitchPanel(designer);
                    }
                };
                Controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = MapSmartPanel.SpatialDataSource });
                // Checked is set in the initializer before the handler is attached, so showing the
                // current type while building the page does not write it back or rebuild the
                // sub-panel.
                var rbEmbedded = new RadioButtonEx(ServiceProvider)
                {
                    Text = MapSmartPanel.Embedded,
                    Indentions = 1,
                    Tag = SpatialDataSourceType.Embedded,
                    Checked = designer.SpatialData.Type == SpatialDataSourceType.Embedded
                };
                rbEmbedded.CheckedChanged += radioChangedHandler;

                var rbLinked = new RadioButtonEx(ServiceProvider)
                {
                    Text = MapSmartPanel.Linked,
                    Indentions = 1,
                    Tag = SpatialDataSourceType.File,
                    Checked = designer.SpatialData.Type == SpatialDataSourceType.File
                };
                rbLinked.CheckedChanged += radioChangedHandler;

                var rbDataset = new RadioButtonEx(ServiceProvider)
                {
                    Text = MapSmartPanel.Dataset,
                    Indentions = 1,
                    Tag = SpatialDataSourceType.DataSet,
                    Checked = designer.SpatialData.Type == SpatialDataSourceType.DataSet
                };
                rbDataset.CheckedChanged += radioChangedHandler;

                var rbAnalyticalData = new RadioButtonEx(ServiceProvider)
                {
                    Text = MapSmartPanel.AnalyticalData,
                    Indentions = 1,
                    Tag = SpatialDataSourceType.DataRegion,
                    Checked = designer.SpatialData.Type == SpatialDataSourceType.DataRegion
                };
                rbAnalyticalData.CheckedChanged += radioChangedHandler;

                // Analytical data is only offered when the layer names a dataset. The value must
                // be neither null or empty nor equal to an empty string expression. This is
                // rechecked each time the button becomes visible, so a dataset name set later on
                // the analytical page is picked up.
                rbAnalyticalData.VisibleChanged += (s, e) => 
                {
                    if (rbAnalyticalData.Visible)
                    {
                        rbAnalyticalData.Enabled = !string.IsNullOrEmpty(designer.LayerData.DataSetName)
                            && (ExpressionInfo)designer.LayerData.DataSetName != ExpressionInfo.Parse(string.Empty, ExpressionResultType.String);
                    }
                };

                Controls.Add(rbEmbedded);
                Controls.Add(rbLinked);
                Controls.Add(rbDataset);
                Controls.Add(rbAnalyticalData);

                // Builds the first sub-panel for the type already stored on the spatial data.
                // Later calls come only from the radio handler.
                SwitchPanel(designer);
            }

            /// <summary>
            /// Replaces the sub-panel with the one for the current spatial data type. Each new
            /// panel is attached to the same layer designer before being added. If the type matches
            /// none of the four cases, _lastPanel keeps the previous instance, which has just been
            /// removed, and the last line adds it back unchanged.
            /// </summary>
            private void SwitchPanel(VectorLayerDesigner designer)
            {
                var serviceProvider = ServiceProvider;
                Controls.Remove(_lastPanel);
                switch (designer.SpatialData.Type)
                {
                    case SpatialDataSourceType.DataSet:
                        _lastPanel = new DatasetPanel(serviceProvider);
                        _lastPanel.Attach(designer, true);
                        break;
                    case SpatialDataSourceType.DataRegion:
                        _lastPanel = new AnalyticalDataPanel(serviceProvider);
                        _lastPanel.Attach(designer, true);
                        break;
                    case SpatialDataSourceType.Embedded:
                        _lastPanel = new EmbeddedPanel(serviceProvider);
                        _lastPanel.Attach(designer, true);
                        break;
                    case SpatialDataSourceType.File:
                        _lastPanel = new LinkedPanel(serviceProvider);
                        _lastPanel.Attach(designer, true);
                        break;
                }
                Controls.Add(_lastPanel);
            }
        }

        public class AnalyticalDataPanel : ItemBasePage<VectorLayerDesigner>
        {
            public AnalyticalDataPanel(IServiceProvider serviceProvider)
                : base(serviceProvider, "Analyticaldata_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
            {
                // The spatial vector data is read from a field of the enclosing data region, so a
                // single field editor is enough here.
                TypedValueEditor fieldEditor = CreateEditor(
                    MapSmartPanel.FieldName,
                    designer.SpatialData,
                    designer.SpatialData.DataRegionVectorDataProperty.Name);

                Controls.Add(fieldEditor);
            }
        }

        public class DatasetPanel : ItemBasePage<VectorLayerDesigner>
        {
            public DatasetPanel(IServiceProvider serviceProvider)
                : base(serviceProvider, "Dataset_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
            {
                // Dataset sourcing needs two values, which dataset and which of its fields holds
                // the spatial data. Both edit properties of the layer's spatial data object.
                TypedValueEditor datasetNameEditor = CreateEditor(
                    MapSmartPanel.DataSetName,
                    designer.SpatialData,
                    designer.SpatialData.DataSetNameProperty.Name);

                TypedValueEditor fieldEditor = CreateEditor(
                    MapSmartPanel.FieldName,
                    designer.SpatialData,
                    designer.SpatialData.DataSetSpatialFieldProperty.Name);

                Controls.Add(datasetNameEditor);
                Controls.Add(fieldEditor);
            }
        }

        public class LinkedPanel : ItemBasePage<VectorLayerDesigner>
        {
            /// <summary>
            /// False while InitializeControls runs, so a layout pass raised while the editor and
            /// button are still being created and added skips DoLayout and never reaches the null
            /// fields.
            /// </summary>
            private bool _isInitialized;
            /// <summary>
            /// Height of the laid-out content, or Empty when a fresh layout is needed. OnLayout
            /// clears it before calling DoLayout, so every layout pass recalculates the bounds.
            /// </summary>
            private Size _cachedLayoutSize = Size.Empty;
            private TypedValueEditor? _fileEditor;
            private ButtonEx? _browseButton;

            public LinkedPanel(IServiceProvider serviceProvider)
                : base(serviceProvider, "Linked_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
            {
                _isInitialized = false;
                _fileEditor = CreateEditor(
                    MapSmartPanel.FileName,
                    designer.SpatialData,
                    designer.SpatialData.ShapeFileSourceProperty.Name);

                _browseButton = new ButtonEx(ServiceProvider)
                {
                    Text = MapSmartPanel.Browse,
                    AutoSize = true
                };

                // The chosen path is wrapped as a string expression and shown in the editor first,
                // then written to the shape file source property. If the write throws, the message
                // is shown through the designer's IUIService. If that service is missing, the
                // exception is rethrown with its original stack.
                _browseButton.Click += (s, e) =>
                {
                    using var openDiag = new OpenFileDialog() { Filter = MapWizard.EsriFilesFilter };
                    // Cancelling the dialog leaves both the editor and the property untouched.
                    if (openDiag.ShowDialog() != DialogResult.OK)
                        return;
                    var fileExpr = ExpressionInfo.Parse($"{openDiag.FileName}", ExpressionResultType.String);
                    _fileEditor!.Value = fileExpr;
                    try
                    {
                        designer.SpatialData.ShapeFileSourceProperty.SetValue(designer.SpatialData, fileExpr);
                    }
                    catch (Exception ex)
                    {
                        var uiService = ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
                        if (uiService is null)
                            throw;
                        uiService.ShowError(ex.Message);
                    }
                };

                Controls.Add(_fileEditor);
                Controls.Add(_browseButton);
                _isInitialized = true;
            }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                base.OnLayout(levent);
                _cachedLayoutSize = Size.Empty;
                DoLayout();
            }

            /// <summary>
            /// Puts the file editor and the browse button side by side on one row. The editor takes
            /// all width left after the indent, the gutter and the measured button width. For
            /// example, with ClientSize.Width 300, indent 10, gutter 6 and button width 70, the
            /// editor spans x 10 to 224 and the button spans 230 to 300.
            /// </summary>
            private void DoLayout()
            {
                if (!_isInitialized || !_cachedLayoutSize.IsEmpty) return;
                using (new SuspendLayoutTransaction(this, true))
                {
                    var y = 0;
                    var indention = LayoutUtils.GetIndention(ControlRendering, _fileEditor);
                    var gutter = LayoutUtils.GetGutter(ControlRendering, _fileEditor!, _browseButton!);
                    var chooseButtonWidth = GetBrowseButtonWidth();
                    // Height is passed as 0 but BoundsSpecified leaves it out, so each control
                    // keeps its own height.
                    _fileEditor!.SetBounds(indention, y, ClientSize.Width - (gutter + indention + chooseButtonWidth), 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    // The button's top is set so its bottom lines up with the editor's bottom,
                    // even when the two heights differ.
                    _browseButton!.SetBounds(_fileEditor.Right + gutter, _fileEditor.Bottom - _browseButton.Height, chooseButtonWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    y = _fileEditor.Bottom;
                    _cachedLayoutSize = new Size(Width, y);
                }
            }

            /// <summary>
            /// Text width plus the button's text padding. Convert.ToInt32 rounds the float to the
            /// nearest integer, with halves going to the even value, so a measured 41.6 with
            /// padding 16 gives 58. The measure is capped at the client width.
            /// </summary>
            private int GetBrowseButtonWidth()
            {
                using var g = CreateGraphics();
                var txtSize = g.MeasureString(_browseButton!.Text, _browseButton.Font, ClientSize.Width);
                return Convert.ToInt32(txtSize.Width) + ((ButtonInfo)_browseButton.ControlInfo).ButtonTextPadding;
            }
        }

        public class EmbeddedPanel : ItemBasePage<VectorLayerDesigner>
        {
            private bool _isInitialized;
            private Size _cachedLayoutSize = Size.Empty;
            private LabelEx? _importLabel;
            private ButtonEx? _browseButton;
            private FieldsCollectionEditor? _fieldsEditor;

            public EmbeddedPanel(IServiceProvider serviceProvider)
                : base(serviceProvider, "Embedded_Panel")
            {
            }

            /// <summary>
            /// Like LinkedPanel, this uses _isInitialized to keep DoLayout away from half-built
            /// controls. It also adds an editor for the layer's field definitions below the import
            /// row.
            /// </summary>
            protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
            {
                _isInitialized = false;
                _importLabel = new LabelEx(ServiceProvider)
                {
                    Text = MapSmartPanel.ImportSpatialDataFromFile
                };
                _browseButton = new ButtonEx(ServiceProvider)
                {
                    Text = MapSmartPanel.Browse,
                    AutoSize = true
                };
                _fieldsEditor = new FieldsCollectionEditor(ServiceProvider, designer.FieldDefinitions);

                // The file dialog carries an extra quality control. Its value divided by its
                // maximum gives a fraction, for example 30 of 100 gives 0.3. That fraction goes to
                // the ESRI decoder together with the file path. The decoded records then
                // initialize the layer through MapDesigner.InitializeLayer.
                _browseButton.Click += (s, e) =>
                {
                    using var openDiag = new OpenFileDialog() { Filter = MapWizard.EsriFilesFilter };
                    using var qControl = new EsriQualityControl();
                    if (openDiag.ShowDialog(null, qControl) != DialogResult.OK)
                        return;
                    var path = openDiag.FileName;
                    // The cast to float comes before the division. Without it, integer division
                    // would give 0 for any value below the maximum.
                    var p = (float)qControl.Value / qControl.MaxValue;

                    // Decoding errors are passed to this callback instead of ending the import.
                    // They are shown through IUIService when it is available and thrown again
                    // otherwise.
                    var records = EsriDataDecoder.Decode(path, p, e =>
                    {
                        var uiService = ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
                        if (uiService is null)
                            throw e;
                        uiService.ShowError(e.Message);
                    });
                    MapDesigner.InitializeLayer(designer, records);
                };

                Controls.Add(_importLabel);
                Controls.Add(_browseButton);
                Controls.Add(_fieldsEditor);
                _isInitialized = true;
            }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                base.OnLayout(levent);
                _cachedLayoutSize = Size.Empty;
                DoLayout();
            }

            /// <summary>
            /// Two rows. The first holds the import label and the browse button, each measured to
            /// its text and aligned on their bottoms. The second, after a gap, holds the field
            /// definitions editor. That editor starts at the indent but is given the full client
            /// width, so its right edge runs past the client area by the indent.
            /// </summary>
            private void DoLayout()
            {
                if (!_isInitialized || !_cachedLayoutSize.IsEmpty) return;
                using (new SuspendLayoutTransaction(this, true))
                {
                    var y = 0;
                    var indention = LayoutUtils.GetIndention(ControlRendering, _importLabel);
                    var gutter = LayoutUtils.GetGutter(ControlRendering, _importLabel!, _browseButton!);
                    var importLabelWidth = GetControlWidth(_importLabel!);
                    var browseButtonWidth = GetControlWidth(_browseButton!);
                    _importLabel!.SetBounds(indention, y, importLabelWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    _browseButton!.SetBounds(_importLabel.Right + gutter, _importLabel.Bottom - _browseButton.Height, browseButtonWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    var gap = LayoutUtils.GetGap(ControlRendering, _importLabel!, _browseButton!);
                    y = _importLabel.Bottom + gap;
                    _fieldsEditor!.SetBounds(indention, y, ClientSize.Width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    y = _fieldsEditor.Bottom;
                    _cachedLayoutSize = new Size(Width, y);
                }
            }

            /// <summary>
            /// Measures a control's caption within the client width and adds the browse button's
            /// text padding. The same padding is used for both the label and the button.
            /// </summary>
            private int GetControlWidth(Control control)
            {
                using var g = CreateGraphics();
                var txtSize = g.MeasureString(control.Text, control.Font, ClientSize.Width);
                return Convert.ToInt32(txtSize.Width) + ((ButtonInfo)_browseButton!.ControlInfo).ButtonTextPadding;
            }
        }

        /// <summary>
        /// Lists the layer's spatial field definitions by name. It edits each one through a name
        /// editor and a data type editor, both with the label above.
        /// </summary>
        private class FieldsCollectionEditor : CollectionEditor<MapFieldDefinition, MapFieldDefinitionDesigner>
        {
            public FieldsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<MapFieldDefinition, MapFieldDefinitionDesigner> collection)
                : base(serviceProvider, collection, MapSmartPanel.SpatialFields)
            {
                // The base class builds its editors through the overrides below. Initialize is
                // called at the end of the constructor, once the base has the collection.
                Initialize();
            }

            protected override IEnumerable<Control> CreateItemEditors()
            {
                // A throwaway definition with no owner designer. It only supplies the property
                // descriptors the two editors are built against.
                var sampleItem = new MapFieldDefinitionDesigner(null, new MapFieldDefinition());

                yield return new TypedValueEditor(
                    ServiceProvider,
                    LayoutStyle.LabelAbove,
                    MapSmartPanel.FieldName,
                    sampleItem,
                    sampleItem.NameProperty.Name);

                yield return new TypedValueEditor(
                    ServiceProvider,
                    LayoutStyle.LabelAbove,
                    MapSmartPanel.FieldType,
                    sampleItem,
                    sampleItem.DataTypeProperty.Name);
            }

            protected override ListViewItem ToNestedViewItem(MapFieldDefinitionDesigner item) => new ListViewItem(item.Component.Name);
        }

        public class FilterPage : ItemBasePage<VectorLayerDesigner>
        {
            public FilterPage(IServiceProvider serviceProvider)
                : base(serviceProvider, "Filter_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner layerDesigner)
            {
                // The layer data's filters are exposed through an adapter, so the shared filter
                // page can edit them without knowing about map layers.
                Controls.Add(new FiltersPagePanel(ServiceProvider, new LayerDataFiltersPropertyProvider(layerDesigner.LayerData)));
            }
        }

        /// <summary>
        /// Adapts the layer data designer to IFiltersPropertyProvider. Filters returns the
        /// designer's own list, not a copy taken here.
        /// </summary>
        private sealed class LayerDataFiltersPropertyProvider : IFiltersPropertyProvider
        {
            private readonly VectorLayerDesigner.LayerDataDesigner _layerDataDesigner;

            public LayerDataFiltersPropertyProvider(VectorLayerDesigner.LayerDataDesigner layerDataDesigner)
            {
                _layerDataDesigner = layerDataDesigner;
            }

            public IComponent? Owner => _layerDataDesigner;

            /// <summary>
            /// Looks up the property by the name "Filters" on the designer's runtime type. The
            /// null-forgiving operator assumes that type always declares it.
            /// </summary>
            public PropertyDescriptor PropertyDescriptor =>
                TypeDescriptor.GetProperties(_layerDataDesigner.GetType())["Filters"]!;

            public IList<Filter> Filters => _layerDataDesigner.Filters;

            public void Update()
            {
            }
        }

        internal sealed class FiltersPagePanel : FiltersPageBase
        {
            public FiltersPagePanel(IServiceProvider serviceProvider, IFiltersPropertyProvider filtersPropertyProvider) : base(serviceProvider, filtersPropertyProvider)
            {
            }
        }

        public class AnalyticalPage : ItemBasePage<VectorLayerDesigner>
        {
            public AnalyticalPage(IServiceProvider serviceProvider)
                : base(serviceProvider, "Analytical_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, VectorLayerDesigner designer)
            {
                // Names the analytical dataset, the same DataSetName that GeneralPage checks
                // before enabling the analytical source button.
                TypedValueEditor dataSetNameEditor = CreateEditor(
                    MapSmartPanel.DataSetName,
                    designer.LayerData,
                    designer.LayerData.DataSetNameProperty.Name);

                var fieldsEditor = new BindingFieldsCollectionEditor(
                    ServiceProvider,
                    designer.LayerData.BindingFieldPairs,
                    MapSmartPanel.AnalyticalDataGridTitle,
                    designer);

                Controls.Add(dataSetNameEditor);
                // A bare label with height 10, used only as vertical spacing between the dataset
                // editor and the pair list.
                Controls.Add(new Label() { Height = 10 });
                Controls.Add(fieldsEditor);
            }

            /// <summary>
            /// Edits the pairs that link a spatial field name to a binding expression. Each pair is
            /// shown as one list row of three columns: field, "::", expression. The class also acts
            /// as a service provider, giving the editors a spatial data provider for the layer.
            /// </summary>
            private class BindingFieldsCollectionEditor : CollectionEditor<MapBindingFieldPair, VectorLayerDesigner.MapBindingFieldPairDesigner>, IServiceProvider
            {
                /// <summary>
                /// These strings become the header texts of the three list columns. The middle
                /// column holds only the delimiter.
                /// </summary>
                private const string SpatialFieldColumnKey = "spatial", DelimeterColumnKey = "separator", AnalyticalFieldColumnKey = "analytical";
                private const string Delimeter = "::";
                private const int DelimeterWidth = 20;
                private readonly VectorLayerDesigner _layerDesigner;

                public BindingFieldsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<MapBindingFieldPair, VectorLayerDesigner.MapBindingFieldPairDesigner> set, string name, VectorLayerDesigner layerDesigner)
                    : base(serviceProvider, set, name)
                {
                    _layerDesigner = layerDesigner;
                    Initialize();
                }

                protected override IEnumerable<Control> CreateItemEditors()
                {
                    // The sample item's site wraps this editor's own Site and passes this editor
                    // as the service provider. Service requests from the pair editors can then
                    // reach GetService below and get the layer's spatial data provider.
                    var sampleItem = new VectorLayerDesigner.MapBindingFieldPairDesigner(new MapBindingFieldPair(), _layerDesigner)
                    {
                        Site = new ItemSite(() => Site, this, string.Empty)
                    };

                    yield return new TypedValueEditor(
                        ServiceProvider,
                        LayoutStyle.LabelAbove,
                        MapSmartPanel.AnalyticalDataFieldNameLabel,
                        sampleItem,
                        sampleItem.FieldNameProperty.Name);

                    yield return new TypedValueEditor(
                        ServiceProvider,
                        LayoutStyle.LabelAbove,
                        MapSmartPanel.AnalyticalDataFieldValueLabel,
                        sampleItem,
                        sampleItem.BindingExpressionProperty.Name);
                }

                protected override ListViewItem ToNestedViewItem(VectorLayerDesigner.MapBindingFieldPairDesigner item)
                {
                    MapBindingFieldPair obj = item.Component;

                    // Field name and expression are cast to string and shortened for display. The
                    // delimiter fills the middle column.
                    return new ListViewItem(
                        new[]
                        {
                            ReportDesignHelpers.ShortenDisplayText((string)obj.FieldName),
                            Delimeter,
                            ReportDesignHelpers.ShortenDisplayText((string)obj.BindingExpression)    
                        }
                    );
                }

                protected override ListView InitializeNestedView()
                {
                    return new ListViewEx(ServiceProvider)
                    {
                        MultiSelect = false,
                        View = System.Windows.Forms.View.Details,
                        FullRowSelect = true,
                        BorderStyle = System.Windows.Forms.BorderStyle.None,
                        Columns = { SpatialFieldColumnKey, DelimeterColumnKey, AnalyticalFieldColumnKey }
                    };
                }

                /// <summary>
                /// The two outer columns share the width left after the fixed 20-pixel delimiter
                /// column. A 320-pixel view gives 150 each. Integer division means an odd
                /// remainder, such as 321, leaves one pixel unassigned.
                /// </summary>
                protected override void LayoutNestedView(ListView view)
                {
                    view.Columns[0].Width = view.Columns[2].Width = (view.Width - DelimeterWidth) / 2;
                    view.Columns[1].Width = DelimeterWidth;
                }

                /// <summary>
                /// Hides the base member, and because the class lists IServiceProvider itself, the
                /// interface call maps here. Only IMapSpatialDataProvider is answered, with a new
                /// provider for this layer on each call. Any other service type gets null, not a
                /// lookup through the base class.
                /// </summary>
                public new object? GetService(Type serviceType)
                {
                    if (serviceType != typeof(IMapSpatialDataProvider))
                        return null;

                    return new SpatialDataProvider(_layerDesigner);
                }
            }
        }
    }
}
