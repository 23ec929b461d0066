/*
 * Chooses the label layouter for a reference line overlay item, injects it into the item, and
 * exposes one shared instance of itself. Circle reference lines get the circle layouter. Y-axis
 * lines in polygonal or radial axis mode get the radial one. Every other line gets the
 * straight-line layouter.
 */
namespace GrapeCity.DataVisualization.Chart;

public class _DefaultReferenceLineLabelLayoutInjector : IReferenceLineLabelLayoutInjector, IQueryInterface
{
    public static readonly _DefaultReferenceLineLabelLayoutInjector defaultInReferenceLineLabelLayoutInjector;
    public void inject(IReferenceLineCartesianOverlayItemView owner, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions)
    {
        // This check comes first, so circle items return without reading the overlay definition or
        // the plot's axis mode.
        if (owner is ICircleReferenceLineCartesianOverlayItemView _circleReferenceLineCartesianOverlayItemView)
        {
            owner._injectLabelLayouter(new _CircleReferencelineLabelLayouter(_circleReferenceLineCartesianOverlayItemView));
            return;
        }
        GrapeCity.DataVisualization.Options.AxisType axis = owner._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.axis;
        GrapeCity.DataVisualization.Options.AxisMode axisMode = owner._cartesianReferenceLineOverlayView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
        if (axis == GrapeCity.DataVisualization.Options.AxisType.Y
            && (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal || axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial))
        {
            owner._injectLabelLayouter(new _RadialLineReferenceLineLabelLayout(owner));
            return;
        }
        owner._injectLabelLayouter(new _LineReferenceLineLabelLayout(owner));
    }

    public IQueryInterface queryInterface(string name)
    {
        // Only this exact string matches; any other name, including one in a different case,
        // yields null.
        if (name == "IReferenceLineLabelLayoutInjector")
        {
            return this;
        }
        return null;
    }

    static _DefaultReferenceLineLabelLayoutInjector()
    {
        defaultInReferenceLineLabelLayoutInjector = new _DefaultReferenceLineLabelLayoutInjector();
    }
}
