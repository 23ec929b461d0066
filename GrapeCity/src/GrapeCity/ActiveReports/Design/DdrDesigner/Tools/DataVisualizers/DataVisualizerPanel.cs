/*
 * Hosts one visualizer argument panel at a time in the top cell of an auto-sized table.
 * SetVisualizer picks the panel type from its display name, replaces the hosted control, and
 * exposes the new panel through SelectedVisualizer for callers to read and write expressions.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
    internal class DataVisualizerPanel : TableLayoutPanel
    {
        private readonly IServiceProvider _provider;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly ReportItem _reportItem;

        public DataVisualizerPanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator, ReportItem reportItem)
        {
            AutoSize = true;
            _provider = provider;
            _expressionEvaluator = expressionEvaluator;
            _reportItem = reportItem;
        }

        public DataVisualizerBasePanel SelectedVisualizer { get; private set; }

        /// <summary>
        /// Layout is suspended so the remove and add happen in one pass. Every call builds a fresh
        /// panel, so earlier edits are not kept. An unrecognised name leaves SelectedVisualizer
        /// unchanged, so the panel just removed is added back.
        /// </summary>
        public void SetVisualizer(string visualizer)
        {
            SuspendLayout();
            Controls.Remove(SelectedVisualizer);
            switch (visualizer)
            {
                case "Color Scale":
                    // Only the color scale panel receives the report item.
                    SelectedVisualizer = new ColorScalePanel(_provider, _expressionEvaluator, _reportItem);
                    break;
                case "Data Bar":
                    SelectedVisualizer = new DataBarPanel(_provider, _expressionEvaluator);
                    break;
                case "Range Bar":
                    SelectedVisualizer = new RangeBarPanel(_provider, _expressionEvaluator);
                    break;
                case "Icon Set":
                    SelectedVisualizer = new IconSetPanel(_provider, _expressionEvaluator);
                    break;
                case "Gradient":
                    SelectedVisualizer = new GradientPanel(_provider, _expressionEvaluator);
                    break;
                case "Hatch":
                    SelectedVisualizer = new HatchPanel(_provider, _expressionEvaluator);
                    break;
            }

            Controls.Add(SelectedVisualizer, 0, 0);
            ResumeLayout();
        }

        /// <summary>
        /// Disposes the current panel, so SelectedVisualizer must have been set by an earlier
        /// SetVisualizer call.
        /// </summary>
        internal void ClearTooltips()
        {
            SelectedVisualizer.Dispose();
        }
    }
}
