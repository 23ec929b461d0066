/*
 * Builds the data-fields step of the chart wizard for the selected plot's chart type. It combines
 * a values editor, an optional categories editor and an optional details editor, and for gauges it
 * adds pointer and gauge-label editors instead. The three factory methods choose an editor class,
 * or null, per PlotChartType. RefreshUIControls replaces the whole control set, and DoLayout
 * stacks the editors vertically and caches the resulting size. ApplyProperties writes each
 * editor's values to the chart, then adjusts the plot's detail encodings when the plot has several
 * value encodings.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Properties;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartWizardDataFieldsListPage : ChartPageBase, IChartWizardPage
    {
        #region IWizardPage Members

        /// <summary>
        /// The editors are rebuilt only when forward is false. A forward step change leaves the
        /// existing editors and their values as they are.
        /// </summary>
        public void SelectedStepChanging(DesignerActionPage step, bool forward)
        {
            if (forward)
                return;

            RefreshUIControls();
        }

        /// <summary>
        /// Each editor is cast to ChartWizardFieldEditorBase to write its values back. This happens
        /// before the blank-detail check below, so that check sees the edited encodings.
        /// </summary>
        public void ApplyProperties()
        {
            if (_dateFieldEditor != null)
                ((ChartWizardFieldEditorBase) _dateFieldEditor).ApplyProperties();

            if (_categoryEditor != null)
                ((ChartWizardFieldEditorBase) _categoryEditor).ApplyProperties();

            if (_detailsEditor != null)
                ((ChartWizardFieldEditorBase) _detailsEditor).ApplyProperties();

            var detailsWithBlankValues = ChartDesigner.SelectedPlot.Encodings.Details
                .FirstOrDefault(a => a.Values.Any(b => string.IsNullOrWhiteSpace(b.Expression.ToString())));

            // The detail count is captured before any detail is removed. The "add a color value"
            // branch therefore reflects the state the editors left behind.
            var previousDetailsCount = ChartDesigner.SelectedPlot.Encodings.Details.Count;

            // The check applies only with more than one value encoding. For example, with 2 values
            // and 0 details a "VALUESNAME" color value is added. With 2 values and a detail whose
            // expression is blank, that detail is replaced by the color value. With 1 value
            // nothing changes.
            if (ChartDesigner.SelectedPlot.Encodings.Values.Count > 1)
            {
                if (detailsWithBlankValues != null)
                {
                    ChartDesigner.RemoveDetailFromPlot(detailsWithBlankValues);
                    ChartDesigner.AddColorValueToPlot("VALUESNAME");
                }
                else if (previousDetailsCount == 0)
                {
                    ChartDesigner.AddColorValueToPlot("VALUESNAME");
                }
            }
        }

        #endregion

        #region implementation

        /// <summary>
        /// Disposes the previous editors, then rebuilds the controls from the plot type inside one
        /// layout suspension. The _label control is kept and reused.
        /// </summary>
        private void RefreshUIControls()
        {
            if (_dateFieldEditor != null)
                _dateFieldEditor.Dispose();
            if (_categoryEditor != null)
                _categoryEditor.Dispose();
            if (_detailsEditor != null)
                _detailsEditor.Dispose();

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                var plotType = ChartDesigner.SelectedPlot.Component.PlotChartType;

                _dateFieldEditor = GetValuesEditor(plotType);
                _categoryEditor = GetCategoriesEditor(plotType);
                _detailsEditor = GetDetailsEditor(plotType);

                // Gauge gets no categories or details editor, because both factories return null
                // for it. It shows pointer and gauge-label editors instead, and the label text is
                // switched to the gauge ranges caption.
                if (plotType == PageReportModel.DV.PlotChartType.Gauge)
                {
                    _label.Text = DvChartSmartPanel.GaugeRanges;
                    // Create pointer editor 
                    _pointerEditor = new ChartWizardPointerEditor(ServiceProvider, _context.ChartDesigner);
                    _gaugeLabeleEditor = new ChartWizardGaugeLabelEditor(ServiceProvider, _context.ChartDesigner);


                    Controls.Add(_label);
                    Controls.Add(_dateFieldEditor);
                    Controls.Add(_pointerEditor);
                    Controls.Add(_gaugeLabeleEditor);
                }
                else
                {
                    _label.Text = DvChartSmartPanel.ChartWizardDataValuesGroupLabel;

                    Controls.Add(_label);
                    Controls.Add(_dateFieldEditor);
                    Controls.Add(_categoryEditor);
                    Controls.Add(_detailsEditor);
                }
            }

            // The cached size is cleared so DoLayout measures the new set of editors instead of
            // returning the old size.
            _cachedSize = Size.Empty;
            DoLayout();
        }

        /// <summary>
        /// Returns null for chart types that have no categories editor; DoLayout then skips that
        /// slot.
        /// </summary>
        private DesignerActionContainer GetCategoriesEditor(PageReportModel.DV.PlotChartType plotType)
        {
            switch (plotType)
            {
                case PageReportModel.DV.PlotChartType.Pie:
                case PageReportModel.DV.PlotChartType.Doughnut:
                case PageReportModel.DV.PlotChartType.Funnel:
                case PageReportModel.DV.PlotChartType.Scatter:
                case PageReportModel.DV.PlotChartType.Scatter3D:
                case PageReportModel.DV.PlotChartType.Bubble:
                case PageReportModel.DV.PlotChartType.Bubble3D:
                case PageReportModel.DV.PlotChartType.Gauge:
                    return null;
                default:
                    return new ChartWizardCategoryEditor(ServiceProvider, _context.ChartDesigner);
            }
        }

        /// <summary>
        /// Returns null for Stock, Candlestick, WaterfallChart and Gauge. It returns a grouped
        /// editor for Area, Bar, Column, Polar and Radar, and a pie editor for Pie, Doughnut and
        /// Funnel. Every other type gets the generic subcategory editor.
        /// </summary>
        private DesignerActionContainer GetDetailsEditor(PageReportModel.DV.PlotChartType plotType)
        {
            switch (plotType)
            {
                case PageReportModel.DV.PlotChartType.Stock:
                case PageReportModel.DV.PlotChartType.Candlestick:
                case PageReportModel.DV.PlotChartType.WaterfallChart:
                case PageReportModel.DV.PlotChartType.Gauge:
                    return null;
                case PageReportModel.DV.PlotChartType.Area:
                case PageReportModel.DV.PlotChartType.Bar:
                case PageReportModel.DV.PlotChartType.Column:
                case PageReportModel.DV.PlotChartType.Polar:
                case PageReportModel.DV.PlotChartType.Radar:
                    return new ChartWizardSubcategoryWithGroupEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotType));
                case PageReportModel.DV.PlotChartType.Pie:
                case PageReportModel.DV.PlotChartType.Doughnut:
                case PageReportModel.DV.PlotChartType.Funnel:
                    return new ChartWizardSubcategoryPieEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotType));
                default:
                    return new ChartWizardSubcategoryEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotType));
            }
        }

        /// <summary>
        /// Types in the first group get the subcategories caption and all others the categories
        /// caption. For example, Line uses the generic details editor with the subcategories
        /// caption, while Scatter gets the categories caption.
        /// </summary>
        private string GetDetailsEditorLabel(PageReportModel.DV.PlotChartType plotType)
        {
            switch (plotType)
            {
                case PageReportModel.DV.PlotChartType.Area:
                case PageReportModel.DV.PlotChartType.Bar:
                case PageReportModel.DV.PlotChartType.Line:
                case PageReportModel.DV.PlotChartType.Column:
                case PageReportModel.DV.PlotChartType.RangeArea:
                case PageReportModel.DV.PlotChartType.Polar:
                case PageReportModel.DV.PlotChartType.Radar:
                case PageReportModel.DV.PlotChartType.Gantt:
                case PageReportModel.DV.PlotChartType.Rose:
                case PageReportModel.DV.PlotChartType.RangeColumn:
                case PageReportModel.DV.PlotChartType.RangeBar:
                case PageReportModel.DV.PlotChartType.LinearGauge:
                    return DvChartSmartPanel.ChartWizardDataSubcategoriesGroupLabel;
                default:
                    return DvChartSmartPanel.ChartWizardDataCategoriesGroupLabel;
            }
        }

        /// <summary>
        /// Picks the values editor by the data shape each plot type needs. Any type not listed gets
        /// the general editor, so this method never returns null.
        /// </summary>
        private DesignerActionContainer GetValuesEditor(PageReportModel.DV.PlotChartType plotType)
        {
            switch (plotType)
            {
                case PageReportModel.DV.PlotChartType.Scatter:
                case PageReportModel.DV.PlotChartType.Scatter3D:
                    return new ChartWizardDataFieldScatterEditor(ServiceProvider, ChartDesigner);
                case PageReportModel.DV.PlotChartType.Bubble:
                case PageReportModel.DV.PlotChartType.Bubble3D:
                    return new ChartWizardDataFieldBubbleEditor(ServiceProvider, ChartDesigner);
                case PageReportModel.DV.PlotChartType.RangeArea:
                    return new ChartWizardDataFieldRangeEditor(ServiceProvider, ChartDesigner);
                case PageReportModel.DV.PlotChartType.RangeColumn:
                case PageReportModel.DV.PlotChartType.RangeBar:
                case PageReportModel.DV.PlotChartType.LinearGauge:
                    return new ChartWizardRangeDataFieldGeneralEditor(ServiceProvider, ChartDesigner);
                case PageReportModel.DV.PlotChartType.Stock:
                    return new ChartWizardDataFieldHLCEditor(ServiceProvider, ChartDesigner);
                case PageReportModel.DV.PlotChartType.Candlestick:
                case PageReportModel.DV.PlotChartType.WaterfallChart:
                    return new ChartWizardDataFieldCandleStickEditor(ServiceProvider, ChartDesigner);
                default: return new ChartWizardDataFieldGeneralEditor(ServiceProvider, ChartDesigner);
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            if (_label == null)
                return; //avoid referencing stuff during layout when items haven't been created yet.

            _cachedSize = Size.Empty; //reset cached size so it reflects current client size.
            DoLayout();
        }

        /// <summary>
        /// Stacks the editors top to bottom with 6-pixel gaps below _label, each as wide as the
        /// client area. Every next top is read back from the previous editor's Bottom after
        /// SetBounds. For example, if the label bottom is 20, the values editor starts at 26; if it
        /// ends at 120, the categories editor starts at 126. The cached size is the client width by
        /// the last editor's bottom.
        /// </summary>
        private Size DoLayout()
        {
            if (_cachedSize != System.Drawing.Size.Empty)
                return _cachedSize;

            // Before the editors exist, this returns the empty size without caching anything.
            if (_dateFieldEditor == null)
                return _cachedSize;

            using (new SuspendLayoutTransaction(this, true))
            {
                var pos = _label.Bottom + 6;
                _dateFieldEditor.SetBounds(0, pos, ClientSize.Width, 0);
                pos = _dateFieldEditor?.Bottom ?? 0;

                if (_categoryEditor != null)
                {
                    var bottom = _dateFieldEditor?.Bottom ?? 0;
                    _categoryEditor.SetBounds(0, bottom + 6, ClientSize.Width, 0);
                    pos = _categoryEditor?.Bottom ?? 0;
                }

                if (_detailsEditor != null)
                {
                    // The details editor is placed below the lower of the values and categories
                    // editors, so it never overlaps either one.
                    var leftBottom = Math.Max(_dateFieldEditor?.Bottom ?? 0, _categoryEditor?.Bottom ?? 0);
                    _detailsEditor.SetBounds(0, leftBottom + 6, ClientSize.Width, 0);
                    pos = _detailsEditor?.Bottom ?? 0;
                }

                _cachedSize = new Size(ClientSize.Width, pos);
            }

            return _cachedSize;
        }

        public override Guid UserContext => SmartPanelContexts.ChartWizardDataFieldsContext;

        #endregion

        #region overrides

        /// <summary>
        /// The three editors are disposed and their references cleared before base disposal, so
        /// later calls see null and skip them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_dateFieldEditor != null)
                _dateFieldEditor.Dispose();
            if (_categoryEditor != null)
                _categoryEditor.Dispose();
            if (_detailsEditor != null)
                _detailsEditor.Dispose();

            _dateFieldEditor = null;
            _categoryEditor = null;
            _detailsEditor = null;

            base.Dispose(disposing);
        }

        #endregion
    }
}
