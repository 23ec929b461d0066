/*
 * Builds the smart-panel pages of the sparkline designer: appearance, data output, data and
 * filters. The appearance panel binds its editors to the designer's report item and stacks them in
 * one layout. It then shows or hides editors by sparkline type, enables dependent editors from the
 * values of their controlling editors, and resizes the layout after each change. The data output
 * page writes the DataElementOutput property from radio buttons. The data page edits the series
 * value and the first row grouping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    internal class SparklineAppearancePanel : SparklinePanelBase
    {
        private PropertyEditor _sparklineTypeEditor;
        private PropertyEditor _markerColorEditor;
        private PropertyEditor _lastPointEditor;
        private LineStylePanel _lineStyleEditor;
        private PropertyEditor _baseFillColorEditor;
        private PropertyEditor _maxColumnWidthEditor;
        private PropertyEditor _wallRangeVisible;
        private RangeLimitsPanel _rangeLimits;
        private FillStylePanel _rangeBackdrop;
        private Control _layout;

        public SparklineAppearancePanel(SparklineChartDesigner designer) : base(designer, "Appearance_Panel")
        {
            // The three Update methods read the editor fields and _layout, so InitializeControls
            // has to run first. They then set the initial visibility and enabled states from the
            // current values.
            InitializeControls();

            UpdateStyleEditorVisibility();
            UpdateLastPointVisibility();
            UpdateWallRangeVisibility();
        }

        private void InitializeControls()
        {
            // Sparkline Type
            _sparklineTypeEditor = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelSparklineTypeLabel, Designer.ReportItem, nameof(ISparklineChart.SparklineType));
            // Changing the type reruns the visibility rules, which also resize the layout.
            _sparklineTypeEditor.ValueChanged += (a, b) => UpdateStyleEditorVisibility();
            _sparklineTypeEditor.Margin = Padding.Empty;

            // Last Point
            _lastPointEditor = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelLastPointLabel, Designer.ReportItem, nameof(ISparklineChart.MarkerVisibility));
            _lastPointEditor.ValueChanged += (a, b) => UpdateLastPointVisibility();
            _lastPointEditor.Margin = Padding.Empty;

            // Marker Color
            _markerColorEditor = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelMarkerColorLabel, Designer.ReportItem, nameof(ISparklineChart.MarkerColor));
            // The marker color editor is indented one level under the last point editor, which
            // enables or disables it.
            _markerColorEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _markerColorEditor.ControlInfo, 1);

            // Line Style
            var lineStyleProp = Designer.DesignerCustomProperties["LineStyle"];
            _lineStyleEditor = new LineStylePanel(ServiceProvider, Designer.ReportItem, lineStyleProp);
            _lineStyleEditor.Margin = Padding.Empty;

            // Fill Style color editor
            var fillStyleProp = Designer.DesignerCustomProperties["FillStyle"];
            // The fill color editor edits the FillColor sub-property of the FillStyle custom
            // property. It is found through the converter's property descriptors for the current
            // FillStyle value.
            var fillStyleValue = fillStyleProp.GetValue(Designer.ReportItem);
            var fillStyleProondreps = fillStyleProp.Converter.GetProperties(fillStyleValue);
            var fillColorProp = fillStyleProondreps[GradientProperties.FillColorPropertyName];
            _baseFillColorEditor = new PropertyEditor(ServiceProvider, Resources.FillStyleColor1Label, fillColorProp, Designer.ReportItem);
            _baseFillColorEditor.Margin = Padding.Empty;
            // It starts hidden, but UpdateStyleEditorVisibility sets it from the sparkline type
            // right after construction.
            _baseFillColorEditor.Visible = false;

            // Max Column Width
            _maxColumnWidthEditor = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelMaxColumnWidthLabel, Designer.ReportItem, nameof(ISparklineChart.MaximumColumnWidth));
            _maxColumnWidthEditor.Margin = Padding.Empty;

            // Wall Range Visible
            _wallRangeVisible = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelRangeVisibilityLabel, Designer.ReportItem, nameof(ISparklineChart.RangeVisibility));
            // The range visibility value switches the range limit and backdrop editors on and off.
            _wallRangeVisible.ValueChanged += (a, b) => UpdateWallRangeVisibility();
            _wallRangeVisible.Margin = Padding.Empty;

            // Range
            var rangeProp = Designer.DesignerCustomProperties["Range"];
            var rangeValue = rangeProp.GetValue(Designer.ReportItem);
            var rangeProps = rangeProp.Converter.GetProperties(rangeValue);

            // Range limits
            _rangeLimits = new RangeLimitsPanel(ServiceProvider, Designer.ReportItem, rangeProp);
            _rangeLimits.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, ServiceProvider, 1);

            // Range backdrop
            var backdropProp = rangeProps[RangeBackdropProperties.BackdropPropertyName];
            _rangeBackdrop = new FillStylePanel(ServiceProvider, Designer.ReportItem, backdropProp);
            _rangeBackdrop.Label = Resources.SparklineSmartPanelWallRangeBackdropEditorLabel;
            _rangeBackdrop.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this.ServiceProvider, 1);

            _layout = Stack(_sparklineTypeEditor, _lastPointEditor, _markerColorEditor, _lineStyleEditor, _baseFillColorEditor, _maxColumnWidthEditor, _wallRangeVisible, _rangeLimits, _rangeBackdrop);
            using (new LayoutSuspender(this, true))
            {
                Controls.Add(_layout);
            }
        }

        /// <summary>
        /// Line shows the last point, marker color and line style editors. Every other type shows
        /// the base fill color instead. Only Columns and Whiskers show the maximum column width,
        /// and every type except StackedBar shows the range editors.
        /// </summary>
        private void UpdateStyleEditorVisibility()
        {
            // The type is read through the designer cast to ISparklineChart, not from the editor's
            // value.
            var sparklineType = ((ISparklineChart)Designer).SparklineType;
            bool isLine = sparklineType == SparklineType.Line;
            bool isStackedBar = sparklineType == SparklineType.StackedBar;
            bool isColumnsOrWhiskers = sparklineType == SparklineType.Columns || sparklineType == SparklineType.Whiskers;
            _lastPointEditor.Visible = isLine;
            _markerColorEditor.Visible = isLine;
            _lineStyleEditor.Visible = isLine;
            _baseFillColorEditor.Visible = !isLine;
            _maxColumnWidthEditor.Visible = isColumnsOrWhiskers;
            _wallRangeVisible.Visible = !isStackedBar;
            _rangeLimits.Visible = !isStackedBar;
            _rangeBackdrop.Visible = !isStackedBar;

            // Showing or hiding editors changes the height needed, so the layout is resized to its
            // new preferred size. BoundsSpecified.Size leaves its location alone.
            var size = _layout.GetPreferredSize(_layout.Size);
            _layout.SetBounds(0, 0, size.Width, size.Height, BoundsSpecified.Size);
        }

        private void UpdateLastPointVisibility()
        {
            // The marker color can be edited only while the last point marker is turned on.
            _markerColorEditor.Enabled = (bool)_lastPointEditor.Value;
        }

        private void UpdateWallRangeVisibility()
        {
            // Both range editors follow the range visibility flag together.
            bool enabled = (bool)_wallRangeVisible.Value;
            _rangeLimits.Enabled = enabled;
            _rangeBackdrop.Enabled = enabled;
        }

        /// <summary>
        /// The lower and upper limit editors sit in one ColumnPanel row, so each gets half the
        /// width. The 3 px inner margins leave a 6 px gap between them.
        /// </summary>
        private class RangeLimitsPanel : ColumnPanel
        {
            private readonly IServiceProvider _serviceProvider;
            private readonly ReportItem _reportItem;
            private readonly PropertyDescriptor _rangeProperty;

            public RangeLimitsPanel(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor rangeProperty)
            {
                // All three arguments are required, and null throws ArgumentNullException before
                // any control is built.
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
                _rangeProperty = rangeProperty ?? throw new ArgumentNullException(nameof(rangeProperty));

                InitializeComponent();
            }

            private void InitializeComponent()
            {
                using (new LayoutSuspender(this))
                {
                    this.Dock = DockStyle.Top;

                    var rangeValue = _rangeProperty.GetValue(_reportItem);
                    var rangeProperties = _rangeProperty.Converter.GetProperties(rangeValue);
                    var minValueProp = rangeProperties[RangeBackdropProperties.MinValuePropertyName];
                    var maxValueProp = rangeProperties[RangeBackdropProperties.MaxValuePropertyName];

                    // Lower Limit
                    var lowerBoundEditor = new PropertyEditor(_serviceProvider, Resources.SparklineSmartPanelLowerBoundLabel, minValueProp, _reportItem);
                    lowerBoundEditor.Margin = new Padding(0, 0, 3, 0);
                    Controls.Add(lowerBoundEditor);

                    // Upper Limit
                    var upperBoundEditor = new PropertyEditor(_serviceProvider, Resources.SparklineSmartPanelUpperBoundLabel, maxValueProp, _reportItem);
                    upperBoundEditor.Margin = new Padding(3, 0, 0, 0);
                    Controls.Add(upperBoundEditor);
                }
            }
        }
    }


    internal sealed class DataOutputPanel : SparklinePanelBase
    {
        public DataOutputPanel(SparklineChartDesigner designer) : base(designer, "DataOutput_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            using (new LayoutSuspender(this))
            {
                // Both flags are true, so this panel shows all four output choices: Auto, Yes, No
                // and Contents only.
                var editor = new OutputOptionsPanel(ServiceProvider, Designer, true, true);
                using (new LayoutSuspender(this, true))
                {
                    // Stack editors
                    Controls.Add(Stack(editor));
                }
            }
        }

        /// <summary>
        /// Stacks a data element name editor, an output label and the output radio buttons, all
        /// docked to the top of a vertical stack. The Auto and Contents only buttons exist only
        /// when their flags are set, and otherwise their fields stay null.
        /// </summary>
        private sealed class OutputOptionsPanel : VerticalStackPanel
        {
            private RadioButtonEx autoOutputButton;
            private RadioButtonEx yesOutputButton;
            private RadioButtonEx noOutputButton;
            private RadioButtonEx _contentsOnlyButton;
            private PropertyEditor nameEditor;

            private readonly IServiceProvider _serviceProvider;
            private readonly SparklineChartDesigner _designer;
            private readonly BindingFactory elementOutput;
            private readonly bool hasAuto;
            private readonly bool _hasContentsOnly;

            public OutputOptionsPanel(IServiceProvider serviceProvider, SparklineChartDesigner designer, bool hasAuto, bool hasContentsOnly)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                _designer = designer ?? throw new ArgumentNullException(nameof(designer));
                this.hasAuto = hasAuto;
                this._hasContentsOnly = hasContentsOnly;
                // The binding reads and writes the report item's DataElementOutput property, and
                // the Output property goes through it.
                elementOutput = BindingFactory.Create(_designer.ReportItem, "DataElementOutput");
                InitializeComponent();
            }

            /// <summary>
            /// Each button starts checked if it matches the current Output value. The method
            /// returns early when there is no Contents only button, since that button is added
            /// last.
            /// </summary>
            private void InitializeComponent()
            {
                using (new LayoutSuspender(this))
                {
                    nameEditor = new PropertyEditor(_serviceProvider, Resources.ElementNameCaption, _designer.ReportItem, "DataElementName");
                    nameEditor.Dock = DockStyle.Top;
                    Controls.Add(nameEditor);

                    var outputLabel = new LabelEx(_serviceProvider, null);
                    outputLabel.Text = Resources.OutputCaption;
                    outputLabel.Dock = DockStyle.Top;
                    Controls.Add(outputLabel);

                    if (hasAuto)
                    {
                        autoOutputButton = new RadioButtonEx(_serviceProvider);
                        autoOutputButton.Text = Resources.AutoLabel;
                        autoOutputButton.Checked = Output == DataElementOutput.Auto;
                        autoOutputButton.CheckedChanged += OutputChangedHandler;
                        autoOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, autoOutputButton.ControlInfo, 1);
                        autoOutputButton.Dock = DockStyle.Top;
                        Controls.Add(autoOutputButton);
                    }

                    yesOutputButton = new RadioButtonEx(_serviceProvider);
                    yesOutputButton.Text = Resources.YesLabel;
                    yesOutputButton.Checked = Output == DataElementOutput.Output;
                    yesOutputButton.CheckedChanged += OutputChangedHandler;
                    yesOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, yesOutputButton.ControlInfo, 1);
                    yesOutputButton.Dock = DockStyle.Top;
                    Controls.Add(yesOutputButton);

                    noOutputButton = new RadioButtonEx(_serviceProvider);
                    noOutputButton.Text = Resources.NoLabel;
                    noOutputButton.Checked = Output == DataElementOutput.NoOutput;
                    noOutputButton.CheckedChanged += OutputChangedHandler;
                    noOutputButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, noOutputButton.ControlInfo, 1);
                    noOutputButton.Dock = DockStyle.Top;
                    Controls.Add(noOutputButton);

                    if (!_hasContentsOnly) return;
                    _contentsOnlyButton = new RadioButtonEx(_serviceProvider);
                    _contentsOnlyButton.Text = Resources.ContentOnlyButton;
                    _contentsOnlyButton.Checked = Output == DataElementOutput.ContentsOnly;
                    _contentsOnlyButton.CheckedChanged += OutputChangedHandler;
                    _contentsOnlyButton.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _contentsOnlyButton.ControlInfo, 1);
                    _contentsOnlyButton.Indentions = 1;
                    _contentsOnlyButton.Dock = DockStyle.Top;
                    Controls.Add(_contentsOnlyButton);
                }
            }

            private DataElementOutput Output
            {
                // The stored value is cast straight to DataElementOutput.
                get { return (DataElementOutput)elementOutput.GetValue(); }
                set { elementOutput.SetValue(value); }
            }

            /// <summary>
            /// The handler runs for every button, both when it is checked and when it is unchecked.
            /// It writes the value of whichever button is checked at that moment, testing Yes, No,
            /// Auto and then Contents only. The two optional buttons are checked for null first.
            /// </summary>
            private void OutputChangedHandler(object sender, EventArgs e)
            {
                if (yesOutputButton.Checked)
                {
                    Output = DataElementOutput.Output;
                }
                else if (noOutputButton.Checked)
                {
                    Output = DataElementOutput.NoOutput;
                }
                else if (autoOutputButton != null && autoOutputButton.Checked)
                {
                    Output = DataElementOutput.Auto;
                }
                else if (_contentsOnlyButton != null && _contentsOnlyButton.Checked)
                {
                    Output = DataElementOutput.ContentsOnly;
                }
            }
        }
    }

    internal sealed class DataPanel : SparklinePanelBase
    {
        public DataPanel(SparklineChartDesigner designer) : base(designer, "Data_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            // This needs at least one row grouping on the custom data, because index 0 is read
            // without a check.
            var grouping = Designer.ReportItem.CustomData.DataRowGroupings[0].Grouping;
            var seriesValueEditor = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelSeriesValueLabel, Designer.ReportItem, "SeriesValue");
            var whocares = DesignerActionContainersFactory.CreateGroupsEditor(ServiceProvider, grouping, Designer.ReportItem, Resources.SparklineSmartPanelGroupEditorLabel);
            using (new LayoutSuspender(this, true))
            {
                Controls.Add(Stack(true, seriesValueEditor, whocares));
            }
        }
    }

    internal sealed class SparklineFiltersPage : FiltersPageBase
    {
        /// <summary>
        /// The filters page works on the report item's site, with a filters provider built over the
        /// item's custom data.
        /// </summary>
        public SparklineFiltersPage(SparklineChartDesigner designer) : base(designer.ReportItem.Site, new CustomDataFiltersPropertyProvider(designer.ReportItem))
        {
        }
    }
}
