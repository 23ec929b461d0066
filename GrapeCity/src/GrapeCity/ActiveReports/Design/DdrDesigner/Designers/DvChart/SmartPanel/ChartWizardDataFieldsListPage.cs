/*
 * Provides the chart wizard step that picks data fields for the selected plot, with editors chosen
 * by the plot's chart type. Unless movingUp is set, a step change rebuilds the editors for the
 * current plot type; Gauge plots get pointer and gauge-label editors in place of category and
 * details editors. ApplyProperties pushes the values, category and details editors into the plot,
 * then may add a color value when the plot has several values. DoLayout stacks the label and
 * editors vertically with 6-pixel gaps and caches the resulting size until the next rebuild or
 * layout pass.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartWizardDataFieldsListPage : ChartPageBase, IChartWizardPage
    {
        /// <summary>
        /// Holds the last computed content size; Size.Empty marks it stale so DoLayout recomputes.
        /// </summary>
        private Size _cachedSize = Size.Empty;
        /// <summary>
        /// _dateFieldEditor holds the values editor; the category and details editors can be null
        /// for plot types that lack them.
        /// </summary>
        private ChartWizardContext _context = null; private ControlGroupHeadingLabel _label = null; private DesignerActionContainer _dateFieldEditor = null; private DesignerActionContainer _categoryEditor = null; private DesignerActionContainer _detailsEditor = null; private DesignerActionContainer _pointerEditor = null; private DesignerActionContainer _gaugeLabeleEditor = null;// UI Controls
        public ChartWizardDataFieldsListPage(ChartWizardContext context) : base(context.ChartDesigner, "ChartWizard_DataFieldsPanel")
        {
            _context = context;
            _label = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.ChartWizardDataValuesGroupLabel };
            AutoScroll = true;
        }
        /// <summary>
        /// Rebuilding runs only when movingUp is false.
        /// </summary>
        public void SelectedStepChanging(DesignerActionPage selectedPage, bool movingUp)
        {
            if (movingUp)
                return;
            RefreshUIControls();
        }
        /// <summary>
        /// Only the values, category and details editors are applied here; the pointer and
        /// gauge-label editors are not.
        /// </summary>
        public void ApplyProperties()
        {

            if (_dateFieldEditor != null)
                ((ChartWizardFieldEditorBase)_dateFieldEditor).ApplyProperties();
            if (_categoryEditor != null)
                ((ChartWizardFieldEditorBase)_categoryEditor).ApplyProperties();
            if (_detailsEditor != null)
                ((ChartWizardFieldEditorBase)_detailsEditor).ApplyProperties();
            // The search for a detail holding a blank expression runs after the editors have
            // applied, so it sees their results.
            var detail = ChartDesigner.SelectedPlot.Encodings.Details.FirstOrDefault(detailEncoding => detailEncoding.Values.Any(value => string.IsNullOrWhiteSpace(value.Expression.ToString())));
            bool bzeroDetials = ChartDesigner.SelectedPlot.Encodings.Details.Count == 0;
            // Applies only with more than one value encoding: a blank-expression detail is removed
            // and replaced by a color value, or a color value is added when no details exist;
            // otherwise the details are left unchanged.
            if (ChartDesigner.SelectedPlot.Encodings.Values.Count > 1)
            {
                if (detail != null)
                {
                    ChartDesigner.RemoveDetailFromPlot(detail);
                    ChartDesigner.AddColorValueToPlot("VALUESNAME");
                }
                else if (bzeroDetials)
                {
                    ChartDesigner.AddColorValueToPlot("VALUESNAME");
                }
            }

        }

        /// <summary>
        /// Old values, category and details editors are disposed before Controls.Clear, and new
        /// ones are created for the current plot type.
        /// </summary>
        private void RefreshUIControls()
        {
            _dateFieldEditor?.Dispose();
            _categoryEditor?.Dispose();
            _detailsEditor?.Dispose();

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                var plotType = ChartDesigner.SelectedPlot.Component.PlotChartType;
                _dateFieldEditor = GetValuesEditor(plotType);
                _categoryEditor = GetCategoriesEditor(plotType);
                _detailsEditor = GetDetailsEditor(plotType);
                // Gauge plots relabel the heading and show pointer and gauge-label editors; the
                // category and details getters return null for Gauge.
                if (plotType == PlotChartType.Gauge)
                {
                    _label.Text = DvChartSmartPanel.GaugeRanges;
                    _pointerEditor = new ChartWizardPointerEditor(ServiceProvider, _context.ChartDesigner);
                    _gaugeLabeleEditor = new ChartWizardGaugeLabelEditor(ServiceProvider, _context.ChartDesigner);
                    Controls.Add(_label);
                    Controls.Add(_dateFieldEditor);
                    Controls.Add(_pointerEditor);
                    Controls.Add(_gaugeLabeleEditor);
                }
                else
                {
                    // For non-Gauge plots the category or details editor may be null, for example
                    // the category editor for Pie.
                    _label.Text = DvChartSmartPanel.ChartWizardDataValuesGroupLabel;
                    Controls.Add(_label);
                    Controls.Add(_dateFieldEditor);
                    Controls.Add(_categoryEditor);
                    Controls.Add(_detailsEditor);
                }
            }
            // The cache is reset so DoLayout measures the new editors.
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Point-style, bubble and proportion charts, along with Gauge, get no category editor;
        /// every other type gets the general category editor.
        /// </summary>
        private DesignerActionContainer GetCategoriesEditor(PlotChartType plotType)
        {
            switch (plotType)
            {
                case PlotChartType.Bubble:
                case PlotChartType.RadarBubble:
                case PlotChartType.Funnel:
                case PlotChartType.Pie:
                case PlotChartType.Pyramid:
                case PlotChartType.Scatter:
                case PlotChartType.RadarScatter:
                    return null;
                case PlotChartType.Gauge:
                    return null;
                default:
                    return new ChartWizardCategoryEditor(ServiceProvider, _context.ChartDesigner);
            }
        }
        /// <summary>
        /// Financial types and Gauge get no details editor; column, bar and area variants get the
        /// grouped editor, pie-like types the pie editor, the rest the general one.
        /// </summary>
        private DesignerActionContainer GetDetailsEditor(PlotChartType plotType)
        {
            switch (plotType)
            {
                case PlotChartType.Candlestick:
                case PlotChartType.HighLowClose:
                case PlotChartType.HighLowOpenClose:
                case PlotChartType.Gauge:
                    return null;
                case PlotChartType.Column:
                case PlotChartType.Bar:
                case PlotChartType.Area:
                case PlotChartType.PolarColumn:
                case PlotChartType.PolarBar:
                    return new ChartWizardSubcategoryWithGroupEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotType));
                case PlotChartType.Pie:
                case PlotChartType.Pyramid:
                case PlotChartType.Funnel:
                    return new ChartWizardSubcategoryPieEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotType));
                default:
                    return new ChartWizardSubcategoryEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotType));
            }
        }

        /// <summary>
        /// Types listed here show the subcategories heading; all others, such as Pie or Scatter,
        /// show the categories heading.
        /// </summary>
        private string GetDetailsEditorLabel(PlotChartType plotType)
        {
            switch (plotType)
            {
                case PlotChartType.Column:
                case PlotChartType.Bar:
                case PlotChartType.Line:
                case PlotChartType.Area:
                case PlotChartType.Gantt:
                case PlotChartType.PolarColumn:
                case PlotChartType.PolarBar:
                case PlotChartType.RadarArea:
                case PlotChartType.RadarLine:
                case PlotChartType.RangeArea:
                case PlotChartType.RangeBar:
                case PlotChartType.RangeColumn:
                    return DvChartSmartPanel.ChartWizardDataSubcategoriesGroupLabel;
                default:
                    return DvChartSmartPanel.ChartWizardDataCategoriesGroupLabel;
            }
        }

        /// <summary>
        /// Each family of chart types gets a values editor that fits its data layout, such as the
        /// scatter, bubble, range, HLC or candlestick editors; other types get the general values
        /// editor.
        /// </summary>
        private DesignerActionContainer GetValuesEditor(PlotChartType plotType)
        {
            switch (plotType)
            {
                case PlotChartType.Scatter:
                case PlotChartType.RadarScatter:
                    return new ChartWizardDataFieldScatterEditor(ServiceProvider, ChartDesigner);
                case PlotChartType.Bubble:
                case PlotChartType.RadarBubble:
                    return new ChartWizardDataFieldBubbleEditor(ServiceProvider, ChartDesigner);
                case PlotChartType.Gantt:
                    return new ChartWizardDataFieldRangeEditor(ServiceProvider, ChartDesigner);
                case PlotChartType.RangeArea:
                case PlotChartType.RangeBar:
                case PlotChartType.RangeColumn:
                    return new ChartWizardRangeDataFieldGeneralEditor(ServiceProvider, ChartDesigner);
                case PlotChartType.HighLowClose:
                    return new ChartWizardDataFieldHLCEditor(ServiceProvider, ChartDesigner);
                case PlotChartType.Candlestick:
                case PlotChartType.HighLowOpenClose:
                    return new ChartWizardDataFieldCandleStickEditor(ServiceProvider, ChartDesigner);
                default:
                    return new ChartWizardDataFieldGeneralEditor(ServiceProvider, ChartDesigner);
            }
        }
        /// <summary>
        /// _label is assigned only after the base constructor runs, so any layout raised before
        /// then returns early.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (_label == null)
            {
                return;
            }
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Computes only while the cache is stale and a values editor exists; otherwise the cached
        /// size, possibly Empty, is returned.
        /// </summary>
        private Size DoLayout()
        {
            if (_cachedSize == Size.Empty)
            {
                if (_dateFieldEditor != null)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // Each editor starts 6 pixels below the previous bottom: with the label
                        // bottom at 20 the values editor starts at 26, and if it ends at 120 the
                        // next editor starts at 126.
                        var bottom = _label.Bottom + 6;
                        _dateFieldEditor.SetBounds(0,
                            bottom,
                            ClientSize.Width,
                            0);
                        bottom = _dateFieldEditor?.Bottom ?? 0;
                        if (_categoryEditor != null)
                        {
                            _categoryEditor.SetBounds(0,
                                (_dateFieldEditor?.Bottom ?? 0) + 6,
                                ClientSize.Width,
                                0);
                            bottom = _categoryEditor?.Bottom ?? 0;
                        }
                        if (_detailsEditor != null)
                        {
                            // Taking the larger of the two bottoms places the details editor under
                            // the values editor when there is no category editor.
                            _detailsEditor.SetBounds(0,
                                Math.Max(_dateFieldEditor?.Bottom ?? 0, _categoryEditor?.Bottom ?? 0) + 6,
                                ClientSize.Width,
                                0);
                            bottom = _detailsEditor?.Bottom ?? 0;
                        }
                        // The Contains checks matter because these fields keep their old editors
                        // after a switch away from Gauge, although Controls.Clear has already
                        // removed them.
                        if (_pointerEditor != null && Controls.Contains(_pointerEditor))
                        {
                            _pointerEditor.SetBounds(0, bottom + 6, ClientSize.Width, 0);
                            bottom = _pointerEditor.Bottom;
                        }
                        if (_gaugeLabeleEditor != null && Controls.Contains(_gaugeLabeleEditor))
                        {
                            _gaugeLabeleEditor.SetBounds(0, bottom + 6, ClientSize.Width, 0);
                            bottom = _gaugeLabeleEditor.Bottom;
                        }
                        // The cached size spans the client width and the lowest editor bottom.
                        _cachedSize = new Size(ClientSize.Width, bottom);
                    }
                }
            }
            return _cachedSize;
        }

        public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartWizardDataFieldsContext;

        /// <summary>
        /// Disposes and clears the values, category and details editors before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _dateFieldEditor?.Dispose();
            _categoryEditor?.Dispose();
            _detailsEditor?.Dispose();
            _dateFieldEditor = null; _categoryEditor = null; _detailsEditor = null;
            base.Dispose(disposing);
        }
    }
}
