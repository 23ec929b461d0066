/*
 * Defines error-bar overlays, passing Front as the fallback display. A view is built only when the
 * option type is "ErrorBar", the plot view is cartesian but not text cartesian, and the
 * variability calculator builder returns a calculator. In every other case the result is null, and
 * no overlay is drawn.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    public class _ErrorBarOverlayDefinition : _BaseOverlayDefinition<IErrorBarOption>, IErrorBarOverlayDefinition, IOverlayDefinition, IQueryInterface
    {
        public _ErrorBarOverlayDefinition(IPlotDefinition plotDefinition, IErrorBarOption option) : base(plotDefinition, option, _NativeExtension._toNonNullEnum(option.display, OverlayDisplay.Front))
        {
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            IVariabilityCalculator calculator = default;
            if (this._option.type != "ErrorBar")
            {
                return null;
            }

            // Text cartesian plots are rejected outright, before the general cartesian check.
            if (plotView is ITextCartesianPlotView)
            {
                return null;
            }

            if (!(plotView is ICartesianPlotView))
            {
                return null;
            }

            // A null calculator means the option gave nothing to compute, so no view is created.
            calculator = new _ErrorBarVaribilityCalculatorBuilder(this).build();
            if (calculator == null)
            {
                return null;
            }

            return new _ErrorBarCartesianOverlayView(plotView as ICartesianPlotView, calculator, this);
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Each query builds a new legend builder. Every other interface name returns null.
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _ErrorBarLegendItemsBuilder(this);
            }

            return null;
        }
    }
}
