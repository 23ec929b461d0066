/*
 * Picks a label layouter for a reference line view and installs it on that view. Circle reference
 * lines get a circle layouter, Y-axis lines on radial or polygonal plots get a radial layouter,
 * and every other line gets a straight-line layouter. One shared instance is exposed for the
 * built-in collection, and queryInterface answers only to the injector interface name.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultReferenceLineLabelLayoutInjector : IReferenceLineLabelLayoutInjector, IQueryInterface
    {
        public static readonly _DefaultReferenceLineLabelLayoutInjector defaultInReferenceLineLabelLayoutInjector = new _DefaultReferenceLineLabelLayoutInjector();

        public void inject(IReferenceLineCartesianOverlayItemView owner, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions)
        {
            // The circle check runs first, so circle views never reach the axis and axis-mode
            // lookups below.
            if (owner is ICircleReferenceLineCartesianOverlayItemView)
            {
                var circleOwner = (ICircleReferenceLineCartesianOverlayItemView)owner;
                owner._injectLabelLayouter(new _CircleReferencelineLabelLayouter(circleOwner));
                return;
            }

            var axis = owner._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.axis;
            var axisMode = owner._cartesianReferenceLineOverlayView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            // X-axis lines, and Y-axis lines in any other axis mode, fall through to the
            // straight-line layouter.
            if (axis == Options.AxisType.Y)
            {
                switch (axisMode)
                {
                    case Options.AxisMode.Radial:
                    case Options.AxisMode.Polygonal:
                        owner._injectLabelLayouter(new _RadialLineReferenceLineLabelLayout(owner));
                        return;
                }
            }

            owner._injectLabelLayouter(new _LineReferenceLineLabelLayout(owner));
        }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Any other name, including IQueryInterface itself, returns null.
                case "IReferenceLineLabelLayoutInjector": return this;
            }

            return null;
        }
    }
}
