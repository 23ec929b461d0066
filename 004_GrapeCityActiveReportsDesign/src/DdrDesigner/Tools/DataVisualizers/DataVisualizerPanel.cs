/*
 * Hosts one data-visualizer editor at a time in cell (0,0) of a table layout and replaces it when
 * a visualizer name is chosen. The provider, evaluator and report item taken at construction are
 * passed to each editor SetVisualizer creates, and callers read the current one back through
 * SelectedVisualizer.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering;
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
        /// An unmatched name creates nothing, so the editor just removed is added back. Only the
        /// Color Scale editor receives the report item.
        /// </summary>
        public void SetVisualizer(string name)
        {
            // Suspending layout lets the removal and the add settle in one layout pass at
            // ResumeLayout.
            SuspendLayout();
            Controls.Remove(SelectedVisualizer);
            switch (name)
            {
                case "Color Scale":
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
        /// Disposes the current editor, and SelectedVisualizer keeps referring to it.
        /// </summary>
        internal void ClearTooltips()
        {
            SelectedVisualizer.Dispose();
        }
    }
}
