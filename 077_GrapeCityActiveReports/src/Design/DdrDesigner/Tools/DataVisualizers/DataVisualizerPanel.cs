/*
 * Hosts one visualizer editor panel at a time and swaps it when a visualizer kind is picked.
 * SetVisualizer maps the display name to a concrete panel and shares the provider and evaluator
 * this panel was built with; only the color scale panel also receives the report item. Callers
 * reach the current panel through SelectedVisualizer to read or load its expression.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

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

        public DataVisualizerBasePanel SelectedVisualizer { private set; get; }

        /// <summary>
        /// Layout is suspended while the old panel is removed and the new one is placed in cell
        /// 0,0. The old panel is only removed from Controls here, not disposed. A name not in the
        /// list leaves SelectedVisualizer unchanged, so the previous panel is added back.
        /// </summary>
        public void SetVisualizer(string value)
        {
            SuspendLayout();
            Controls.Remove(SelectedVisualizer);

            switch (value)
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
                default:
                    break;
            }
            Controls.Add(SelectedVisualizer, 0, 0);
            ResumeLayout();
        }

        /// <summary>
        /// Disposes the current panel together with its child controls. SelectedVisualizer still
        /// points at the disposed panel afterwards.
        /// </summary>
        internal void ClearTooltips()
        {
            SelectedVisualizer.Dispose();
        }
    }
}
